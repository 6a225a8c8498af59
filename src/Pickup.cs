/*
 * The item component behind every weapon, grenade, blessing, attachment and consumable, both
 * lying in the world and as a loot database prefab. The inventory stores the database prefab of
 * an item, matched by m_itemIndex, and never the world object that was picked up. World copies
 * register with PickupManager for distance culling from Start to OnDestroy, so culling them (which
 * deactivates them) keeps them registered.
 */
using UnityEngine;

public class Pickup : MonoBehaviour
{
    /// <summary>
    /// Sent over the network as a byte. EquipableCamera skips the first value and maps the next
    /// three to its weapon textures, so the order must stay as it is.
    /// </summary>
    public enum EquipSlots : byte
    {
        None,
        WeaponSlot01,
        WeaponSlot02,
        WeaponSlot03,
        ThrowableSlot
    }

    /// <summary>
    /// Decides where the inventory puts the item; the nearby list also shows the value's name as
    /// the category heading.
    /// </summary>
    public enum WeaponType
    {
        Weapon,
        Blessing,
        Grenade,
        WeaponAttatchment,
        Ammo,
        Instant
    }

    public enum AttatchSlot
    {
        Scope,
        Barrel,
        SideBarrel,
        None
    }

    /// <summary>
    /// Loot database key, the number the network sends for this item.
    /// </summary>
    public int m_itemIndex;

    public int m_quanitity = 1;

    public string itemName;

    public string itemType;

    public Sprite icon;

    public WeaponType weaponType;

    public bool OneHanded;

    /// <summary>
    /// When set, a remote player's holstered copy stays on the default layer, where it stops
    /// bullets.
    /// </summary>
    public bool bulletProofOnBack;

    /// <summary>
    /// Pickups spawned in the world with this set get a ProjectileSyncWatcher under their network
    /// index.
    /// </summary>
    public bool NetworkSyncThis;

    [HideInInspector]
    public bool canInteract = true;

    [HideInInspector]
    public bool hasBeenPickedUp;

    [HideInInspector]
    public bool ignoreNetworking;

    [HideInInspector]
    public bool shouldNotBeCulled;

    /// <summary>
    /// Set by Strip on a holstered copy, which has no Rigidbody any more.
    /// </summary>
    [HideInInspector]
    public bool onBack;

    public int NetworkIndex { get; private set; }

    public Gun Gun => GetComponent<Gun>();

    public TABGWeapon TABGWeapon => GetComponent<TABGWeapon>();

    private void Start()
    {
        PickupManager.RegisterPickup(this);
    }

    private void OnDestroy()
    {
        PickupManager.UnregisterPickup(this);
    }

    public void InitNetworkIndex(int index)
    {
        NetworkIndex = index;
    }

    /// <summary>
    /// A pickup spawned at a position the server sent stays there instead of falling.
    /// </summary>
    public void SpawnStrip()
    {
        Rigidbody rig = GetComponent<Rigidbody>();
        if (rig)
        {
            rig.isKinematic = true;
        }
    }

    /// <summary>
    /// Turns a weapon copy holstered on the player into scenery: it can no longer be picked up and
    /// loses its Rigidbody at once, so its colliders move with the body part it hangs on.
    /// </summary>
    public void Strip(Player player)
    {
        onBack = true;
        canInteract = false;
        Rigidbody rig = GetComponent<Rigidbody>();
        if (rig)
        {
            DestroyImmediate(rig);
        }
    }
}
