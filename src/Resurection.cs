/*
 * Serves both sides of a revive: as reviver, Update raises ressTarget's health while isRessing is
 * set; as the downed player, it raises this player's own health while isBeingHelpedUp is set. Only
 * the client with control checks reach and calls FinishRessing. ressTargetIndex is set only by
 * NetworkStartRessing, and the server calls use it.
 */
using Landfall.Network;
using UnityEngine;

/// <summary>
/// Helping a downed teammate up. The reviver stays within reach while the teammate's health climbs
/// to 100 over ressTime; at 100 the teammate is revived. In a network match the start, stop and
/// finish go through the server, which answers with the Network calls on every client.
/// </summary>
public class Resurection : MonoBehaviour
{
    public float ressTime = 5f;

    public float reachDistance = 3f;

    [HideInInspector]
    public bool isRessing;

    [HideInInspector]
    public PlayerDeath ressTarget;

    private Transform ressHip;

    private byte ressTargetIndex;

    private ReachOutBehaviour reach;

    private HasControl hasControl;

    private PlayerDeath death;

    private void Start()
    {
        reach = GetComponent<ReachOutBehaviour>();
        hasControl = GetComponent<HasControl>();
        death = GetComponent<PlayerDeath>();
    }

    private void Update()
    {
        if (isRessing)
        {
            // The reach check runs only on the controlling client, and Reach also pulls the hand
            // toward the hip every frame. Other copies stop only when the target is gone or dead.
            if (!ressTarget || ressTarget.dead || (hasControl.hasControl && reach.Reach(ressHip) > reachDistance))
            {
                StopRessing();
                return;
            }
            // With ressTime 5, health climbs 20 per second, so a revive from 0 takes 5 seconds;
            // the clamp holds it within 0 to 100.
            ressTarget.health = Mathf.Clamp(ressTarget.health + Time.deltaTime * 100f / ressTime, 0f, 100f);
            if (hasControl.hasControl && ressTarget.health >= 100f)
            {
                FinishRessing();
            }
        }
        // The downed player's copy climbs at the same rate, so its health follows the reviver's.
        if (death.isBeingHelpedUp)
        {
            death.health = Mathf.Clamp(death.health + Time.deltaTime * 100f / ressTime, 0f, 100f);
        }
    }

    public void RequestRessurection(Player target)
    {
        if (PhotonServerConnector.IsNetworkMatch)
        {
            PhotonServerHandler.instance.StartReviving(target.GetComponent<NetworkPlayer>().Index);
            return;
        }
        // Negative health starts the climb from 0.
        StartRessing(target.m_hip.transform, Mathf.Max(target.m_playerDeath.health, 0f));
    }

    public void StopRessing()
    {
        if (PhotonServerConnector.IsNetworkMatch)
        {
            PhotonServerHandler.instance.StopReviving(ressTargetIndex);
        }
        isRessing = false;
    }

    private void StartRessing(Transform hip, float health)
    {
        ressHip = hip;
        ressTarget = hip.root.GetComponent<PlayerDeath>();
        ressTarget.health = health;
        isRessing = true;
    }

    private void FinishRessing()
    {
        isRessing = false;
        // In a match the revive itself waits for the server's NetworkFinishedRessing.
        if (PhotonServerConnector.IsNetworkMatch)
        {
            PhotonServerHandler.instance.FinishedReviving(ressTargetIndex);
            return;
        }
        ressTarget.Ressurect();
    }

    public void NetworkStartRessing(Transform hip, float health)
    {
        // Kept so that StopRessing and FinishRessing can name this target to the server.
        ressTargetIndex = hip.root.GetComponent<NetworkPlayer>().Index;
        StartRessing(hip, health);
    }

    public void NetworkFinishedRessing(GameObject revivedPlayer)
    {
        isRessing = false;
        revivedPlayer.GetComponent<PlayerDeath>().Ressurect();
    }

    public void NetworkStartBeingRessed(float health)
    {
        death.isBeingHelpedUp = true;
        death.health = health;
    }

    public void NetworkStopBeingRessed()
    {
        death.isBeingHelpedUp = false;
    }
}
