/*
 * Base for tooltip components; each subclass fills its own UI from the given Slot in Setup.
 */
using UnityEngine;

namespace Landfall.TABG.UI.Tooltip
{
	public abstract class TooltipComponent : MonoBehaviour
	{
		public abstract void Setup(Slot slot);
	}
}
