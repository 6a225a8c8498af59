using TMPro;
using UnityEngine;

/// <summary>
/// Panel with a blessing's name and one coloured line per stat, shown on hover in the altar menu
/// and in the pickup info popup.
/// </summary>
public class BlessingStatsHover : MonoBehaviour
{
	public TextMeshProUGUI blessingName;

	public TextMeshProUGUI statsText;

	public Color positiveColor = Color.green;

	public Color negativeColor = Color.red;

	public void ShowStats(Curse blessing)
	{
		blessingName.text = blessing.curseName;
		statsText.text = Landfall.TABG.UI.Tooltip.BlessingDescriptionTooltipComponent.StatLines(blessing.statDescriptions, positiveColor, negativeColor);
	}
}
