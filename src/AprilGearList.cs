using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The gear each pack may wear: freeGear for the free pack, foundersGear for the premium and
/// founders packs. Loaded from Resources on first access.
/// </summary>
[CreateAssetMenu]
public class AprilGearList : ScriptableObject
{
    private static AprilGearList instance;

    public static AprilGearList Instance
    {
        get
        {
            if (!instance)
            {
                instance = Resources.Load<AprilGearList>("AprilGearList");
            }
            return instance;
        }
    }

    public List<Gear> freeGear = new List<Gear>();

    public List<Gear> foundersGear = new List<Gear>();
}
