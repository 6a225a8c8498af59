/*
 * At start, moves the markers of EasyRoads3D roads onto child transforms. Child i of this object
 * drives modularRoad[i]: markers beyond the first two are deleted, the first two move to the first
 * two grandchildren, and further grandchildren are appended as markers. A final pass sets every
 * marker again in grandchild order. The array needs at least as many entries as this object has
 * children.
 */
using EasyRoads3Dv3;
using UnityEngine;

public class PointsIntoRoad : MonoBehaviour
{
    public Transform roadTarget;

    public ERModularRoad[] modularRoad;
    private void Start()
    {
        for (int i = 0; i < this.transform.childCount; i++)
        {
            ERModularRoad ermodularRoad = modularRoad[i];
            // Deleting from the last index down keeps the indices still to be visited valid.
            for (int j = ermodularRoad.road.GetMarkerCount() - 1; j >= 0; j--)
            {
                if (j > 1)
                {
                    ermodularRoad.road.DeleteMarker(j);
                }
            }
            for (int j = 0; j < this.transform.GetChild(i).childCount; j++)
            {
                if (j == 0 || j == 1)
                {
                    ermodularRoad.road.SetMarkerPosition(j, this.transform.GetChild(i).GetChild(j).transform.position);
                }
                else
                {
                    ermodularRoad.road.AddMarker(this.transform.GetChild(i).GetChild(j).transform.position);
                }
            }
            for (int j = 0; j < this.transform.GetChild(i).childCount; j++)
            {
                ermodularRoad.road.SetMarkerPosition(j, this.transform.GetChild(i).GetChild(j).transform.position);
            }
        }
    }
}
