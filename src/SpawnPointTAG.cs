/*
 * Marks a spawn point object and carries its public numeric ID.
 */
using UnityEngine;

public class SpawnPointTAG : MonoBehaviour
{
    public int ID;
}
