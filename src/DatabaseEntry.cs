/*
 * Holds one equipable's ID, display name and icon; EquipableDatabase lookups match on itemID.
 */
using UnityEngine;

public class DatabaseEntry : MonoBehaviour
{
    public string itemID;
    public string displayName;
    public Sprite icon;
}
