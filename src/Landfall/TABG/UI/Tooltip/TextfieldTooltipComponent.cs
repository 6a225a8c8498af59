/*
 * On each Setup call, sets the text field to the slot's own tooltip string.
 */
using TMPro;

namespace Landfall.TABG.UI.Tooltip
{
    public class TextfieldTooltipComponent : TooltipComponent
    {
        public TextMeshProUGUI m_textField;

        public override void Setup(Slot slot)
        {
            m_textField.text = slot.GetSlotTooltip();
        }
    }
}
