/*
 * Base for every battle pass reward entry. The shared Setup helper fills in the free header, lock
 * overlay, importance gradient and size, and pointer events drive the highlight. Hovering turns
 * the highlight on and leaving restores it to the selected state. Clicking hands the entry to
 * BattlepassUI.SelectItem, which deselects the previous entry before calling Select on this one.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Landfall.TABG.UI.MainMenu
{
    public abstract class BattlePassItemUI : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler, IPointerClickHandler
    {
        public GameObject freeHeader;

        public GameObject locked;

        public Image selectionImage;

        public Image gradientImage;

        private bool selected;

        public int level;

        [HideInInspector] public Battlepass.Item item;

        public bool free;

        /// <summary>
        /// Called by the page builder with the 1-based level. clothingIndex is the running count of
        /// clothing and pack entries on the page.
        /// </summary>
        public abstract void Setup(Battlepass.Item item, int lvl, int clothingIndex, bool free, bool hasReached);

        protected void Setup(Battlepass.Item item, bool free, bool reached, int level)
        {
            this.free = free;
            freeHeader.SetActive(free);
            // The lock overlay appears only on premium rewards, and only when the player lacks the
            // premium pass.
            locked.SetActive(!free && !PlayFabManager.HasPremiumBattlepass(PlayfabKeys.TMP_BATTLE_PASS_NAME));

            gradientImage.enabled = item.itemImportance != 0;
            gradientImage.color = Battlepass.GetColor(item.itemImportance);

            // This test uses the parameter, not the field. Levels 12, 18, 24 and so on are drawn
            // 1.35 times larger, while level 6 is excluded by the level > 7 test.
            if (level % 6 == 0 && level > 7)
            {
                RectTransform rt = GetComponent<RectTransform>();

                Vector2 sideSize = rt.sizeDelta;
                sideSize *= 1.35f;

                rt.sizeDelta = sideSize;
            }
        }

        public virtual void SetSelectionUI(bool active)
        {
            selectionImage.enabled = active;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            SetSelectionUI(true);
            OnPointerEnter();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Keeps the highlight only if this entry is the selected one.
            SetSelectionUI(selected);
            OnPointerExit();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            BattlepassUI.SelectItem(this);
        }

        public virtual void OnPointerEnter()
        {

        }

        public virtual void OnPointerExit()
        {

        }

        public virtual void Select()
        {
            selected = true;
            SetSelectionUI(selected);
        }

        public virtual void Deselect()
        {
            selected = false;
            SetSelectionUI(selected);
        }
    }
}
