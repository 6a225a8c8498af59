/*
 * Fills the TMP_Dropdown on the same object with one option per voice in the catchphrase bank,
 * labelled with each voice's display name and kept in bank order.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CatchphraseVoiceDropdownUISelector : MonoBehaviour
{
    TMP_Dropdown m_VoiceDropDown;
    CatchPhraseBank m_Bank;
    List<TMP_Dropdown.OptionData> m_DropDownOptions;

    void Awake()
    {
        InitReferences();
    }

    // Start is called before the first frame update
    void Start()
    {
        // The bank singleton is read in Start rather than Awake, so its Instance must be set by
        // the time Start runs.
        m_Bank = CatchPhraseBank.Instance;
        InitDropDown();
    }

    void InitReferences()
    {
        m_VoiceDropDown = GetComponent<TMP_Dropdown>();
    }

    void InitDropDown()
    {
        m_DropDownOptions = new List<TMP_Dropdown.OptionData>();
        foreach (var item in m_Bank.voices)
        {
            m_DropDownOptions.Add(new TMP_Dropdown.OptionData(item.DisplayName));
            
        }

        // Replaces any options already on the dropdown instead of appending to them.
        m_VoiceDropDown.options = m_DropDownOptions;
    }
}
