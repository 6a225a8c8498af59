/*
 * Tooltip component whose Setup ignores the slot and changes nothing.
 */
namespace Landfall.TABG.UI.Tooltip
{
	public class DummyTooltipComponent : TooltipComponent
	{
		public override void Setup(Slot slot)
		{
		}
	}
}
