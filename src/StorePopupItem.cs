using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A store popup row showing a name, an MC cost and an icon, with an overlay that switches between
/// a loading spinner and a bought mark.
/// </summary>
public class StorePopupItem : MonoBehaviour
{
	public void Setup(string name, Sprite sprite, uint mcCost, bool showCost = true)
	{
		this.nameText.text = name;
		this.costText.text = mcCost.ToString() + " MC";
		// The cost text is filled in even when it is hidden, and a null sprite hides the icon.
		this.costText.enabled = showCost;
		this.icon.sprite = sprite;
		this.icon.enabled = (sprite != null);
	}

	public void SetLoading()
	{
		this.loadingBG.enabled = true;
		this.spinningImage.enabled = true;
		this.boughtImage.enabled = false;
	}

	public void SetPurchased()
	{
		// Both states keep the dark background. Only which of spinner and bought mark shows
		// changes.
		this.loadingBG.enabled = true;
		this.spinningImage.enabled = false;
		this.boughtImage.enabled = true;
	}

	private void Update()
	{
		// Turns 200 degrees per second on unscaled time, even while the spinner is hidden.
		this.spinningImage.rectTransform.Rotate(Vector3.forward * 200f * Time.unscaledDeltaTime);
	}

	public TextMeshProUGUI nameText;

	public TextMeshProUGUI costText;

	public Image loadingBG;

	public Image spinningImage;

	public Image boughtImage;

	public Image icon;
}
