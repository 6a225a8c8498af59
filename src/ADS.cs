using UnityEngine;

/// <summary>
/// Marks the point a weapon is aimed down sights from; ScopeADS and WeaponHandler read its position.
/// </summary>
public class ADS : MonoBehaviour
{
}
