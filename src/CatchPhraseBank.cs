using System;
using System.Collections.Generic;
using System.Globalization;
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// Voice and catchphrase database, loaded from Resources on first access.
/// </summary>
[CreateAssetMenu]
public class CatchPhraseBank : SerializedScriptableObject
{
    public static CatchPhraseBank Instance
    {
        get
        {
            if (!instance)
            {
                // Loaded lazily by asset name, so the asset must be named this and sit in a
                // Resources folder.
                instance = (CatchPhraseBank)Resources.Load("CatchPhraseBankDatabase");
            }
                
            return instance;
        }
    }
    [SerializeField]
    private ItemSet m_FreeVoicePack;
    public CatchPhraseVoice[] DefaultFreeVoices;
    /// <summary>
    /// The static current catchphrase state is shared by the whole process and overwritten by
    /// SetCatchphrase.
    /// </summary>
    public static string currentVoiceID = "Voice:Ryan";
    private static CatchPhraseBank instance;
    public AudioClip blank;
    public static string[] currentPhrases = new string[3];
    public static float currentPitch = 1f;

    public CatchPhraseVoice GetVoiceFromItemID(string itemID)
    {
        // Linear search by ItemID; returns null if no voice matches.
        for (int i = 0; i < voices.Length; i++)
        {
            if (voices[i].ItemID == itemID)
            {
                return voices[i];
            }
        }
        return null;
    }

    public static void SetCatchphrase(string value)
    {
        ParseCatchphrasePlayfabString(value, out currentPhrases, out currentVoiceID, out currentPitch);
    }

    public static string[] GetDefaultFreeVoices()
    {
        List<string> result = new List<string>();

        foreach(CatchPhraseVoice voice in Instance.DefaultFreeVoices)
        {
            result.Add(voice.ItemID);
        }

        return result.ToArray();
    }

    /// <summary>
    /// Expected format is three words, voice ID and pitch, joined by '|'. Fewer than five parts
    /// throws, and pitch uses float.Parse with the invariant culture.
    /// </summary>
    public static void ParseCatchphrasePlayfabString(string playfabString, out string[] words, out string voice, out float pitch)
    {
        string[] catchphraseParts = playfabString.Split(new char[]
        {
            '|'
        });
        words = new string[3];
        words[0] = catchphraseParts[0];
        words[1] = catchphraseParts[1];
        words[2] =  catchphraseParts[2];
        voice = catchphraseParts[3];
        pitch = float.Parse(catchphraseParts[4], CultureInfo.InvariantCulture);
    }

    public CatchPhraseVoice[] voices = new CatchPhraseVoice[0];
}
