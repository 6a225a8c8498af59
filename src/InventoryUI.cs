/*
 * Single scene-wide inventory HUD that other code reaches through static methods, each forwarding
 * to the one instance set in Awake and to its InventoryUIManager and GameUIHandler. Opening or
 * closing the inventory switches the panel, the interface flag, camera blur and the character
 * preview camera together. Slot selection, blessing equips and pickups play FMOD events. Healing
 * requests are checked against the local player's state before an item is used and the HUD is
 * redrawn.
 */
using UnityEngine;
using Landfall.TABG.UI;
using FMODUnity;
using FMOD.Studio;
using Landfall.Network;
using System.Collections;
using System.Collections.Generic;

public class InventoryUI : MonoBehaviour
{

    /// <summary>
    /// Set by the first Awake and cleared only by that same object's OnDestroy. The static members
    /// below dereference it.
    /// </summary>
    public static InventoryUI instance;
    public BlessingColorLookup BlessingColorLookup;
    public BlessingColorLookup BlessingTextColorLookup;
    [SerializeField]
    private AngleBarHandler angleBarHandler;
    [SerializeField]
    private GameObject lockedOutScreen;
    [SerializeField]
    public GameObject inventoryObject;
    [SerializeField]
    private InvetoryCharacterRT characterRT;
    [SerializeField]
    private InventoryUIManager inventoryUIManager;
    private KillFeedback killFeedback;
    private GameUIHandler gameUI;
    private bool isLocalPlayer;
    private UICharacterCamera rtCam;
    public static AngleBarHandler AngleBarHandler
    {
        get
        {
            return instance.angleBarHandler;
        }
    }

    public static KillFeedback KillFeedback
    {
        get
        {
            return instance.killFeedback;
        }
    }

    /// <summary>
    /// A second copy logs an error but does not replace instance, so calls still reach the first.
    /// Player.localPlayer must already exist here, because its HasControl is read right away.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            this.gameUI = base.GetComponent<GameUIHandler>();
            this.isLocalPlayer = Player.localPlayer.GetComponent<HasControl>().hasControl;
            return;
        }
        Debug.LogError("MORE INVENTORY UIS!!");
    }
    /// <summary>
    /// Waits one frame so the first Redraw runs after every other Start of the current frame.
    /// </summary>
    IEnumerator Start()
    {
        killFeedback = this.GetComponentInChildren<KillFeedback>();
        yield return null;
        InventoryUI.Redraw();
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Halves the delay before passing it on, so a delay of 2 starts the screen after 1.
    /// </summary>
    public static void PlayLockoutScreen(UILockedOutScreen.LockedDoorMode mode, float delay = 0f)
    {
        if (instance == null)
        {
            return;
        }
        instance.PlayLockedoutScreenInternal(mode, delay * 0.5f);
    }

    private void PlayLockedoutScreenInternal(UILockedOutScreen.LockedDoorMode mode, float delay = 0f)
    {
        // If a lockout screen is already showing, it refreshes its flags instead of a second one
        // being spawned. IS_ACTIVE is set before instantiating, so later calls take the refresh
        // path.
        if (UILockedOutScreen.IS_ACTIVE)
        {
            UILockedOutScreen lockedOutScreen = UnityEngine.Object.FindObjectOfType<UILockedOutScreen>();
            if (lockedOutScreen)
            {
                lockedOutScreen.UpdateBools();
            }
        }
        else
        {
            UILockedOutScreen.IS_ACTIVE = true;
            UILockedOutScreen ss = UnityEngine.Object.Instantiate(lockedOutScreen).GetComponent<UILockedOutScreen>();
            ss.Play(mode, delay, false);
        }
    }

    public static void ToggleInventoryState()
    {
        InventoryUI.SetInventoryState(!instance.inventoryObject.activeSelf);
    }

    public static void SetInventoryState(bool v)
    {
        if (instance == null)
        {
            return;
        }
        // A downed player cannot open the inventory but can still close it.
        if (Player.localPlayer.m_playerDeath.isDown)
        {
            if (v)
            {
                return;
            }
        }
        if (instance.rtCam == null)
        {
            instance.rtCam = Player.localPlayer.GetComponentInChildren<UICharacterCamera>();
        }
        instance.inventoryObject.SetActive(v);
        Player.usingInterface = v;
        Player.localPlayer.SetCameraBlur(v);
        // Closing drops the slot selection and stops the preview camera. Opening first purges
        // picked-up items from the nearby list and lists the loot around the player, then starts
        // the camera.
        if (!v)
        {
            InventoryUI.UnselectSlot();
            instance.rtCam.CameraOff();
            return;
        }
        instance.inventoryUIManager.NearbyList.PurgePickedUp();
        RepaintNearby(Player.localPlayer.m_interactionHandler.GetNearbyPickups());
        instance.rtCam.CameraOn();
    }



    public static void SelectSlot(Slot slot)
    {
        instance.inventoryUIManager.SelectSlot(slot);
        // Sounds play only while the interface is open and the player has control. A filled slot
        // plays one event and an empty slot the other, and neither plays while dragging.
        if (Player.usingInterface && Player.localPlayer.GetComponent<HasControl>().hasControl)
        {
            bool flag = slot.IsEmpty();
            bool isDragging = instance.inventoryUIManager.isDragging;
            if (!flag && !isDragging)
            {
                RuntimeManager.PlayOneShot("{f9925d8a-f417-4ec0-b325-d2e5d4e8eec2}", default(Vector3), 1f, 1f, "", 0f, false);
                return;
            }
            if (!isDragging)
            {
                RuntimeManager.PlayOneShot("{c4dd39c7-3221-458f-b496-9dedc504d9c3}", default(Vector3), 1f, 1f, "", 0f, false);
            }
        }
    }

    public static void UnselectSlot()
    {
        instance.inventoryUIManager.UnSelectSlot();
    }

    public static void RepaintNearby(List<Pickup> pickups)
    {
        instance.inventoryUIManager.RedrawNearby(pickups);
    }

    public static void Redraw()
    {
        instance.inventoryUIManager.RedrawWeapons();
        instance.gameUI.UpdateWeaponUI();
        instance.gameUI.UpdateGrenadeUI();
        instance.gameUI.UpdateHealingUI();
        instance.inventoryUIManager.RedrawGrenadeSlots();
        instance.inventoryUIManager.RedrawBlessings();
        instance.inventoryUIManager.RedrawBackpackSlots();
    }

    public static void OnItemPickedupIntoSlot(int slot)
    {
        instance.inventoryUIManager.OnItemPickedupIntoSlot(slot);
    }

    /// <summary>
    /// Does nothing when instance or characterRT is a null reference.
    /// </summary>
    public static void SetNewPlayer(Player player)
    {
        instance?.characterRT?.Setup(player);
    }

    public static void OnPickupPartialCallback(int itemIndex)
    {
        Debug.Log("ON ITEM PICKUP CALLBACK: " + itemIndex.ToString());
        instance.inventoryUIManager.OnPartialPickup(itemIndex);
        Debug.Log("Inv on item picked up into slot");
    }

    public static void RequestHealingUsingItemType(int itemIndex)
    {
        Player player = Player.localPlayer;
        if (player.m_healing.isHealing)
        {
            return;
        }
        // Healing goes ahead only if the player is not already healing, is missing health, and is
        // neither down nor dead.
        if (player.m_playerDeath.MissingHP() <= 0f)
        {
            return;
        }
        if (player.m_playerDeath.isDown)
        {
            return;
        }
        if (player.m_playerDeath.dead)
        {
            return;
        }
        if (player.m_inventory.GetPickupTypeCountInInventory(itemIndex) > 0)
        {
            // Values come from the database prefab. With 50 healing over 4 s and multipliers of
            // 1.5 and 2, healing is 75 over 2 s. Then one item is removed and the HUD is redrawn.
            Pickup pickup = LootDatabase.Instance.GetDataEntry(itemIndex).pickup;
            HealingItem component = pickup.GetComponent<HealingItem>();
            player.m_healing.StartHealing(component.healingAmount * Player.localPlayer.stats.healingMultipier, component.healingTime / Player.localPlayer.stats.healingSpeedMultipier, pickup);
            player.m_inventory.RemoveItem(pickup.m_itemIndex, 1, Pickup.EquipSlots.None);
            Redraw();
        }
    }


    public void OnBlessingEquiped(Pickup pickup)
    {
        RuntimeManager.PlayOneShot("{9ca114cc-6d2b-498d-bb6b-7f32e69693bb}", default(Vector3), 1f, 1f, "ItemIndex", (float)pickup.m_itemIndex, false);
    }

    public void OnBlessingPickedup(Pickup pickup)
    {
    }

    public void OnItemPickedUp(Pickup pickup)
    {
        // The world position is read before pickup is replaced by the database prefab, whose
        // transform would give the wrong place.
        Vector3 vector = pickup.transform.position;
        pickup = LootDatabase.Instance.GetDataEntry(pickup.m_itemIndex).pickup;
        EventInstance eventInstance = RuntimeManager.CreateInstance("{90f0e047-b8ea-4bfc-94a2-c31ef29c520b}");
        eventInstance.set3DAttributes(vector.To3DAttributes());
        eventInstance.setParameterByName("ItemIndex", (float)pickup.m_itemIndex, false);
        // Releasing right after start lets FMOD free the instance once it finishes.
        eventInstance.start();
        eventInstance.release();
    }
}
