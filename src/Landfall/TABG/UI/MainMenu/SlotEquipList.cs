/*
 * Panel that lists the owned items for the selected equip slot. Selecting a slot moves the panel
 * to that slot, opens it if it is collapsed, and rebuilds one cell per owned item. A cell click
 * comes back through EquipItem, which collapses the panel and hands the item to the EquipableMenu.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landfall.TABG.UI.MainMenu
{
    public class SlotEquipList : MonoBehaviour
    {
        public EquipableMenu equipableMenu;
        public GameObject cellPrefab;
        public CurveAnimation expandAnimation;
        public Transform contentParent;

        private List<GameObject> spawnedObjects = new List<GameObject>();

        public void OnSelectedSlot(EquipSlot slot, DatabaseEntry[] ownedItems)
        {
            // A y scale below 0.5 counts as collapsed. An already expanded panel is only moved, so
            // switching between slots does not replay the in animation.
            if (expandAnimation.transform.localScale.y < 0.5f)
            {
                SetPosistionToSlot(slot);
                Open();
            }
            else
            {
                SetPosistionToSlot(slot);
            }

            this.ClearList();

            // Old cells are destroyed before this check, so a null array leaves the list empty.
            if (ownedItems == null)
                return;

            for (int i = 0; i < ownedItems.Length; i++)
            {
                var item = ownedItems[i];

                var cell = Instantiate(cellPrefab, contentParent);
                cell.SetActive(true);

                cell.GetComponent<SlotEquipListCell>().Setup(item);

                this.spawnedObjects.Add(cell);
            }
        }

        private void ClearList()
        {
            for (int i = 0; i < spawnedObjects.Count; i++)
            {
                Destroy(spawnedObjects[i]);
            }
            this.spawnedObjects.Clear();
        }

        private void SetPosistionToSlot(EquipSlot slot)
        {
            this.transform.position = GetSlotPosistion(slot);
        }

        private Vector3 GetSlotPosistion(EquipSlot slot)
        {
            // The panel is aligned to the slot's parent position rather than the slot itself.
            return slot.transform.parent.position;
        }

        public void Open()
        {
            this.expandAnimation.PlayIn();
        }

        public void Close()
        {
            this.expandAnimation.PlayOut();
        }

        public void EquipItem(DatabaseEntry item)
        {
            this.Close();
            this.equipableMenu.EquipItem(item);
        }
    }
}
