using System;
using System.Collections;
using Landfall.Network;
using UnityEngine;

/// <summary>
/// Speaks a catchphrase, word after word, in its voice and pitch. Go speaks the local player's own
/// catchphrase (also on the catchphrase key), tells the listeners and, in a network match, the
/// other players; RecieveCatchPhraseToPlay speaks one that came from the network.
/// </summary>
public class PlayCatchphrase : MonoBehaviour
{
    public Action CatchPhraseAction;

    /// <summary>
    /// Real-time seconds from the start of one word to the start of the next, at pitch 1.
    /// </summary>
    public float timeBetweenWords = 0.5f;

    private AudioSource m_Source;

    private HasControl m_HasControl;

    private NetworkPlayer m_NetworkPlayer;

    private void Awake()
    {
        m_Source = GetComponentInChildren<AudioSource>();
        m_HasControl = GetComponentInParent<HasControl>();
        m_NetworkPlayer = GetComponentInParent<NetworkPlayer>();
    }

    private void Update()
    {
        if (m_HasControl && m_HasControl.hasControl && TABGInput.PlayerActions.Instance.Catchphrase.WasPressed && !TABGChat.inChat)
        {
            Go();
        }
    }

    public void Go()
    {
        Play(CatchPhraseBank.currentPhrases, CatchPhraseBank.currentVoiceID, CatchPhraseBank.currentPitch);
        CatchPhraseAction?.Invoke();
        if (m_NetworkPlayer && PhotonServerConnector.IsNetworkMatch)
        {
            m_NetworkPlayer.SendCatchPhrase();
        }
    }

    public void RecieveCatchPhraseToPlay(string[] words, string voice, float pitch)
    {
        Play(words, voice, pitch);
    }

    private void Play(string[] words, string voiceID, float pitch)
    {
        StopAllCoroutines();
        StartCoroutine(PlayWords(words, CatchPhraseBank.Instance.GetVoiceFromItemID(voiceID), pitch));
    }

    private IEnumerator PlayWords(string[] words, CatchPhraseVoice voice, float pitch)
    {
        m_Source.pitch = pitch;
        for (int i = 0; i < words.Length; i++)
        {
            if (string.IsNullOrEmpty(words[i]))
            {
                continue;
            }
            m_Source.Stop();
            m_Source.clip = voice.GetClipFromWord(words[i]);
            m_Source.Play();
            yield return new WaitForSecondsRealtime(timeBetweenWords / pitch);
        }
    }
}
