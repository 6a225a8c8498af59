/*
 * Counts lifts for a player, and past 50 swaps to an alternate body, raises melee damage and
 * force, hides torso gear, and in a network match tells the NetworkPlayer.
 */
using UnityEngine;
using Landfall.Network;

public class Gains : MonoBehaviour
{
    public int numberOfLifts = 0;

    public bool hasGains;

    public GameObject defaultBody;
    public GameObject newBody;

    Player m_player;
    HasControl hasControl;

    // Start is called before the first frame update
    void Start()
    {
        m_player = GetComponent<Player>();
        hasControl = GetComponent<HasControl>();
    }

    public void AddLift()
    {
        // Lifts count only while this object has control. The call that moves the count from 50 to
        // 51 runs GetRipt once; after that the count stays at 51.
        if (!hasControl || !hasControl.hasControl)
            return;
        if (numberOfLifts > 50)
            return;
        numberOfLifts++;
        if (numberOfLifts > 50)
            GetRipt();
    }

    public void GetRipt()
    {
        hasGains = true;
        defaultBody.SetActive(false);
        newBody.SetActive(true);
        // The new body gets layer 13 only for the local player.
        if (m_player == Player.localPlayer)
            newBody.SetLayerRecursively(13);

        MeleeWeapon[] meleeWeapons = GetComponentsInChildren<MeleeWeapon>();
        for (int i = 0; i < meleeWeapons.Length; i++)
        {
            meleeWeapons[i].damageOnHit = 150;
            meleeWeapons[i].forceOnHit = 2000;
        }

        // Torso gear, if equipped, is hidden so it does not show over the new body.
        Gear gear = GetComponent<CharacterGearHandler>().GetGearInstance(Gear.GearType.TORSO);
        if (gear != null)
            gear.SetObjectsActive(false);

        // Network matches also route the change through NetworkPlayer.
        if (PhotonServerConnector.IsNetworkMatch)
            GetComponent<Landfall.Network.NetworkPlayer>().GetRiptDawg();
    }
}
