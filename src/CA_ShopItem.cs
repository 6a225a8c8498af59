/*
 * Serializable entry for a shop list. Category entries use the name and colours; Item entries use
 * the item prefab, cost, ammo and attachments.
 */
using UnityEngine;
[System.Serializable]
public class CA_ShopItem
{
    public ItemType itemType;
    public GameObject item;
    public GameObject[] attachments;
    public int cost;
    public string categoryName;
    public Color categoryColor;
    public Color itemColor;
    public int ammo = 60;
    public CA_ShopItem()
    {

    }
    /// <summary>
    /// Chooses whether CA_ShopGunRow draws this entry as a header or as a buy button.
    /// </summary>
    public enum ItemType
    {
        Item,
        Category
    }
}
