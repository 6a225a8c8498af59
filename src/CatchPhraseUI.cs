/*
 * Edits a three-word catchphrase. Clicking one of the three word buttons opens a grid of
 * categories, filled from the currently selected voice. Picking an entry stores the word in that
 * button's slot of CatchPhraseBank.currentPhrases, plays its clip and saves the phrase, voice and
 * pitch through PlayFabManager. The pitch slider updates the stored pitch and plays an FMOD sound.
 * Selecting another voice converts the saved words to that voice before reloading the buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using Landfall.TABG.UI.Catchphrase;
using Landfall.TABG.UI.MainMenu;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class CatchPhraseUI : MonoBehaviour
{
    public GameObject playButton;
    /// <summary>
    /// Holds the category objects in the open grid. Destroying them also removes their word
    /// buttons, which are their children.
    /// </summary>
    private List<GameObject> spawnedObjects = new List<GameObject>();
    public Image background;
    public CatchphraseVoiceButtonUI voiceButton;
    [HideInInspector]
    public EventInstance aaahEventInstance;
    [HideInInspector]
    public PLAYBACK_STATE playbackState;
    private bool allowAaahPlayback;
    private CatchPhraseBank bank;
    private bool hasLoaded;
    public AudioSource aaahSource;
    /// <summary>
    /// FMOD event identifier passed to RuntimeManager.CreateInstance when the pitch sound is
    /// started.
    /// </summary>
    private string aaahFmodEvent = "{505f3fbe-844c-4c8c-bb5e-2f99a054b255}";
    private string catchPhraseMenuPitchSliderParameter = "CatchPhraseMenuPitchSlider";
    private string playCatchPhraseMenuAahParameter = "PlayCatchPhraseMenuAah";
    public CatchPhraseWordButton word1;
    public CatchPhraseWordButton word2;
    public CatchPhraseWordButton word3;
    [FormerlySerializedAs("gridObject")]
    public GameObject gridParent;
    public GameObject categoryPrefab;
    [FormerlySerializedAs("listObjectSource")]
    public GameObject wordPrefab;
    private CatchPhraseWordButton currentButton;
    public Slider pitchSlider;

    private void Start()
    {
        bank = CatchPhraseBank.Instance;
        aaahEventInstance.setParameterByName(catchPhraseMenuPitchSliderParameter, pitchSlider.value);
        // UpdatePitch plays no sound until 0.5 seconds after Start.
        StartCoroutine(AllowAaahPlaybackDelay());
    }
    void Update()
    {
        
    }
    public void OpenList(CatchPhraseWordButton clickedButton)
    {
        // Clicking the same button again while its list is open closes the list.
        if (currentButton == clickedButton && gridParent.activeInHierarchy)
        {
            CloseList();
            return;
        }

        currentButton = clickedButton;
        // Closing first clears the previous grid; the grid is then shown again and the play button
        // is hidden.
        CloseList();
        gridParent.SetActive(true);
        playButton.SetActive(false);
        CatchPhraseVoice currentVoice = bank.GetVoiceFromItemID(CatchPhraseBank.currentVoiceID);
        ClearSpawnedObjects();

        foreach (CatchPhraseVoice.CategoryContainer container in currentVoice.WordContainers)
        {
            // The check upper-cases the name first, so a BONUS category is left out whatever its
            // letter case.
            if (container.CategoryName.ToUpper() == "BONUS") { continue; }
            GameObject category = Instantiate(categoryPrefab, gridParent.transform);
            category.SetActive(true);
            // The background appears only if at least one category is shown.
            background.enabled = true;

            category.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = CatchPhraseVoice.Plurulize(container.CategoryName);
            PopulateList(category.transform, container);
            spawnedObjects.Add(category);
        }

    }
    private void PopulateList(Transform parent, CatchPhraseVoice.CategoryContainer words)
    {
        void SpawnClip(AudioClip audioClip)
        {
            GameObject word = Instantiate(wordPrefab, parent);
            word.transform.localScale = Vector3.one;
            CatchPhraseListButton button = word.GetComponent<CatchPhraseListButton>();
            if (audioClip)
            {
                // The word shown is derived from the clip's file name.
                string nameFromFile = CatchPhraseVoice.GetWordFromFileName(audioClip.name);
                button.Init(nameFromFile, this);
            }
            else
            {
                button.Init(null, this);
            }
            word.SetActive(true);
        }
        // Noun categories get a leading blank entry so a noun slot can be cleared.
        if (words.CategoryName.ToLower() == "noun")
        {
            SpawnClip(null);
        }

        foreach (AudioClip audioClip in words.Words)
        {
            SpawnClip(audioClip);
        }
    }

    public void CloseList()
    {
        ClearSpawnedObjects();
        gridParent.SetActive(false);
        background.enabled = false;
        playButton.SetActive(true);
    }
    private void ClearSpawnedObjects()
    {
        for (int i = 0; i < spawnedObjects.Count; i++)
        {
            Destroy(spawnedObjects[i]);
        }
        spawnedObjects.Clear();
    }
    private void ClearChildren(GameObject objectToClear)
    {
        for (int i = objectToClear.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(objectToClear.transform.GetChild(i).gameObject);
        }
    }
    public void ClickListItem(string word)
    {
        int index = 0;
        // Maps the open button to its slot: word2 is 1, word3 is 2, and any other button, word1
        // included, is 0.
        if (currentButton == word2) { index = 1; }     
        if (currentButton == word3) { index = 2; }

        // A null word from the blank entry is stored and shown as an empty string.
        if(string.IsNullOrEmpty(word))
        {
            word = "";
        }
        CatchPhraseVoice currentVoice = bank.GetVoiceFromItemID(CatchPhraseBank.currentVoiceID);
        CatchPhraseBank.currentPhrases[index] = word;
        currentButton.GetComponentInChildren<TextMeshProUGUI>().text = word;
        CloseList();
        PlayOneshot(currentVoice.GetClipFromWord(word));
        PlayFabManager.SaveCatchphrase(CatchPhraseBank.currentPhrases, CatchPhraseBank.currentVoiceID, CatchPhraseBank.currentPitch);
    }
    public void PlayOneshot(AudioClip clip)
    {
        // Stopping before replacing the clip cuts off any word still playing.
        GetComponentInChildren<AudioSource>().Stop();
        GetComponentInChildren<AudioSource>().clip = clip;
        GetComponentInChildren<AudioSource>().Play();
    }
    public void UpdatePitch()
    {
        CatchPhraseBank.currentPitch = pitchSlider.value;
        if (allowAaahPlayback)
        {
            aaahEventInstance.getPlaybackState(out playbackState);

            // A stopped or stopping instance is replaced by a new one. release() lets FMOD free it
            // once it finishes, while the struct stays usable for later parameter updates.
            if (playbackState == PLAYBACK_STATE.STOPPED || playbackState == PLAYBACK_STATE.STOPPING)
            {
                aaahEventInstance = RuntimeManager.CreateInstance(aaahFmodEvent);
                aaahEventInstance.setParameterByName(playCatchPhraseMenuAahParameter, 1f);
                aaahEventInstance.setParameterByName(catchPhraseMenuPitchSliderParameter, pitchSlider.value);
                aaahEventInstance.start();
                aaahEventInstance.release();
            }
            else
            {
                // While the sound is still playing, only its parameters are updated, so dragging
                // the slider bends the current sound.
                aaahEventInstance.setParameterByName(playCatchPhraseMenuAahParameter, 1f);
                aaahEventInstance.setParameterByName(catchPhraseMenuPitchSliderParameter, pitchSlider.value);
            }
        }
    }

    private IEnumerator AllowAaahPlaybackDelay()
    {
        yield return new WaitForSeconds(0.5f);
        allowAaahPlayback = true;
    }

    public void LoadCurrentCatchphrase()
    {
        string currentVoiceID = CatchPhraseBank.currentVoiceID;
        CatchPhraseVoice voice = CatchPhraseBank.Instance.GetVoiceFromItemID(currentVoiceID);

        void LoadWord(int index)
        {
            // Each slot's word is looked up in the voice and shown by its clip's file-derived
            // name.
            string chosenWord = CatchPhraseVoice.GetWordFromFileName(voice.GetClipFromWord(CatchPhraseBank.currentPhrases[index]).name);
            switch (index)
            {
                case 0:
                    word1.Setup(chosenWord);
                    break;
                case 1:
                    word2.Setup(chosenWord);
                    break;
                case 2:
                    word3.Setup(chosenWord);
                    break;
            }
        }
        for (int i = 0; i < 3; i++)
        {
            LoadWord(i);
        }
        // Sets the slider without firing its onValueChanged callbacks.
        pitchSlider.SetValueWithoutNotify(CatchPhraseBank.currentPitch);
        voiceButton.Select(voice);
    }

    public void SelectVoice(CatchPhraseVoice voice)
    {
        CatchPhraseBank.currentVoiceID = voice.ItemID;
        voiceButton.Select(voice);

        for (int i = 0; i < 3; i++)
        {
            string currentWord = CatchPhraseBank.currentPhrases[i];
            // Empty slots are left as they are; filled ones are replaced by the matching word of
            // the new voice.
            if (!string.IsNullOrEmpty(currentWord))
            {
                CatchPhraseBank.currentPhrases[i] = CatchPhraseVoice.GetWordFromFileName(voice.GetClipFromWord(currentWord).name);
            }
        }
        LoadCurrentCatchphrase();
        PlayFabManager.SaveCatchphrase(CatchPhraseBank.currentPhrases, CatchPhraseBank.currentVoiceID, CatchPhraseBank.currentPitch);
    }
    public void PlayCatchphrase()
    {
        GetComponent<PlayCatchphrase>().Go();
    }
}
