using System.Collections;
using UnityEngine;

namespace Landfall.Network
{
    /// <summary>
    /// Overlay that closes its doors (its children) over the match when the local player dies,
    /// wins or loses a brawl. Only one is shown at a time: IS_ACTIVE is set by whoever spawns it
    /// and cleared when it is destroyed. It also sets which doors the menu opens with, through
    /// LockedOutScreen's flags.
    /// </summary>
    public class UILockedOutScreen : MonoBehaviour
    {
        public static bool IS_ACTIVE;

        public float m_loadMenuAfter = 5f;

        private LockedDoorMode m_doorType;

        public void Play(LockedDoorMode mode, float delay, bool loadMenu)
        {
            m_doorType = mode;
            StartCoroutine(CloseDoors(delay, loadMenu));
        }

        private IEnumerator CloseDoors(float delay, bool loadMenu)
        {
            // Unscaled, because the death and win effects can slow Time.timeScale.
            yield return new WaitForSecondsRealtime(delay);
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(true);
            }
            UpdateBools();
            if (loadMenu)
            {
                yield return new WaitForSecondsRealtime(m_loadMenuAfter);
                ReloadScene.LoadMenuSceneNow();
            }
        }

        /// <summary>
        /// A win opens the menu with win doors; a death or a brawl defeat with death doors.
        /// </summary>
        public void UpdateBools()
        {
            LockedOutScreen.m_startMenuWithClosedWinDoors = m_doorType == LockedDoorMode.Win;
            LockedOutScreen.m_startMenuWithClosedDeathDoors = m_doorType != LockedDoorMode.Win;
        }

        private void OnDestroy()
        {
            IS_ACTIVE = false;
        }

        public enum LockedDoorMode
        {
            Win,
            Death,
            BrawlDefeat
        }
    }
}
