/*
 * Keeps the nearby-items panel in step with the grouped list it is given, spawning, refreshing and
 * removing UI objects instead of rebuilding them all. Categories are matched by weapon type and
 * items by pickup reference, each through a mark-and-sweep: everything is marked for removal,
 * whatever still appears is unmarked or newly spawned, and whatever stays marked is swept up
 * afterwards. An item whose pickup reference has turned null is blanked with SetEmpty and not
 * destroyed, and stays in place until PurgePickedUp clears it. Weapon categories and their items
 * use their own prefabs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Landfall.TABG.UI
{
    public class InventoryNearbyList : MonoBehaviour
    {
        public Transform contentParent;
        public GameObject catagoryPrefab;
        public GameObject weaponCatagoryPrefab;
        public GameObject itemPrefab;
        public GameObject weaponPrefab;

        /// <summary>
        /// Removes the blanked entries of picked-up items from every category.
        /// </summary>
        public void PurgePickedUp()
        {
            for (int i = 0; i < spawnedCatagories.Count; i++)
            {
                spawnedCatagories[i].PurgePickedUp();
            }
        }

        private List<SpawnedCatagory> spawnedCatagories = new List<SpawnedCatagory>();
        public void Redraw(InventoryUIManager.NearbyCatagory[] nearbyCatagory)
        {
            // Looks for an existing category by weapon type only; the linear search is enough for
            // the few categories there are.
            bool CatagoryExsists(InventoryUIManager.NearbyCatagory nc)
            {
                for (int i = 0; i < spawnedCatagories.Count; i++)
                {
                    if (spawnedCatagories[i].type == nc.weaponType)
                    {
                        return true;
                    }
                }
                return false;
            }

            // Every category starts out marked; the input loop below unmarks the ones still
            // present.
            for (int i = 0; i < spawnedCatagories.Count; i++)
            {
                spawnedCatagories[i].shouldRemove = true;
            }

            for (int i = 0; i < nearbyCatagory.Length; i++)
            {
                //CREATE a new catagory
                if (!CatagoryExsists(nearbyCatagory[i]))
                {
                    bool isWeapon = nearbyCatagory[i].weaponType == Pickup.WeaponType.Weapon;
                    // The weapon type picks both the category prefab and, below, the prefab for
                    // its items.
                    GameObject spawnedObject = Instantiate(isWeapon ? weaponCatagoryPrefab : catagoryPrefab, contentParent);
                    spawnedObject.SetActive(true);
                    spawnedObject.GetComponent<NearbyCatagory>().Setup(nearbyCatagory[i]);
                    // A new category begins unmarked, so the sweep below keeps it.
                    SpawnedCatagory newCatagory = new SpawnedCatagory(spawnedObject, nearbyCatagory[i].weaponType, isWeapon ? weaponPrefab : itemPrefab);
                    newCatagory.Redraw(nearbyCatagory[i]);
                    spawnedCatagories.Add(newCatagory);
                }
                //Redraw

                else
                {
                    // Refreshes the matching category and unmarks it; break stops at the first one
                    // with that type.
                    for (int k = 0; k < spawnedCatagories.Count; k++)
                    {
                        if (nearbyCatagory[i].weaponType == spawnedCatagories[k].type)
                        {
                            spawnedCatagories[k].Redraw(nearbyCatagory[i]);
                            spawnedCatagories[k].shouldRemove = false;
                            break;
                        }
                    }
                }
            }

            // Goes backwards so RemoveAt doesn't shift entries that are still to be checked.
            for (int i = spawnedCatagories.Count - 1; i >= 0; i--)
            {
                if (spawnedCatagories[i].shouldRemove)
                {
                    Destroy(spawnedCatagories[i].spawnedObject);
                    spawnedCatagories.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// One spawned category: its UI object, its weapon type, its removal mark, and the item UI
        /// objects it has spawned under it.
        /// </summary>
        private class SpawnedCatagory
        {
            public GameObject spawnedObject;
            public Pickup.WeaponType type;
            public bool shouldRemove;
            public GameObject itemPrefab;
            /// <summary>
            /// Spawned item objects paired with the pickup each one shows.
            /// </summary>
            List<SpawnedItemWrapper> SpawnedItems = new List<SpawnedItemWrapper>();

            public SpawnedCatagory(GameObject spawnedObject, Pickup.WeaponType t, GameObject prefab)
            {
                this.spawnedObject = spawnedObject;
                this.type = t;
                this.shouldRemove = false;
                itemPrefab = prefab;
            }

            //called everytime inventory is open
            public void Redraw(InventoryUIManager.NearbyCatagory nearbyCatagory)
            {

                //local function
                bool ContainsSpawnedItem(Pickup p)
                {
                    for (int i = 0; i < SpawnedItems.Count; i ++)
                    {
                        if (SpawnedItems[i].pickup == p)
                        {
                            return true;
                        }

                    }
                    return false;
                }

                //set that for everything we should remove
                for (int i = 0; i < SpawnedItems.Count; i++)
                {
                    SpawnedItems[i].shouldRemove = true;
                }

                //iterate through items in the catagory
                for (int i = 0; i < nearbyCatagory.items.Count; i++)
                {

                    // Entries with the same pickup share one UI object; a second entry just
                    // unmarks it.
                    Inventory.Stack item = nearbyCatagory.items[i];
                    //we don't have it spawned in, so spawn it in
                    if (!ContainsSpawnedItem(item.Pickup))
                    {
                        GameObject o = Instantiate(itemPrefab, spawnedObject.transform);
                        o.GetComponent<NearbyItem>().Setup(item);
                        o.SetActive(true);
                        // A new wrapper's shouldRemove is false by default, so it survives the
                        // sweep.
                        SpawnedItems.Add(new SpawnedItemWrapper(o, item.Pickup));
                    }
                    //Set do remove to false :)
                    else
                    {
                        for (int k = 0; k < SpawnedItems.Count; k++)
                        {
                            if (nearbyCatagory.items[i].Pickup == SpawnedItems[k].pickup)
                            {
                                SpawnedItems[k].shouldRemove = false;
                                break;
                            }
                        }
                    }

                }


                //kill the ones that we should remove
                for (int i = SpawnedItems.Count - 1; i >= 0; i--)
                {

                    if (SpawnedItems[i].shouldRemove)
                    {
                        // Unity's overloaded equality makes a destroyed pickup compare equal to
                        // null; such an entry is blanked and kept, so the list doesn't jump while
                        // it is open, and only entries whose pickup still exists are destroyed.
                        if (SpawnedItems[i].pickup != null)
                        {
                            Destroy(SpawnedItems[i].spawnedItem);
                            SpawnedItems.RemoveAt(i);
                        }
                        else
                        {
                            SpawnedItems[i].spawnedItem.GetComponent<NearbyItem>().SetEmpty();
                        }
                    }
                }

            }

            /// <summary>
            /// Destroys and drops every entry whose pickup now compares equal to null, going
            /// backwards so removal is safe.
            /// </summary>
            public void PurgePickedUp()
            {
                for (int i = SpawnedItems.Count - 1; i >= 0; i--)
                {

                    if (SpawnedItems[i].pickup == null)
                    {
                        Destroy(SpawnedItems[i].spawnedItem);
                        SpawnedItems.RemoveAt(i);
                    }
                }
            }


            /// <summary>
            /// Pairs a spawned item object with its pickup and its removal mark; the mark starts
            /// false.
            /// </summary>
            public class SpawnedItemWrapper
            {
                public Pickup pickup;
                public GameObject spawnedItem;
                public bool shouldRemove;
                public SpawnedItemWrapper(GameObject spawnedItem, Pickup pickup)
                {
                    this.spawnedItem = spawnedItem;
                    this.pickup = pickup;
                }
            }
        }
    }

}
