using UnityEngine;

/// <summary>
/// Marker component for a point, such as a wheel, that GoToGround puts on the ground.
/// </summary>
public class NeedGroundPoint : MonoBehaviour
{

}
