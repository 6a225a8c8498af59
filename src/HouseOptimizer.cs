/*
 * Optimize passes the first HouseData found in the scene to OptimizeNewHouse, which returns null
 * and does nothing else.
 */
using UnityEngine;

public class HouseOptimizer : MonoBehaviour
{
    public void Optimize()
    {
        HouseData[] houseDatas = FindObjectsOfType<HouseData>();
        GameObject newHouse = OptimizeNewHouse(houseDatas[0]);
    }


    public GameObject OptimizeNewHouse(HouseData data)
    {
        return null;
    }

}
