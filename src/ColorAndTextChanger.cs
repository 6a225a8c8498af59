/*
 * ChangeTextAndColor applies the preset at the given index. The preset sets each listed text's
 * string and color where that text's flags ask. It tints all its images with imageColor only when
 * changeImageColor is set.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class ColorAndTextChanger : MonoBehaviour
{
    public ColorAndTextChangerInstance[] instances;

    public void ChangeTextAndColor(int id)
    {
        // An id outside the array throws IndexOutOfRangeException.
        instances[id].Go();
    }
}

[System.Serializable]
public class ColorAndTextChangerInstance
{
    public string title;
    public TextsToChange[] texts;
    public Image[] images;
    public bool changeImageColor;
    public Color imageColor;

    public void Go()
    {
        for(int i = 0; i < texts.Length; i++)
        {
            if(texts[i].changeText)
            {
                texts[i].text.text = texts[i].setTextTo;
            }
            if(texts[i].changeTextColor)
            {
                texts[i].text.color = texts[i].textColor;
            }
        }
        for(int i = 0; i < images.Length; i++)
        {
            // Checked for each image, but one flag governs the whole preset.
            if(changeImageColor)
            {
                images[i].color = imageColor;
            }
        }
    }
}
[Serializable]
public class TextsToChange
{
    public TextMeshProUGUI text;
    public bool changeText;
    public string setTextTo;
    public bool changeTextColor;
    public Color textColor;
}
