/*
 * When the slot's item carries a BlessingPickup, appends that blessing's stat lines to the tooltip
 * text. StatLines builds rich text with one line per stat description, coloured with positiveColor
 * or negativeColor. Each line holds either the stat's specific text or its amount followed by its
 * value, with the value in white.
 */
using UnityEngine;
using TMPro;

namespace Landfall.TABG.UI.Tooltip
{
    public class BlessingDescriptionTooltipComponent : TooltipComponent
    {
        public Color positiveColor;
        public Color negativeColor;

        public override void Setup(Slot slot)
        {
            TextMeshProUGUI tmpText = GetComponent<TextMeshProUGUI>();

            BlessingPickup blessing = slot.GetItemInSlot().GetComponent<BlessingPickup>();
            if (blessing)
            {
                // The result is appended, so any text the component already holds stays in front
                // of the stat lines.
                tmpText.text += StatLines(blessing.currentBlessing.statDescriptions, positiveColor, negativeColor);
            }
        }

        /// <summary>One coloured line per stat, as the tooltip and the altar's hover panel show them.</summary>
        public static string StatLines(CurseStatDescription[] statDescriptions, Color positiveColor, Color negativeColor)
        {
            string text = "";
            for (int i = 0; i < statDescriptions.Length; i++)
            {
                // The separator goes before every line except the first, so there is no trailing
                // newline.
                if (i > 0)
                {
                    text += System.Environment.NewLine;
                }
                text += "<color=#" + ColorUtility.ToHtmlStringRGB(statDescriptions[i].isPositive ? positiveColor : negativeColor) + ">";

                if (!string.IsNullOrEmpty(statDescriptions[i].specificText))
                {
                    text += statDescriptions[i].specificText;
                }
                else
                {
                    // Without specific text, amount A and value V become "A    <color=white>V".
                    // The amount keeps the stat colour and the value is white.
                    text += statDescriptions[i].amount + "    <color=white>" + statDescriptions[i].value;
                }
            }
            return text;
        }
    }
}
