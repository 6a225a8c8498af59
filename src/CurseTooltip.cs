/*
 * Writes the name of a Blessing_CharacterStats entry into a text field when Setup is called.
 */
using TMPro;
using UnityEngine;

public class CurseTooltip : MonoBehaviour
{
    public TextMeshProUGUI curseName;

    public void Setup(Blessing_CharacterStats curse)
    {
        curseName.text = curse.curseName;
    }
}
