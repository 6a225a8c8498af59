/*
 * Sets up and tears down a local boss fight. When enabled it moves its parent onto the white ring
 * position if TheRing exists, turns networking off and spawns a gear-stripped copy of the boss
 * player. It then creates the timer and a copy of the challenge object. The spawned player's death
 * goes through OnPlayerDead to BossDone, which removes the timer and the challenge copy, turns
 * networking back on and either reports the result to the server or moves the local player. The
 * static IN_BOSS_FIGHT flag is shared with BossParent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landfall.Network;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;
using Photon.Pun;

public class BossFightHandler : MonoBehaviour
{
    public GameObject timerObj;
    /// <summary>
    /// Static, so every instance shares it; set true when the dummy player spawns and cleared by a
    /// loss or by BossParent.DisableBoss.
    /// </summary>
    public static bool IN_BOSS_FIGHT;
    public GameObject challengeObject;
    GameObject currentChallengeObject;
    [SerializeField]
    GameObject m_BossPlayer;
    GameObject m_SpawnedBossPlayer;

    /// <summary>
    /// Sent to the server with the result; -1 makes a player death end the fight at once as a loss.
    /// </summary>
    public int currentDif;

    public void SetCurrentDif(int dif) {
        currentDif = dif;
    }

    GameObject currentTimer;
    void OnEnable()
    {
        if (TheRing.Instance) {
            // Keeps the parent's own height and takes only x and z from the ring.
            transform.parent.position = new Vector3(TheRing.Instance.currentWhiteRingPosition.x, transform.parent.position.y, TheRing.Instance.currentWhiteRingPosition.z);
        }
        SpawnLocalPlayer();
        currentTimer = Instantiate(timerObj);
        currentTimer.SetActive(true);
        SpawnBosses();
        // Uses the same null check as above, so a missing TheRing instance is skipped here.
        if (TheRing.Instance)
        {
            TheRing.Instance.ToggleLayers(18);
        }

    }

    private void OnDisable()
    {
        if (TheRing.Instance)
        {
            TheRing.Instance.ToggleLayers(0);
        }
    }

    /// <summary>
    /// Destroy the spawned dummy player.
    /// </summary>
    public void DestroyPlayer()
    {
        if (this.m_SpawnedBossPlayer != null)
        {
            GameObject.Destroy(this.m_SpawnedBossPlayer);
        }
    }

    public Vector3 GetCurrentPlayerPosition() {
        return m_BossPlayer.transform.position + Vector3.down * 200;
    }

    public Vector3 GetCurrentPlayerRotation()
    {
        return Vector3.forward;
    }

    /// <summary>
    /// Spawns a player at the boss fight spot.
    /// </summary>
    private void SpawnLocalPlayer()
    {
        // Any previous dummy is destroyed first, so each handler holds at most one spawned boss
        // player.
        this.DestroyPlayer();
        BossFightHandler.IN_BOSS_FIGHT = true;
        PhotonServerConnector.SetNetworkMatch(false);

        this.m_SpawnedBossPlayer = (GameObject)UnityEngine.Object.Instantiate(m_BossPlayer, m_BossPlayer.transform.position, m_BossPlayer.transform.rotation);
        this.m_SpawnedBossPlayer.GetComponent<Player>().Initialize(true);
        PlayerDeath playerDeath = m_SpawnedBossPlayer.GetComponent<PlayerDeath>();
        // Adds OnPlayerDead to any existing DieAction handlers rather than replacing them.
        playerDeath.DieAction = (Action)Delegate.Combine(playerDeath.DieAction, new Action(this.OnPlayerDead));
        CharacterGearHandler component = this.m_SpawnedBossPlayer.GetComponent<CharacterGearHandler>();
        // Without a gear handler the method returns before SetActive, so the spawned player stays
        // inactive.
        if (component == null)
        {
            Debug.LogError("No GearHandler can be found on player: " + PhotonServerConnector.PlayerName, m_SpawnedBossPlayer);
            return;
        }
        component.RemoveAllGear();

        m_SpawnedBossPlayer.SetActive(true);
    }

    void SpawnBosses() {
        currentChallengeObject = Instantiate(challengeObject, challengeObject.transform.position, challengeObject.transform.rotation, challengeObject.transform.parent);
        currentChallengeObject.SetActive(true);
    }

    void OnPlayerDead() {
        if (currentDif == -1)
        {
            BossDone(false);
            DestroyPlayer();
            return;
        }

        // Any other difficulty waits six real-time seconds, unaffected by timeScale, then reports
        // a win; the dummy player is not destroyed on this path.
        StartCoroutine(WaitThen(6, () => {
            BossDone(true);
            return;
        }));

    }

    IEnumerator WaitThen(float seconds, System.Action action)
    {
        yield return new WaitForSecondsRealtime(seconds);
        action();
    }

    public void BossDone(bool win) {

        if (currentTimer != null) {
            Destroy(currentTimer);
        }

        // Networking is re-enabled before the check, so the server branch runs only if
        // IsNetworkMatch then reads true.
        PhotonServerConnector.SetNetworkMatch(true);
        if (PhotonServerConnector.IsNetworkMatch)
        {
            PhotonServerHandler.instance.SendBossResultToServer(win, (byte)currentDif);
        }
        else
        {
            Player.localPlayer.MovePlayer(new Vector3(0f, 577f, -125f), false);
        }

        // Only a loss clears IN_BOSS_FIGHT and disables the boss through the parent BossParent.
        if (!win)
        {
            IN_BOSS_FIGHT = false;
            GetComponentInParent<BossParent>().DisableBoss();
        }

        if (currentChallengeObject) {
            GameObject.Destroy(currentChallengeObject);
        }
    }

    public void BossFightStart() {

    }

    public void EnterUnderWorld() {

    }

    public void CancelBossFight() {
    }
}
