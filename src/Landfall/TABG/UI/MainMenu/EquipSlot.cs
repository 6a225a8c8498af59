/*
 * Base for a clickable equipment slot. Pointer callbacks record hover, subclasses decide what a
 * click and a removal do, and LateUpdate turns the hover and selected flags into visuals every
 * frame. SetStatus switches between the filled look (icon and remove button) and the empty header.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Landfall.TABG.UI.MainMenu
{
    public abstract class EquipSlot : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public Image selectionOutline;
        public Image selectedGradient;
        public GameObject removeButton;
        public GameObject emptyHeader;
        public Image iconImage;

        protected bool hovered;
        protected bool selected;


        public abstract void OnClick();
        public abstract void Remove();


        public void SetStatus(bool empty)
        {
            iconImage.enabled = !empty;
            removeButton.SetActive(!empty);
            emptyHeader.SetActive(empty);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            this.OnClick();
            FMODUnity.RuntimeManager.PlayOneShot("{ad8e8fd6-9bd8-43cc-a984-a458a39a48a2}");
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            this.hovered = true;
            FMODUnity.RuntimeManager.PlayOneShot("{f2d2a6af-3aa0-4901-8315-1e60baab7e13}");
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            this.hovered = false;
        }

        /// <summary>
        /// Select and Deselect only set the flag. The outline and gradient change on the next
        /// LateUpdate.
        /// </summary>
        public void Select()
        {
            this.selected = true;
        }

        public void Deselect()
        {
            this.selected = false;
        }

        private void LateUpdate()
        {
            // The outline shows for either hover or selection, but the gradient shows only for
            // selection. A hovered slot that is not selected therefore gets the outline alone.
            this.selectionOutline.enabled = this.hovered || this.selected;
            this.selectedGradient.enabled = this.selected;
        }
    }
}
