using System.Collections;
using System.Collections.Generic;
using Landfall.Network;
using UnityEngine;

/// <summary>
/// Drives the channelled revive at an altar: progress fills over the summon time and is cancelled
/// if the player moves or reaches too far from the altar.
/// </summary>
public class AltarReviveHandler : MonoBehaviour
{
    private PlayerDeath playerDeath;

    public bool isSummoning;
    public float progress = 0;
    private float movementAmount = 0f;
    private float handDistance = 0f;
    private Vector3 LastPos;
    private Transform hip;
    private ProgressBar progressBar;
    private ReachOutBehaviour reach;
    private Player player;
    private NetworkPlayer m_NetworkPlayer;
    private Transform m_CurrentAltar;

    void Start()
    {
        playerDeath = GetComponent<PlayerDeath>();
        reach = GetComponent<ReachOutBehaviour>();
        hip = GetComponentInChildren<Hip>().transform;
        InventoryUI instance = InventoryUI.instance;
        if (instance)
        {
            progressBar = instance.GetComponentInChildren<ProgressBar>();
        }

        player = GetComponent<Player>();
        m_NetworkPlayer = GetComponent<NetworkPlayer>();
    }

    /// <summary>
    /// Movement and reach are only sampled once progress passes 0.1, so the cancel checks ignore
    /// the first tenth of the channel.
    /// </summary>
    private void LateUpdate()
    {
        if (progress > 0.1f)
        {
            // Accumulates hip travel since last frame; FixedUpdate decays it, so it measures
            // recent motion rather than total distance.
            movementAmount += Vector3.Distance(hip.position, LastPos);
            handDistance = reach.Reach(m_CurrentAltar);
        }
        // LastPos is refreshed every frame, even when not sampling, so the first sampled frame
        // does not count a jump from a stale position.
        LastPos = hip.position;
    }

    void FixedUpdate()
    {
        // Decays by 0.65 per physics step; a single 1-unit move falls to about 0.42 after two
        // steps, back under the 0.5 cancel threshold.
        movementAmount *= 0.65f;
    }

    public void StartSummoning(float summonTime, Transform altar, bool teamMate)
    {
        // A second request while a summon is running is ignored, keeping one coroutine per
        // handler.
        if (isSummoning)
        {
            return;
        }

        movementAmount = 0f;
        handDistance = 0f;
        StartCoroutine(Summon(summonTime, altar, teamMate));
    }

    IEnumerator Summon(float summonTime, Transform altar, bool teamMate)
    {
        if (isSummoning)
        {
            yield break;
        }

        m_CurrentAltar = altar;

        float t = 0f;
        isSummoning = true;
        // Also stops early if isSummoning is cleared from outside, since it is a public field.
        while (t < summonTime && isSummoning)
        {
            // Cancel thresholds: decayed movement above 0.5 or hand reach distance above 4.
            if (movementAmount > 0.5f || handDistance > 4f)
            {
                isSummoning = false;
                progress = 0;
                progressBar.StopAllProgress("Canceled");
                yield break;
            }
            t += Time.deltaTime;
            // Normalised 0..1 progress, for example t = 1.5 with summonTime 3 gives 0.5.
            progress = t / summonTime;

            yield return null;
        }

        if (PhotonServerConnector.IsNetworkMatch)
        {

            // A networked revive consumes a soul, so completion is refused when the local
            // inventory holds none.
            var soulsInBag = Player.localPlayer.m_inventory.GetCountOfSoulsInInventory();
            if (soulsInBag <= 0)
            {
                Debug.LogError("No soul in bag!??");
                isSummoning = false;
                progress = 0;
                progressBar.StopAllProgress("No Soul!");
                yield break;
            }

            Debug.Log("Finished summonig");
            if (teamMate)
            {
                // The server request is only sent for a teammate summon; otherwise the channel
                // just completes.
                m_NetworkPlayer.RequestSummonFriendsBackToLife();
            }

            isSummoning = false;
            progress = 0;
            progressBar.StopAllProgress("Done!");
            yield break;
        }
        isSummoning = false;
        progress = 0;
        progressBar.StopAllProgress("Done!");
    }
}
