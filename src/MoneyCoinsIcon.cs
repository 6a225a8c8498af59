using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A reward icon with two modes: an MC amount with the coin icon, or any sprite with the coin parts
/// hidden.
/// </summary>
public class MoneyCoinsIcon : MonoBehaviour
{
	public void Configure(int amount)
	{
		this.otherIcon.enabled = false;
		this.MCIcon.enabled = true;
		this.MCText.enabled = true;
		this.MCText.text = string.Format("{0} MC", amount);
	}

	public void Configure(Sprite sprite)
	{
		// A null sprite leaves nothing visible.
		this.otherIcon.enabled = (sprite != null);
		this.MCIcon.enabled = false;
		this.MCText.enabled = false;
		this.otherIcon.sprite = sprite;
	}

	public Image otherIcon;

	public Image MCIcon;

	public TextMeshProUGUI MCText;
}
