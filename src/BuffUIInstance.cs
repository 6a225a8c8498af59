/*
 * References to one buff row's UI pieces plus its remaining seconds, used to pick which row to
 * reuse.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

[System.Serializable]
public class BuffUIInstance
{
    public GameObject currentUIObject;
    public float secondsLeft;
    public Image fillImage;
    public TextMeshProUGUI buffAmountText;
    public TextMeshProUGUI buffNameText;
}
