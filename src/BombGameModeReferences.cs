/*
 * Holds the start weapon pickup for the bomb mode, set in the inspector, and hands it out
 * read-only.
 */
using UnityEngine;

public class BombGameModeReferences : MonoBehaviour
{
    [SerializeField]
    private Pickup m_StartWeapon;

    public Pickup GetStartWeapon()
    {
        return m_StartWeapon;
    }
}
