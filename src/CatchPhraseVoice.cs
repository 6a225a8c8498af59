using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(menuName = "TABG/Catchphrases/Voice", order = 99999)]
public class CatchPhraseVoice : SerializedScriptableObject
{
    public List<CategoryContainer> WordContainers = new List<CategoryContainer>();
    public Dictionary<string, AudioClip> AllWords = new Dictionary<string, AudioClip>();
    public string ItemID;
    public string DisplayName;
    public Sprite Icon;
    public float Trimming;

    [System.Serializable]
    public class CategoryContainer
    {
        public string CategoryName;
        public List<AudioClip> Words = new List<AudioClip>();
    }

    /// <summary>
    /// Returns null for the blank clip. Otherwise it takes the third '-' separated segment, so
    /// names need at least two dashes.
    /// </summary>
    public static string GetWordFromFileName(string filename)
    {
        if(filename == CatchPhraseBank.Instance.blank.name)
        {
            return null;
        }

        return filename.Split(char.Parse("-"))[2];
    }

    public AudioClip GetClipFromWord(string word)
    {
        // An empty or unknown word falls back to the blank clip instead of returning null.
        if(!string.IsNullOrEmpty(word) && AllWords.ContainsKey(word))
        {
            return AllWords[word];
        }
        else
        {
            return CatchPhraseBank.Instance.blank;
        }
    }

    /// <summary>
    /// Appends "s" unless the name already ends in one, then uppercases it, so "hat" becomes
    /// "HATS". An empty string throws.
    /// </summary>
    public static string Plurulize(string categoryName)
    {
        categoryName = categoryName.ToLower();
        if (categoryName[categoryName.Length - 1] != 's')
        {
            categoryName += "s";
        }
        return categoryName.ToUpper();
    }
}
