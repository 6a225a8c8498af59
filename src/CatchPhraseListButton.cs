/*
 * One entry in the catchphrase word list; it stores its word and reports it to the UI when
 * clicked.
 */
using UnityEngine;
using TMPro;

public class CatchPhraseListButton : MonoBehaviour
{
    public TextMeshProUGUI text;
    private string word;
    private CatchPhraseUI ui;
    public void Init(string word, CatchPhraseUI ui)
    {
        // The word may be null for the blank entry in the noun list.
        this.word = word;
        this.ui = ui;
        text.text = word;
    }
    public void Go()
    {
        ui.ClickListItem(word);
    }
}
