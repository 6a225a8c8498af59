/*
 * Singleton that turns the sound areas holding the local player into FMOD parameters.
 * SonigonSoundAreaTrigger objects register here and are polled in slices each frame. When a
 * trigger sees the player enter or leave, it calls the Add and Remove methods, which keep indoor
 * and outdoor lists per kind where the newest entry wins. Each change resends the switcher
 * parameters and the global GlobalIndoor and GlobalReflectionType parameters. Update also feeds
 * the day cycle's time to the outdoor ambience every frame.
 */
using FMOD.Studio;
using FMODUnity;
using System.Collections.Generic;
using UnityEngine;

namespace Sonigon
{
    public class SonigonSoundAreaManager : MonoBehaviour
    {
        [Header("Reverb")]
        [SerializeField]
        private StudioEventEmitter reverbSnapshotSwitcher_Indoor;
        [SerializeField]
        private StudioEventEmitter reverbSnapshotSwitcher_Outdoor;

        /// <summary>
        /// Last values sent to FMOD; 0 is sent whenever no area of that kind applies.
        /// </summary>
        private int currentReverbParamVal_Indoor;
        private int currentReverbParamVal_Outdoor;

        // Sub lists indoor and outdoor
        [SerializeField]
        private List<SoundTagReverbBase> currentReverbs_Indoor = new List<SoundTagReverbBase>();

        /// <summary>
        /// Like the indoor list, entries are appended in entry order and duplicates are kept, so
        /// two triggers sharing one tag add it twice. List.Remove takes out one occurrence, and the
        /// last element is always the active one.
        /// </summary>
        [SerializeField]
        private List<SoundTagReverbBase> currentReverbs_Outdoor = new List<SoundTagReverbBase>();


        [Header("Ambience")]
        [SerializeField]
        private StudioEventEmitter ambSwitcher_Indoor;
        [SerializeField]
        private StudioEventEmitter ambSwitcher_Outdoor;

        private int currentAmbParamVal_Indoor;
        private int currentAmbParamVal_Outdoor;

        [SerializeField]
        private List<SoundTagAmbBase> currentAmbs_Indoor = new List<SoundTagAmbBase>();

        [SerializeField]
        private List<SoundTagAmbBase> currentAmbs_Outdoor = new List<SoundTagAmbBase>();

        /// <summary>
        /// Reflection data of the active reverb area, with indoor taking priority over outdoor. It
        /// is null when no reverb area applies or when the active tag has no data.
        /// </summary>
        private SoundReflectionData currentReflectionData;

        [Header("Other")]
        [SerializeField]
        private string timeOfDayParam = "TimeOfDay";

        /// <summary>
        /// Triggers add themselves from Start and later enables and remove themselves in OnDisable;
        /// list order sets the polling order.
        /// </summary>
        private List<SonigonSoundAreaTrigger> soundTriggers = new List<SonigonSoundAreaTrigger>();

        // We space the updates of the triggers as how high interval should there be between full collection updates.
        private float fullUpdateIntervalSec = 0.1f;
        /// <summary>
        /// startingIndex and maxIndex bound the slice [startingIndex, maxIndex) polled this frame,
        /// and maxIndex carries over as the next frame's start.
        /// </summary>
        private int startingIndex;
        private int maxIndex;

        // Can switch if needed.
        private bool useDontDestroyOnLoad = true;

        private bool enableDebug;

        /// <summary>
        /// Set on a duplicate manager so that it neither starts nor stops its own emitters while it
        /// is being destroyed.
        /// </summary>
        private bool isGoingToDelete;
        private bool debugInstanceDestroyed;

        public static SonigonSoundAreaManager Instance { get; private set; }

        /// <summary>
        /// A trigger is stored at most once, so registering twice does not poll it twice per pass.
        /// </summary>
        public void RegisterTrigger(SonigonSoundAreaTrigger trigger)
        {
            if (!soundTriggers.Contains(trigger))
            {
                soundTriggers.Add(trigger);
            }
        }

        public void DeregisterTrigger(SonigonSoundAreaTrigger trigger)
        {
            if (soundTriggers.Contains(trigger))
            {
                soundTriggers.Remove(trigger);
            }
        }

        // Update only a chunk of triggers every frame, this way we can limit how often the bounds checks will be updated.
        private void StaggeredUpdate()
        {
            // Each frame resumes where the previous slice ended.
            startingIndex = maxIndex;
            // The slice size spreads one full pass over about fullUpdateIntervalSec. With 40
            // triggers at 60 fps, 40 * 0.0167 / 0.1 = 6.67 rounds up to 7, so a pass takes six
            // frames, about 0.1 s. A deltaTime of 0, as with timeScale 0, gives an empty slice.
            maxIndex = startingIndex + Mathf.CeilToInt(soundTriggers.Count * Time.deltaTime / fullUpdateIntervalSec);

            // Keeps the loop inside the list, even after triggers were removed since the last
            // frame.
            if (maxIndex >= soundTriggers.Count)
            {
                maxIndex = soundTriggers.Count;
            }

            for (int i = startingIndex; i < maxIndex; i++)
            {
                soundTriggers[i].UpdateTriggerState();
            }

            // Reaching the end sends the next frame back to index 0; a pass never wraps around
            // within one frame.
            if (maxIndex >= soundTriggers.Count)
            {
                maxIndex = 0;
            }
        }




        private void Awake()
        {
            InstanceCheck();

            if (useDontDestroyOnLoad && !isGoingToDelete)
            {
                reverbSnapshotSwitcher_Indoor.Play();
                reverbSnapshotSwitcher_Outdoor.Play();
                ambSwitcher_Indoor.Play();
                ambSwitcher_Outdoor.Play();
            }
        }

        private void OnEnable()
        {
            // Restarts the emitters stopped in OnDisable; on the first enable Awake has already
            // started them.
            if (useDontDestroyOnLoad && !isGoingToDelete)
            {
                if (!reverbSnapshotSwitcher_Indoor.IsPlaying()) reverbSnapshotSwitcher_Indoor.Play();
                if (!reverbSnapshotSwitcher_Outdoor.IsPlaying()) reverbSnapshotSwitcher_Outdoor.Play();
                if (!ambSwitcher_Indoor.IsPlaying()) ambSwitcher_Indoor.Play();
                if (!ambSwitcher_Outdoor.IsPlaying()) ambSwitcher_Outdoor.Play();

                UpdateReverbSnapshotParameter();
                UpdateAmbParameter();
            }
        }

        private void OnDisable()
        {
            // The duplicate skips this, so its destruction stops nothing; the kept manager stops
            // all four emitters whenever it is disabled.
            if (!isGoingToDelete)
            {
                reverbSnapshotSwitcher_Indoor?.Stop();
                reverbSnapshotSwitcher_Outdoor?.Stop();
                ambSwitcher_Indoor?.Stop();
                ambSwitcher_Outdoor?.Stop();
            }
        }

        private void InstanceCheck()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                // The flag is set before Destroy, which takes effect at the end of the frame, so
                // the rest of Awake and the later OnDisable already see it.
                isGoingToDelete = true;

                if (Application.isPlaying)
                {
                    Destroy(gameObject);
                }
            }
        }




        /// <summary>
        /// A null tag, as from a trigger with no reverb tag assigned, is ignored, so a trigger can
        /// carry only ambience.
        /// </summary>
        public void AddReverb(SoundTagReverbBase tagInfo)
        {
            if (tagInfo == null)
            {
                return;
            }


            if (tagInfo.IsIndoor)
            {
                currentReverbs_Indoor.Add(tagInfo);
            }
            else
            {
                currentReverbs_Outdoor.Add(tagInfo);
            }

            UpdateReverbSnapshotParameter();
        }

        public void RemoveReverb(SoundTagReverbBase tagInfo)
        {
            if (tagInfo == null)
            {
                return;
            }

            if (tagInfo.IsIndoor)
            {
                currentReverbs_Indoor.Remove(tagInfo);
            }
            else
            {
                currentReverbs_Outdoor.Remove(tagInfo);
            }

            UpdateReverbSnapshotParameter();

        }

        /// <summary>
        /// Picks the newest indoor area if there is one, otherwise the newest outdoor area.
        /// Example: with outdoor [A=2], entering indoor B=3 sends ReverbZone_Indoor 3,
        /// ReverbZone_Outdoor 0 and GlobalIndoor 1. Leaving B sends 0, 2 and GlobalIndoor 0.
        /// </summary>
        public void UpdateReverbSnapshotParameter()
        {
            bool isIndoor = false;

            // Indoor reverb params
            if (currentReverbs_Indoor.Count == 0)
            {
                currentReverbParamVal_Indoor = 0;
            }
            else
            {
                isIndoor = true;
                // Overlapping indoor areas resolve to the one entered last; leaving it falls back
                // to the previous entry.
                currentReverbParamVal_Indoor = currentReverbs_Indoor[currentReverbs_Indoor.Count - 1].GetIntParameterValue();

                currentReverbParamVal_Outdoor = 0;
            }

            // If you are standing in a indoor zone, backpack or train, it does not trigger new reverb snapshots as those are outdside.
            if (!isIndoor)
            {
                // Outdoor reverb params
                if (currentReverbs_Outdoor.Count == 0)
                {
                    currentReverbParamVal_Outdoor = 0;
                }
                else
                {
                    currentReverbParamVal_Outdoor = currentReverbs_Outdoor[currentReverbs_Outdoor.Count - 1].GetIntParameterValue();
                }
            }

            reverbSnapshotSwitcher_Indoor.SetParameter("ReverbZone_Indoor", currentReverbParamVal_Indoor);
            reverbSnapshotSwitcher_Outdoor.SetParameter("ReverbZone_Outdoor", currentReverbParamVal_Outdoor);

            UpdateCurrentReflectionData();

            if (isIndoor)
            {
                // GlobalIndoor is a global parameter on the Studio system, so every event that
                // reads it changes at once.
                RuntimeManager.StudioSystem.setParameterByName("GlobalIndoor", 1);
            }
            else
            {
                RuntimeManager.StudioSystem.setParameterByName("GlobalIndoor", 0);
            }
        }


        private void UpdateCurrentReflectionData()
        {
            if (currentReverbs_Outdoor.Count > 0)
            {
                currentReflectionData = currentReverbs_Outdoor[currentReverbs_Outdoor.Count - 1].SoundReflectionData;
            }

            if (currentReverbs_Indoor.Count > 0)
            {
                currentReflectionData = currentReverbs_Indoor[currentReverbs_Indoor.Count - 1].SoundReflectionData;
            }

            if (currentReverbs_Outdoor.Count == 0 && currentReverbs_Indoor.Count == 0)
            {
                currentReflectionData = null;
            }

            // This branch is also taken when the active reverb tag has no reflection data
            // assigned.
            if (currentReflectionData == null)
            {
                // GlobalReflectionType is offset by one from the data value. No data sends 1, a
                // data value of 0 also sends 1, and a value of 2 sends 3.
                // GetCurrentReflectionParamVal returns the value without the offset.
                RuntimeManager.StudioSystem.setParameterByName("GlobalReflectionType", 1);
            }
            else
            {
                RuntimeManager.StudioSystem.setParameterByName("GlobalReflectionType", currentReflectionData.GetIntParameterValue() + 1);
            }
        }

        public int GetCurrentReflectionParamVal()
        {
            if (currentReflectionData == null)
            {
                return 0;
            }
            else
            {
                return currentReflectionData.GetIntParameterValue();
            }
        }




        /// <summary>
        /// Mirrors AddReverb for ambience, but indoor and outdoor ambience are tracked
        /// independently of each other.
        /// </summary>
        public void AddAmbience(SoundTagAmbBase tagInfo)
        {
            if (tagInfo == null)
            {
                return;
            }


            if (tagInfo.IsIndoor)
            {
                currentAmbs_Indoor.Add(tagInfo);
            }
            else
            {
                currentAmbs_Outdoor.Add(tagInfo);
            }

            UpdateAmbParameter();
        }

        public void RemoveAmbience(SoundTagAmbBase tagInfo)
        {
            if (tagInfo == null)
            {
                return;
            }

            if (tagInfo.IsIndoor)
            {
                currentAmbs_Indoor.Remove(tagInfo);
            }
            else
            {
                currentAmbs_Outdoor.Remove(tagInfo);
            }

            UpdateAmbParameter();

        }

        /// <summary>
        /// Unlike reverb, indoor does not zero outdoor. Outdoor [F=4] with indoor [H=2] sends
        /// Ambience_Indoor 2 and Ambience_Outdoor 4 together; an empty list sends 0.
        /// </summary>
        private void UpdateAmbParameter()
        {
            if (currentAmbs_Indoor.Count == 0)
            {
                currentAmbParamVal_Indoor = 0;
            }
            else
            {
                currentAmbParamVal_Indoor = currentAmbs_Indoor[currentAmbs_Indoor.Count - 1].GetIntParameterValue();
            }

            if (currentAmbs_Outdoor.Count == 0)
            {
                currentAmbParamVal_Outdoor = 0;
            }
            else
            {
                currentAmbParamVal_Outdoor = currentAmbs_Outdoor[currentAmbs_Outdoor.Count - 1].GetIntParameterValue();
            }

            ambSwitcher_Indoor.SetParameter("Ambience_Indoor", currentAmbParamVal_Indoor);
            ambSwitcher_Outdoor.SetParameter("Ambience_Outdoor", currentAmbParamVal_Outdoor);
        }

        private void Update()
        {
            UpdateTimeOfDay();
            StaggeredUpdate();
        }

        private void UpdateTimeOfDay()
        {
            // Needs to be sent over to fmod
            float timeOfday = DayAndNightCycle.instance.timeOfDay;
            // Clamps to 0..1, then shifts by half a cycle with wraparound. 0.7 becomes 0.2, 0.3
            // becomes 0.8, and both 0 and 1 map to 0.5.
            timeOfday = Mathf.Clamp(timeOfday, 0, 1);
            // Conversion is done now in fmod.
            timeOfday -= 0.5f;

            if (timeOfday < 0)
            {
                timeOfday++;
            }

            ambSwitcher_Outdoor.SetParameter(timeOfDayParam, timeOfday);
            ambSwitcher_Outdoor.EventInstance.getParameterByName(timeOfDayParam, out float readValue);
        }
    }
}
