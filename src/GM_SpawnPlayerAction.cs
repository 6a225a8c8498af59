/*
 * Relays player spawns to subscribers through two delegates, one for any spawned player and one
 * for the local player. Subscribers reach it through a static instance that is cleared on destroy.
 */
using UnityEngine;

public class GM_SpawnPlayerAction : MonoBehaviour
{
    public static GM_SpawnPlayerAction instance;

    public System.Action<GameObject> spawnPlayerAction;
    public System.Action<GameObject> spawnLocalPlayerAction;
    
    public void SpawnPlayer(GameObject spawnedPlayer)
    {
        // While this object is inactive in the hierarchy, spawns are dropped and no subscriber
        // hears of them.
        if (!gameObject.activeInHierarchy)
            return;

        spawnPlayerAction?.Invoke(spawnedPlayer);
    }

    public void SpawnLocalPlayer(GameObject spawnedLocalPlayer)
    {
        if (!gameObject.activeInHierarchy)
            return;

        spawnLocalPlayerAction?.Invoke(spawnedLocalPlayer);
    }

    void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }
}
