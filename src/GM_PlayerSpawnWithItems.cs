/*
 * Gives the local player a configured set of items whenever the local player spawns, by
 * subscribing to GM_SpawnPlayerAction while this component is enabled.
 */
using UnityEngine;

public class GM_PlayerSpawnWithItems : MonoBehaviour
{
    public Loot[] items;

    void OnEnable()
    {
        // If no spawn-action instance exists at enable time, nothing is subscribed and no items
        // are given.
        if (GM_SpawnPlayerAction.instance)
            GM_SpawnPlayerAction.instance.spawnLocalPlayerAction += GiveItems;
    }

    void OnDisable()
    {
        if (GM_SpawnPlayerAction.instance)
            GM_SpawnPlayerAction.instance.spawnLocalPlayerAction -= GiveItems;
    }

    void GiveItems(GameObject target)
    {
        for (int i = 0; i < items.Length; i++)
        {
            // Each entry spawns a fresh Pickup copy with its quantity set, then hands it to the
            // local player's interaction handler.
            Pickup pickup = Instantiate(items[i].loot.GetComponent<Pickup>());
            pickup.m_quanitity = items[i].quanitity;
            Player.localPlayer.m_interactionHandler.PickUp(pickup);
        }
    }
}
