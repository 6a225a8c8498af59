/*
 * Marks a spawn house and exposes its inspector-set team ID read-only.
 */
using UnityEngine;

public class BrawlSpawnHouseTag : MonoBehaviour
{
    public int TeamID { get { return m_TeamID; } }

    [SerializeField]
    private int m_TeamID;
}
