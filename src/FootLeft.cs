using UnityEngine;

/// <summary>
/// Marker component for the left foot.
/// </summary>
public class FootLeft : MonoBehaviour
{
}
