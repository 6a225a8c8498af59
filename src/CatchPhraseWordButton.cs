/*
 * One of the three catchphrase word slots; clicking it asks CatchPhraseUI to open the word list
 * for this slot, and Setup shows the chosen word.
 */
using UnityEngine;
using TMPro;

public class CatchPhraseWordButton : MonoBehaviour
{
    public TextMeshProUGUI text;
    public CatchPhraseUI ui;
    public void Go()
    {
        ui.OpenList(this);
    }
    public void Setup(string word)
    {
        text.text = word;
    }
}
