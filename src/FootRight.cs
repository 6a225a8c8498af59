using UnityEngine;

/// <summary>
/// Marker component for the right foot.
/// </summary>
public class FootRight : MonoBehaviour
{
}
