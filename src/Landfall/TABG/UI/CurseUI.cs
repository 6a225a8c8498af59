/*
 * Rebuilds the curse row from scratch on each Redraw. It destroys every slot it spawned before,
 * then creates one slot from the prefab under this transform for each curse given.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landfall.TABG.UI
{
    //manages the UI pertaining to showing a player's curses
    public class CurseUI : MonoBehaviour
    {
        public GameObject curseSlotPrefab;

        private List<CurseSlot> curseSlots = new List<CurseSlot>();

        //redraws the slots
        public void Redraw(Curse[] curses)
        {
            for (int i = 0; i < curseSlots.Count; i ++)
            {
                // Destroy takes effect only at the end of the frame, so deactivating first hides
                // the old slot at once.
                curseSlots[i].gameObject.SetActive(false);
                Destroy(curseSlots[i].gameObject);
            }
            curseSlots.Clear();

            for (int i = 0; i < curses.Length; i ++)
            {
                // A curse that is not a Blessing_CharacterStats becomes null here and is passed to
                // Setup as null.
                Blessing_CharacterStats curse = curses[i] as Blessing_CharacterStats;
                CurseSlot curseslot = Instantiate(curseSlotPrefab, transform).GetComponent<CurseSlot>();
                curseslot.gameObject.SetActive(true);

                curseslot.Setup(curse);
                curseSlots.Add(curseslot);
            }
        }
    }
}
