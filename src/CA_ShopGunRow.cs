/*
 * Builds a shop column from a list of entries. Category entries add a header and set the colours
 * used by the item rows after them. Item entries add a buy button showing name, icon and cost.
 * Awake clears each entry's attachments and sets its ammo to 0 before any row is built.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Landfall.TABG.UI;


public class CA_ShopGunRow : MonoBehaviour
{
    public CA_ShopItem[] shopItems;
    public GameObject categoryItem;
    public GameObject itemItem;
    public Color catC = Color.black;
    public Color itemC = Color.black;
    private void Awake()
    {
        for (int i = 0; i < shopItems.Length; i++)
        {
            shopItems[i].attachments = new GameObject[0];
            // This overrides the serialized ammo value, so items in this row send 0 ammo when
            // bought.
            shopItems[i].ammo = 0;
        }
    }
    void Start()
    {
        Go();
    }
    public void Go()
    {
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(transform.GetChild(0).gameObject);
        }

        for (int i = 0; i < shopItems.Length; i++)
        {
            if (shopItems[i].itemType == CA_ShopItem.ItemType.Category)
            {
                // These colours carry forward. For example, Category(red), Item A, Item B gives
                // both items the red category's itemColor until the next category.
                catC = shopItems[i].categoryColor;
                itemC = shopItems[i].itemColor;

                GameObject spawned = Instantiate<GameObject>(categoryItem);
                spawned.transform.parent = transform;
                spawned.transform.localScale = Vector3.one;
                spawned.GetComponentInChildren<TextMeshProUGUI>().text = shopItems[i].categoryName;
                spawned.GetComponent<Image>().color = catC;
            }
            if (shopItems[i].itemType == CA_ShopItem.ItemType.Item)
            {
                GameObject spawned = Instantiate<GameObject>(itemItem);
                spawned.GetComponent<CA_ItemButton>().item = shopItems[i];
                spawned.transform.parent = transform;
                spawned.transform.localScale = Vector3.one;
                spawned.GetComponent<Image>().color = itemC;
                // The displayed name drops the text "Blessing of" and is upper-cased.
                spawned.GetComponentInChildren<TextMeshProUGUI>().text = shopItems[i].item.GetComponent<Pickup>().itemName.Replace("Blessing of", "").ToUpper();

                spawned.transform.Find("Icon").GetComponent<Image>().sprite = LootDatabase.Instance.GetDataEntry(shopItems[i].item.GetComponent<Pickup>().m_itemIndex).weaponIcon;

                // If the loot database has no icon for the item, the Image is disabled rather than
                // drawing an empty sprite.
                if (spawned.transform.Find("Icon").GetComponent<Image>().sprite == null)
                {
                    spawned.transform.Find("Icon").GetComponent<Image>().enabled = false;
                }
                spawned.transform.Find("Cost").GetComponent<TextMeshProUGUI>().text = "$" + shopItems[i].cost;

            }
        }
    }
}
