/*
 * Asset holding the Parrot and MusicKit entry arrays. It is loaded lazily from Resources and
 * reached only through static methods. GetItemsOfType maps an EquipableType to its array. Both
 * GetItem overloads scan those arrays for an exact, case-sensitive itemID match and return the
 * first match. SetItems replaces a whole array on the loaded asset.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "TABG/Equipable Database", fileName = "EquipableDatabase")]
public class EquipableDatabase : ScriptableObject
{
    #region Fields

    private static EquipableDatabase _instance;

    public DatabaseEntry[] Parrots = new DatabaseEntry[0];

    public DatabaseEntry[] MusicKits = new DatabaseEntry[0];

    #endregion

    #region Properties

    private static EquipableDatabase Instance
    {
        get
        {
            // If no asset named EquipableDatabase is found in Resources, this stays null and every
            // static call here fails.
            if (_instance == null)
                _instance = Resources.Load("EquipableDatabase") as EquipableDatabase;

            return _instance;
        }
    }

    public static DatabaseEntry[] GetItemsOfType(EquipableType type)
    {
        switch (type)
        {
            case EquipableType.Parrot:
                return Instance.Parrots;
            case EquipableType.Music:
                return Instance.MusicKits;
        }
        // Types other than Parrot and Music have no array and give null.
        return null;
    }

    public static DatabaseEntry GetItem(string itemId, out EquipableType type)
    {
        // Assumes the enum values run from 0 to count minus 1; a value outside that range is never
        // searched.
        var enumAmount = Enum.GetNames(typeof(EquipableType)).Length;
        for (var i = 0; i < enumAmount; i++)
        {
            var items = GetItemsOfType((EquipableType)i);
            if (items != null)
            {
                for (int j = 0; j < items.Length; j++)
                {
                    if (items[j].itemID == itemId)
                    {
                        type = (EquipableType)i;
                        return items[j];
                    }
                }
            }
        }
        // Unlike the overload below, a miss here throws instead of returning null.
        throw new System.Exception("Failed to get equipable from ITEM ID: " + itemId);
    }

    public static DatabaseEntry GetItem(string itemId, EquipableType equipableType)
    {
        // Only Parrot and Music give an array; any other type leaves items null before the loop.
        var items = GetItemsOfType(equipableType);
        if (items == null)
            return null;

        for (int j = 0; j < items.Length; j++)
        {
            if (items[j].itemID == itemId)
            {
                return items[j];
            }
        }

        return null;
    }

    /// <summary>
    /// Other types are ignored, and the passed array is stored as is.
    /// </summary>
    public static void SetItems(EquipableType type, DatabaseEntry[] items)
    {
        switch (type)
        {
            case EquipableType.Parrot:
                Instance.Parrots = items;
                break;
            case EquipableType.Music:
                Instance.MusicKits = items;
                break;
        }
    }

    #endregion
}
