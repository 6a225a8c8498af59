/*
 * Each time this object is enabled, it shows the target only while the client is waiting for
 * players or counting down, and hides it otherwise.
 */
using UnityEngine;
using Landfall.Network;

public class DisableAfterPregame : MonoBehaviour {

    public GameObject target;

    void OnEnable()
    {
        bool active = ClientGameHandler.CurrentGameState == GameState.WaitingForPlayers || ClientGameHandler.CurrentGameState == GameState.CountDown;

        target.SetActive(active);
    }
}
