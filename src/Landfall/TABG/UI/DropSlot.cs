/*
 * Acts as a drop target that accepts any item and drops it from the local player's inventory. It
 * never holds anything itself. Show and Hide switch raycast blocking at once, while the visible
 * fade follows over a few frames. It needs a CanvasGroup on the same object, cached in Start,
 * before Show, Hide or Update run.
 */
using UnityEngine;

namespace Landfall.TABG.UI
{
    public class DropSlot : Slot
    {
        private CanvasGroup canvasGroup;
        /// <summary>
        /// Target visibility; Update fades the alpha toward 1 or 0 from it.
        /// </summary>
        private bool visable;

        private void Start()
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        public override bool CanPlace(Pickup p)
        {
            return true;
        }

        public override Pickup GetItemInSlot()
        {
            return null;
        }

        public override string GetSlotTooltip()
        {
            return "";
        }

        public override void OnSelection()
        {
           
        }

        public override void OnDelection()
        {
            
        }

        /// <summary>
        /// Passes the whole stack to the inventory's DropItem and returns an empty stack, so the
        /// drag ends with nothing left in hand.
        /// </summary>
        public override Inventory.Stack Place(Inventory.Stack item)
        {
            Player.localPlayer.m_inventory.DropItem(item);
            return default;
        }

        public override Inventory.Stack Remove(int quanitity, bool fromSlotLogic = true)
        {
            return default;
        }

        public void Show()
        {
            visable = true;
            // Only a slot that blocks raycasts gets pointer events, so a hidden drop slot can't be
            // dropped on even while it is still fading out.
            canvasGroup.blocksRaycasts = true;
        }

        public void Hide()
        {
            visable = false;
            canvasGroup.blocksRaycasts = false;
        }

        private void Update()
        {
            // Each frame closes 15 times the frame time's share of the gap; at 60 fps that is
            // about a quarter.
            canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, visable ? 1 : 0, Time.unscaledDeltaTime * 15);
        }

        public override int GetQuanitityInSlot()
        {
            return 0;
        }
    }

}
