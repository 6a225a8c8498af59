using UnityEngine;

/// <summary>
/// Marker component for the point where an ejected occupant leaves a seat.
/// </summary>
public class FrontExit : MonoBehaviour
{

}
