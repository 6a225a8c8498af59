/*
 * DoIt turns each direct child part of the way toward an upright rotation whose forward is
 * perpendicular to its right axis. An amount of 0 leaves children as they are, and 1 snaps them.
 */
using UnityEngine;

public class AllChildrenLerpUpRotation : MonoBehaviour
{
    public float amount;

    private void DoIt()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Quaternion targetRot = Quaternion.LookRotation(Vector3.Cross(transform.GetChild(i).transform.right, Vector3.up), Vector3.up);
            transform.GetChild(i).rotation = Quaternion.Lerp(transform.GetChild(i).transform.rotation, targetRot, amount);
        }
    }
}
