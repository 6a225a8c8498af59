/*
 * Returns a random vehicle prefab from spawns, weighted by m_Rarity, where a larger value means
 * more likely.
 */
using UnityEngine;

public class VehicleSpawn : MonoBehaviour
{

    [System.Serializable]
    public class Wrapper
    {
        public GameObject m_Vehicle;
        public float m_Rarity;
    }

    public Wrapper[] spawns;

    public GameObject GetRandomVehicle()
    {
        GameObject vehicle = null;

        float chanceSum = 0;
        for (int i = 0; i < spawns.Length; i++)
        {
            chanceSum += spawns[i].m_Rarity;
        }
        // Example: rarities 1 and 3 give a sum of 4. A draw of 2.5 passes 1 and falls under 4, so
        // the second vehicle is picked. An empty array returns null.
        float rnd = Random.Range(0, chanceSum);
        float nSum = 0;
        for (int i = 0; i < spawns.Length; i++)
        {
            nSum += spawns[i].m_Rarity;
            if (rnd < nSum)
            {
                vehicle = spawns[i].m_Vehicle;
                break;
            }
        }

        return vehicle;
    }
}
