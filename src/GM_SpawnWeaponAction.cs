/*
 * Relays each spawned gun object to spawnGunAction subscribers through the static instance, with
 * no active-state check.
 */
using UnityEngine;

public class GM_SpawnWeaponAction : MonoBehaviour
{
    public static GM_SpawnWeaponAction instance;

    public System.Action<GameObject> spawnGunAction;
    
    public void SpawnGun(GameObject spawnedGun)
    {
        spawnGunAction?.Invoke(spawnedGun);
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
