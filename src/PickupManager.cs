/*
 * Culls pickups by their distance to the local player. The single instance collects registered
 * pickups, and a coroutine started in Start checks them a slice at a time. It hides pickups that
 * are farther than m_DistanceThreshold from the player's hip unless they are flagged
 * shouldNotBeCulled, and it shows all the others. Each cycle handles up to m_IncreamentsPerCycle
 * pickups starting at m_lastIndex, then waits 1/m_CyclesPerSecond seconds.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.Linq;

public class PickupManager : MonoBehaviour
{
    public List<Pickup> m_Pickups;

    //Pickup Culling
    public float m_DistanceThreshold = 10f;

    public int m_IncreamentsPerCycle = 10;

    public float m_CyclesPerSecond = 20;

    private Player m_localPlayer;
    private int m_lastIndex = 0;

    /// <summary>
    /// The last instance to wake wins; Register and Unregister do nothing while it is unset.
    /// </summary>
    public static PickupManager instance = null;

    public static void RegisterPickup(Pickup pickup)
    {
        if (instance)
        {
            instance.m_Pickups.Add(pickup);
        }
    }

    public static void UnregisterPickup(Pickup pickup)
    {
        if (instance)
        {
            instance.m_Pickups.Remove(pickup);
        }
    }

    private void Awake()
    {
        if (instance != null)
        {
            Debug.LogError("Pickup Manager already exists. Trying to create a new one. Make sure you only have one InventoryUI and it was cleaned up correctly.");
        }
        instance = this;
    }

    void Start()
    {
        m_localPlayer = Player.localPlayer;

        StartCoroutine(CheckPickupDistances());
    }

    private IEnumerator CheckPickupDistances()
    {
        while (true)
        {
            for (int i = 0; i < m_IncreamentsPerCycle; i++)
            {
                // Reaching the end resets the index and ends the cycle early. With 25 pickups and
                // 10 per cycle, the cycles cover 0–9, 10–19 and 20–24, then start again at 0. With
                // exactly 20 pickups, one cycle runs empty before the wrap.
                if (m_lastIndex + i >= m_Pickups.Count)
                {
                    m_lastIndex = 0;
                    break;
                }

                // While no local player exists, the cycle stops without touching pickups and
                // retries on the next cycle.
                if (m_localPlayer == null)
                {
                    m_localPlayer = Player.localPlayer; //Deffer a call here
                    if (m_localPlayer == null)
                        break;
                }

                if (Vector3.Distance(m_Pickups[m_lastIndex + i].transform.position, m_localPlayer.m_hip.transform.position) > m_DistanceThreshold 
                    && !m_Pickups[m_lastIndex + i].shouldNotBeCulled)
                {
                    if (m_Pickups[m_lastIndex + i].gameObject.activeSelf)
                    {
                        m_Pickups[m_lastIndex + i].gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (!m_Pickups[m_lastIndex + i].gameObject.activeSelf)
                    {
                        m_Pickups[m_lastIndex + i].gameObject.SetActive(true);
                    }
                }

                // The index advances only after a full slice; early breaks leave it reset or
                // unchanged.
                if (i == m_IncreamentsPerCycle - 1)
                {
                    m_lastIndex += i + 1;
                }
            }

            // With the default 20 cycles per second the wait is 0.05 s, which allows up to 200
            // checks a second. A rate of zero makes the wait infinite.
            yield return new WaitForSeconds(1 / m_CyclesPerSecond);
        }
    }
}
