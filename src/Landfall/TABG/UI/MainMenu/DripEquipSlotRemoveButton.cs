/*
 * Clicking the button empties its linked drip slot through DripMenu and plays a one-shot FMOD
 * sound event. The hover handlers do nothing.
 */
using FMODUnity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Landfall.TABG.UI.MainMenu
{
    public class DripEquipSlotRemoveButton : MonoBehaviour, IPointerClickHandler, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Must be assigned, because a click uses it without a check.
        /// </summary>
        public DripEquipSlot dripEquipSlot;

        public void OnPointerClick(PointerEventData eventData)
        {
            dripEquipSlot.Remove();
            RuntimeManager.PlayOneShot("{a603883a-85ea-4572-af42-2c06cf85b5d4}");
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
        }

        public void OnPointerExit(PointerEventData eventData)
        {
        }
    }
}
