/*
 * Briefly shows the item-slot strip when an item is picked up. It springs its vertical scale open,
 * fades the new slot in along a curve, and then closes and hides the slots. OnItemPickedUp stops
 * any running coroutines first, so a fast second pickup restarts both the fade and the close
 * timer. Slots are indexed by inventory item-slot index, so slots needs at least as many entries
 * as ItemSlots. Alpha is always halved, so a full slot shows at 0.5.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace  Landfall.TABG.UI
{
    public  class InventorySlotVisualiser : MonoBehaviour
    {
        public AnimationCurve pickupCurve;

        public Image[] slots;
        public float spring = 15;
        public float dampner = 15;
        public bool open;
        private float velocity;

        private void Update()
        {
            float target = open ? 1 : 0;
            // The velocity is eased toward a spring force made from the gap to the target scale,
            // and it is added to the y scale on unscaled time; x and z stay 1.
            velocity = FRILerp.Lerp(velocity, (target - this.transform.localScale.y) * spring, dampner);
            this.transform.localScale = new Vector3(1, transform.localScale.y + (velocity * Time.unscaledDeltaTime),1);
        }

        public void OnItemPickedUp(int latestItemSlot)
        {
            for (int i = 0; i < slots.Length; i++)
            {
                slots[i].gameObject.SetActive(true);
            }
            open = true;
            // Cancels an earlier pickup's fade and close so they can't hide the strip or overwrite
            // alpha while this one runs.
            StopAllCoroutines();
            Inventory.ItemSlot[] items = Player.localPlayer.m_inventory.ItemSlots;
            for (int i = 0; i < items.Length; i++)
            {
                if (i != latestItemSlot)
                {
                    // Other slots show as they are at once: empty ones invisible, filled ones at
                    // full, which is 0.5 after halving.
                    SetAlpha(i, items[i].itemPrefab == null ? 0 : 1);
                }
            }
            StartCoroutine(AnimateSlotPickup(latestItemSlot));
            StartCoroutine(Close());
        }

        private IEnumerator AnimateSlotPickup(int slot)
        {
            yield return new WaitForSeconds(0.06f);
            float t = 0;
            // The animation lasts until the curve's last key, so changing the curve changes the
            // duration.
            float length = pickupCurve.keys[pickupCurve.keys.Length - 1].time;
            while (t < length)
            {
                t += Time.unscaledDeltaTime;
                yield return null;
                // Evaluated after the yield, so each frame's alpha uses that frame's advanced
                // time; the final value is then forced to full.
                SetAlpha(slot, pickupCurve.Evaluate(t));
            }
            SetAlpha(slot, 1);
        }

        private IEnumerator Close()
        {
            // The strip stays open 0.8 s, then springs closed for 0.15 s before its slots are
            // deactivated.
            yield return new WaitForSeconds(0.8f);
            open = false;
            yield return new WaitForSeconds(0.15f);
            for (int i = 0; i < slots.Length; i++)
            {
                
                slots[i].gameObject.SetActive(false);
            }
        }
       
        public void SetAlpha(int slot, float alpha)
        {
            Color temp = slots[slot].color;
            // Every alpha is halved, so a value of 1 gives 0.5 and a curve value of 0.4 gives 0.2.
            temp.a = alpha * 0.5f;
            slots[slot].color = temp;
        }
    }

}
