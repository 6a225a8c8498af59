/*
 * Fills the title, description and image, shows the first child and restarts the RoundIntro
 * animation.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class SpecialRoundUI : MonoBehaviour
{
	public TextMeshProUGUI titleText;
	public TextMeshProUGUI descriptionText;
	public Image spriteRend;

	public void PlaySpecialRound(string title, string description, Sprite sprite)
	{
		spriteRend.sprite = sprite;
		titleText.text = title;
		descriptionText.text = description;
		transform.GetChild(0).gameObject.SetActive(true);
		// Passing true finds an inactive Animator; layer 0 at normalized time 0 restarts the intro
		// even if it is already playing.
		GetComponentInChildren<Animator>(true).Play("RoundIntro", 0, 0);
	}
}
