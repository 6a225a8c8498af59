using UnityEngine;

/// <summary>
/// Marker component for a gun's muzzle or launch point; its transform is where shots start.
/// </summary>
public class ShootPosition : MonoBehaviour
{

}
