using System;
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
		statsText.text = "";
		CurseStatDescription[] statDescriptions = blessing.statDescriptions;
		for (int i = 0; i < statDescriptions.Length; i++)
		{
			if (i > 0)
			{
				statsText.text += Environment.NewLine;
			}
			statsText.text += "<color=#" + ColorUtility.ToHtmlStringRGB(statDescriptions[i].isPositive ? positiveColor : negativeColor) + ">";
			if (!string.IsNullOrEmpty(statDescriptions[i].specificText))
			{
				statsText.text += statDescriptions[i].specificText;
			}
			else
			{
				statsText.text += statDescriptions[i].amount + "    <color=white>" + statDescriptions[i].value;
			}
		}
	}
}
