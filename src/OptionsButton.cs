using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Options selector: shows one of valueNames, starting at specificDefault, and steps to the next
/// one (wrapping round) on each click. Every choice, the first included, is reported through
/// OnValueChangedE.
/// </summary>
public class OptionsButton : MonoBehaviour, IPointerClickHandler
{
    public string[] valueNames = new string[0];

    public int specificDefault;

    public TextMeshProUGUI valueText;

    public event Action<int> OnValueChangedE;

    private int m_CurrentValue;

    private void Start()
    {
        if (valueNames.Length > 0)
        {
            SetValue(specificDefault);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        SetValue((m_CurrentValue + 1) % valueNames.Length);
    }

    private void SetValue(int value)
    {
        m_CurrentValue = value;
        valueText.text = valueNames[value];
        OnValueChangedE?.Invoke(value);
    }
}
