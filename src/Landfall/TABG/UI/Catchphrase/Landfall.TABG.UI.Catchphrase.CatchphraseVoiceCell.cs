/*
 * One entry in a voice list. Setup stores a voice, activates the cell and fills its icon and name.
 * Hovering plays a random word from that voice as a preview and highlights the cell. Clicking
 * closes the dropdown and then passes the voice to the catchphrase UI. TurnOffHover stops later
 * previews but leaves the highlight working.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Landfall.TABG.UI.Catchphrase;

public class CatchphraseVoiceCell : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler, IPointerClickHandler
{
    public CatchphraseVoiceButtonDropdown dropdown;

    public CatchPhraseUI ui;

    public TextMeshProUGUI nameText;

    public Image icon;

    public Image selectedImage;

    /// <summary>
    /// Stays null until Setup runs. The hover and click handlers both read it, so Setup must be
    /// called before pointer events arrive.
    /// </summary>
    private CatchPhraseVoice voice;

    /// <summary>
    /// Starts true. Once TurnOffHover clears it, nothing in this class sets it back.
    /// </summary>
    private bool playPreviewSound = true;

    /// <summary>
    /// Returns the cell's GameObject so the caller can hold on to it after setup.
    /// </summary>
    public GameObject Setup(CatchPhraseVoice voice)
    {
        this.voice = voice;
        base.gameObject.SetActive(value: true);
        // A missing Icon converts to false, which hides the image.
        icon.enabled = voice.Icon;
        icon.sprite = voice.Icon;
        nameText.text = voice.DisplayName;
        return base.gameObject;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (playPreviewSound)
        {
            // The int overload of Random.Range excludes its upper bound, so a Count of 3 gives an
            // index of 0, 1 or 2. ElementAt then walks AllWords up to that index and plays that
            // entry's Value.
            ui.PlayOneshot(voice.AllWords.ElementAt(Random.Range(0, voice.AllWords.Count)).Value);
        }
        selectedImage.enabled = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        selectedImage.enabled = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The dropdown is closed before the selection is applied, so it is already shut when
        // SelectVoice runs.
        dropdown.Close();
        ui.SelectVoice(voice);
    }

    public void TurnOffHover()
    {
        playPreviewSound = false;
    }
}
