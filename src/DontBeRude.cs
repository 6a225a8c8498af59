using System;
using System.Collections.Generic;

/// <summary>
/// Chat censor: every occurrence of a listed word, in any letter case, is replaced by as many
/// asterisks as it has letters.
/// </summary>
public class DontBeRude
{
    /// <summary>
    /// The censored words, shared by every censor; empty until filled, as the game's code carries
    /// no list of its own.
    /// </summary>
    public static readonly List<string> RudeWords = new List<string>();

    public void CensorString(ref string text)
    {
        for (int i = 0; i < RudeWords.Count; i++)
        {
            string word = RudeWords[i];
            int index = text.IndexOf(word, StringComparison.OrdinalIgnoreCase);
            while (index >= 0)
            {
                text = text.Substring(0, index) + new string('*', word.Length) + text.Substring(index + word.Length);
                index = text.IndexOf(word, index + word.Length, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
