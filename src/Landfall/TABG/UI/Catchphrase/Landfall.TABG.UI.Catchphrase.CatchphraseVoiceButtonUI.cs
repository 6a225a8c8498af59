/*
 * Shows the chosen catchphrase voice on a button. Select copies the voice's icon and display name
 * into the button's image and text. Hovering only shows or hides the selection highlight, and a
 * click hands off to the dropdown.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Landfall.TABG.UI.Catchphrase;

public class CatchphraseVoiceButtonUI : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler, IPointerClickHandler
{
    /// <summary>
    /// OnPointerClick uses this without a null check, so it must be assigned before any click
    /// arrives.
    /// </summary>
    public CatchphraseVoiceButtonDropdown dropdown;

    [SerializeField]
    private Image m_voiceIcon;

    [SerializeField]
    private Image m_selectionImage;

    [SerializeField]
    private TextMeshProUGUI m_voiceText;

    public void Select(CatchPhraseVoice voice)
    {
        // A missing Icon converts to false, which hides the image instead of drawing it with no
        // sprite.
        m_voiceIcon.enabled = voice.Icon;
        m_voiceIcon.sprite = voice.Icon;
        m_voiceText.text = voice.DisplayName;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        m_selectionImage.enabled = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        m_selectionImage.enabled = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        dropdown.Toggle();
    }
}
