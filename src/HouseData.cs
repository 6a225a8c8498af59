/*
 * Keeps a prefab ID as a serialized string that is read and written as a Guid; MakeNewID stores a
 * fresh random one.
 */
using UnityEngine;
using System;

public class HouseData : MonoBehaviour
{
    [SerializeField] private string HousePrefabID;

    public Guid HousePrefabGuID
    {
        get
        {
            return new Guid(HousePrefabID);
        }
        set
        {
            HousePrefabID = value.ToString();
        }
    }

    public void MakeNewID()
    {
        HousePrefabGuID = Guid.NewGuid();
    }
}
