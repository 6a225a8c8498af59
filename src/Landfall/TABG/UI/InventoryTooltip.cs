/*
 * Builds and animates the hover tooltip for any slot. ShowTooltip picks a header from the slot's
 * type, clears the parts spawned for the last slot, and then shows either the empty view, the
 * curse view, or new copies of the parts the slot lists under the first child. HideTooltip only
 * clears a flag; Update then moves an animation value between 0 and 1 and sets the vertical scale
 * from a curve, so the object stays active when hidden. The width is 112 for empty slots and 233
 * otherwise.
 */
using Landfall.TABG.UI.Tooltip;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Landfall.TABG.UI
{
    public class InventoryTooltip : MonoBehaviour
    {
        public TextMeshProUGUI m_headerText;
        [SerializeField]
        private AnimationCurve openCloseAnimation;
        [SerializeField]
        private TextfieldTooltipComponent emptyTooltip;
        public CurseTooltip curseTooltip;


        RectTransform rectTransform;
        [SerializeField]
        float timeFactor = 5;
        /// <summary>
        /// Progress of the open animation from 0 to 1; with timeFactor 5 a full open or close takes
        /// about 0.2 s.
        /// </summary>
        float animationTime;
        Transform tooltipList;
        bool shouldShow;
        private void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
           
            // The first child is the container that spawned tooltip parts go under.
            tooltipList = transform.GetChild(0);
        }

        private void Update()
        {
            if (shouldShow)
            {
                if (animationTime < 1)
                {
                    animationTime += Time.unscaledDeltaTime * timeFactor;
                }
            }
            else
            {
                if(animationTime > 0)
                {
                    animationTime -= Time.unscaledDeltaTime * timeFactor;
                }
            }

            animationTime = Mathf.Clamp01(animationTime);

            Vector3 newScale = Vector3.one;
            newScale.y = openCloseAnimation.Evaluate(animationTime);
            transform.localScale = newScale;
        }

        /// <summary>
        /// Parts copied for the current slot; they are destroyed on the next ShowTooltip.
        /// </summary>
        private List<TooltipComponent> spawnedTooltipCompnents = new List<TooltipComponent>();

        public void ShowTooltip(Slot slot)
        {
            shouldShow = true;
            gameObject.SetActive(true);



            CurseSlot curseSlot = slot as CurseSlot;

            bool empty = slot.IsEmpty();
            emptyTooltip.gameObject.SetActive(empty);

            // Parts from the last slot are removed before either view is built, so stale ones
            // never pile up.
            ClearTooltipComponents();
            if (empty)
            {
                emptyTooltip.Setup(slot);
                m_headerText.text = "EMPTY";
                SetWidth(112);
            }
            else
            {
                bool isCurseSlot = curseSlot != null;
                // ItemSlot reads as INVENTORY, NearbyItem as ON GROUND, and any other slot as
                // EQUIPPED; a curse slot then overrides this with CURSE.
                m_headerText.text = (slot as ItemSlot) ? "INVENTORY" : (slot as NearbyItem ? "ON GROUND" : "EQUIPPED");
                m_headerText.text = isCurseSlot ? "CURSE" : m_headerText.text;

                if (!isCurseSlot)
                {
                    foreach (GameObject o in slot.GetTooltipComponents())
                    {
                        // Each listed object is copied and set up from the slot; the slot's own
                        // prefab references are left alone.
                        TooltipComponent spawnedTooltip = Instantiate(o, tooltipList).GetComponent<TooltipComponent>();
                        spawnedTooltipCompnents.Add(spawnedTooltip);
                        spawnedTooltip.Setup(slot);

                    }
                }
                else
                {
                    Blessing_CharacterStats curse = curseSlot.GetCurse();
                    curseTooltip.gameObject.SetActive(true);
                    curseTooltip.Setup(curse);
                }
                SetWidth(233);
            }



        }

        private void ClearTooltipComponents()
        {
            curseTooltip.gameObject.SetActive(false);
            for (int i = 0; i < spawnedTooltipCompnents.Count; i++)
            {
                // A part already destroyed elsewhere tests false here and is skipped.
                if (spawnedTooltipCompnents[i])
                {
                    Destroy(spawnedTooltipCompnents[i].gameObject);
                }
            }
            spawnedTooltipCompnents.Clear();
        }

        public void HideTooltip()
        {
            // The object stays active; Update shrinks it to the curve's value at 0.
            shouldShow = false;
        }

        public void SetWidth(float newWidth)
        {
            Vector2 temp = rectTransform.sizeDelta;
            temp.x = newWidth;
            rectTransform.sizeDelta = temp;
        }

      
    }

}
