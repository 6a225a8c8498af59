using System;
using UnityEngine;

/// <summary>
/// One row of the loot database: the item's prefab, its Pickup, its icon and an optional review
/// whose score the pickup panel shows as stars.
/// </summary>
[Serializable]
public class ItemDataEntry
{
    public GameObject prefab;

    [HideInInspector]
    public Pickup pickup;

    public Sprite weaponIcon;

    public Review review;

    public class Review
    {
        public float score;
    }
}
