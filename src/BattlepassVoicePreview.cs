using System;
using System.Linq;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Previews a catch-phrase voice by showing its icon and word count, and plays one of its clips at
/// random on request.
/// </summary>
public class BattlepassVoicePreview : MonoBehaviour
{
	public void Setup(CatchPhraseVoice voice)
	{
		base.gameObject.SetActive(true);
		this.voice = voice;
		this.icon.sprite = voice.Icon;
		this.wordsCount.text = string.Format("WORDS: {0}", voice.AllWords.Count);
	}

	/// <summary>
	/// Setup must run first. Random.Range with integers excludes the upper bound, so the index runs
	/// from 0 to Length minus 1. With no words the lookup at index 0 throws.
	/// </summary>
	public void PlayRandom()
	{
		AudioClip[] array = this.voice.AllWords.Values.ToArray<AudioClip>();
		AudioClip clip = array[UnityEngine.Random.Range(0, array.Length)];
		this.audioSource.clip = clip;
		this.audioSource.Play();
	}

	public TextMeshProUGUI wordsCount;

	public Image icon;

	public AudioSource audioSource;

	private CatchPhraseVoice voice;
}
