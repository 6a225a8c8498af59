/*
 * Manages which weapons a player character holds and which ride holstered on its back, and routes
 * attack, reload, aim and fire-mode input to the held weapons. Setting CurrentWeapon destroys
 * every spawned copy, respawns the unselected slots on the back, and spawns the selected slot's
 * one or two weapons into the hands. The throwable slot instead gets a physics-free preview in the
 * right hand. For the local player, Update reads slot, reload and aim input each frame.
 * NetworkChangeWeapons rebuilds a player from item ids using its own spawn helpers.
 */
using System;
using System.Collections.Generic;
using TABGPhoton.Common;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class WeaponHandler : MonoBehaviour
{
    /// <summary>
    /// Picks the fist for the next punch; Punch flips it after each swing, so with no weapon held
    /// successive punches go right, left, right.
    /// </summary>
    private bool punchRight = true;

    [HideInInspector]
    public Weapon leftWeapon;

    [HideInInspector]
    public Weapon rightWeapon;

    [HideInInspector]
    public Transform gunADS;

    [HideInInspector]
    public float ADSFOV;

    [HideInInspector]
    public float SCOPEADSFOV;

    /// <summary>
    /// Update swaps these culling masks onto the player camera: m_adsMask while the main weapon
    /// aims, m_fullMask otherwise.
    /// </summary>
    public LayerMask m_fullMask;
    public LayerMask m_adsMask;

    /// <summary>
    /// Camera on the PlayerCamera child; only its culling mask is changed here.
    /// </summary>
    private Camera m_camera;

    /// <summary>
    /// Backing field for CurrentWeapon, starting on the first weapon slot. It is written only after
    /// the setter has rebuilt the weapons, so during OnWeaponChanged it still holds the previous
    /// slot.
    /// </summary>
    private Pickup.EquipSlots currentWeapon = Pickup.EquipSlots.WeaponSlot01;

    private Player player;

    private Holding m_holding;

    private InteractionHandler interactionHandler;

    private Transform weapon01OnBack;

    private Transform weapon02OnBack;

    private Transform weapon03OnBack;

    private CameraMovement camMove;

    private Sitting sitting;

    private MeleeWeapon leftPunch;

    private MeleeWeapon rightPunch;

    private PlayerDeath death;

    private ProgressBar progress;

    /// <summary>
    /// Right-hand copy of the selected grenade, shown while the throwable slot is active. It is
    /// destroyed on every slot change and by KillAllWeapons. Update and FixedUpdate drive it only
    /// while it exists and the throwable slot is current.
    /// </summary>
    public Transform m_throwingObjectPreview;

    private Swimming swimming;

    /// <summary>
    /// Listeners that are told the new slot at the end of each OnWeaponChanged call; filled through
    /// AddOnChangedWeaponAction.
    /// </summary>
    private Action<Pickup.EquipSlots> m_OnChangedWeaponAction;

    /// <summary>
    /// Shared input action set, fetched in Start, which Unity runs before the first Update.
    /// </summary>
    private TABGInput.PlayerActions m_PlayerActions;

    private PlayerAltFireHandler altFireHandler;

    /// <summary>
    /// Caches sibling and child components. The fist lookups call GetComponent on the HandRight and
    /// HandLeft children, so those children must exist or Awake throws.
    /// </summary>
    private void Awake()
    {
        altFireHandler = GetComponentInChildren<PlayerAltFireHandler>();
        sitting = GetComponent<Sitting>();
        death = GetComponent<PlayerDeath>();
        interactionHandler = GetComponent<InteractionHandler>();
        player = GetComponent<Player>();
        camMove = GetComponentInChildren<CameraMovement>();
        rightPunch = GetComponentInChildren<HandRight>().GetComponent<MeleeWeapon>();
        leftPunch = GetComponentInChildren<HandLeft>().GetComponent<MeleeWeapon>();
        progress = GetComponentInChildren<ProgressBar>();
        swimming = GetComponent<Swimming>();
        // The true argument includes inactive children, so the camera is found even if its object
        // starts disabled.
        m_camera = GetComponentInChildren<PlayerCamera>(true).GetComponent<Camera>();
        m_holding = GetComponent<Holding>();
    }

    private void Start()
    {
        m_PlayerActions = TABGInput.PlayerActions.Instance;
    }

    /// <summary>
    /// Selecting a slot always triggers a full rebuild, never a toggle. The preview is destroyed
    /// first; after that, nothing else happens while the player is force-holstered.
    /// </summary>
    public Pickup.EquipSlots CurrentWeapon
    {
        get => currentWeapon;
        set
        {
            if (m_throwingObjectPreview)
            {
                Destroy(m_throwingObjectPreview.gameObject);
            }
            // Returning here leaves currentWeapon and the inventory UI unchanged, though the
            // throwable preview has already been removed.
            if (player.ForceHolster)
            {
                return;
            }
            // OnWeaponChanged spawns the new in-hand weapon. For throwable or None, it drops the
            // held weapon and notifies, and the branch below tears everything down and holsters
            // all three slots.
            OnWeaponChanged(value);
            if (value == Pickup.EquipSlots.ThrowableSlot || value == Pickup.EquipSlots.None)
            {
                rightWeapon = null;
                leftWeapon = null;
                KillAllWeapons();
                SpawnWeaponOnBack(Pickup.EquipSlots.WeaponSlot01);
                SpawnWeaponOnBack(Pickup.EquipSlots.WeaponSlot02);
                SpawnWeaponOnBack(Pickup.EquipSlots.WeaponSlot03);
                // Only the throwable slot gets a preview; None leaves both hands empty.
                if (value == Pickup.EquipSlots.ThrowableSlot)
                {
                    // Uses the grenade slot currently selected in the inventory; Update cycles
                    // that selection before assigning this property.
                    Pickup pickup = player.m_inventory.GetGrenadeInSelectedSlot().Pickup;
                    if (pickup)
                    {
                        // The preview is a plain copy of the pickup prefab parented to the right
                        // hand, facing along the hand's right axis and placed at the hand's first
                        // child.
                        Pickup pickup2 = Instantiate(pickup.gameObject).GetComponent<Pickup>();
                        pickup2.transform.parent = player.m_rightHand.transform;
                        pickup2.transform.rotation = Quaternion.LookRotation(player.m_rightHand.transform.right);
                        pickup2.transform.position = player.m_rightHand.transform.GetChild(0).position;
                        interactionHandler.RecenterObject(pickup2.gameObject);
                        if (player == Player.localPlayer)
                        {
                            // Layer 13 is applied only to the local player's preview; other
                            // players' previews keep the prefab's layers.
                            pickup2.gameObject.SetLayerRecursively(13);
                        }
                        // Removing the Rigidbody keeps physics from acting on the preview while it
                        // is parented to the hand.
                        Rigidbody component = pickup2.GetComponent<Rigidbody>();
                        if (component)
                        {
                            Destroy(component);
                        }
                        m_throwingObjectPreview = pickup2.transform;
                        m_throwingObjectPreview.gameObject.SetActive(value: true);
                        // Only the Pickup component is destroyed, not its object, so the copy
                        // stays in the hand without its Pickup behaviour.
                        Destroy(pickup2);
                    }
                }
            }
            // Stored after the rebuild, so code run during OnWeaponChanged sees the previous slot.
            currentWeapon = value;
            if (Player.localPlayer == player)
            {
                // Only the local player's inventory UI is redrawn.
                InventoryUI.Redraw();
            }
        }
    }

    /// <summary>
    /// Sums the reloadAmount of each held gun and scales the total by 0.75 when dual wielding. For
    /// example, guns at 0.4 and 0.6 give 1.0 × 0.75 = 0.75. With no guns it returns 0.
    /// </summary>
    internal float ReloadingAmount()
    {
        var reload = 0f;
        if (rightWeapon && rightWeapon.gun)
        {
            reload += rightWeapon.gun.reloadAmount;
        }
        if (leftWeapon && leftWeapon.gun)
        {
            reload += leftWeapon.gun.reloadAmount;
        }
        if (isDualWeilding)
        {
            reload *= 0.75f;
        }

        return reload;
    }
    
    /// <summary>
    /// Reload events carry the bullet count before reloading, the magazine size scaled by the
    /// player's magSizeMultiplier, and the dual-wield flag.
    /// </summary>
    public Action<int, int, bool> ReloadAction;
    public Action<int, int, bool> StartReloadAction;

    public bool isDualWeilding;

    /// <summary>
    /// The int cast truncates the scaled size: magSize 30 with multiplier 1.5 gives 45, and with
    /// 1.25 gives 37.
    /// </summary>
    public void OnReload(int bulletsBefore, int magSize)
    {
        ReloadAction?.Invoke(bulletsBefore, (int)(magSize * player.stats.magSizeMultiplier), isDualWeilding);
    }

    public void OnStartReload(int bulletsBefore, int magSize)
    {
        StartReloadAction?.Invoke(bulletsBefore, (int)(magSize * player.stats.magSizeMultiplier), isDualWeilding);
    }

    /// <summary>
    /// Rebuilds held and holstered weapons from the inventory. For a weapon slot it clears both
    /// hand references, destroys every spawned copy, and puts the other two slots on the back. It
    /// then spawns Slot01's weapon into the main hand and, if present, Slot02's into the off hand.
    /// Listeners hear the new slot at the end on every path, including throwable and None.
    /// </summary>
    public void OnWeaponChanged(Pickup.EquipSlots newSlot)
    {
        if (newSlot != Pickup.EquipSlots.ThrowableSlot && newSlot != Pickup.EquipSlots.None)
        {
            rightWeapon = null;
            leftWeapon = null;
            KillAllWeapons();
            // Only the unselected slots go on the back; the selected slot's weapon goes to the
            // hand instead.
            if (newSlot != Pickup.EquipSlots.WeaponSlot01)
            {
                SpawnWeaponOnBack(Pickup.EquipSlots.WeaponSlot01);
            }

            if (newSlot != Pickup.EquipSlots.WeaponSlot02)
            {
                SpawnWeaponOnBack(Pickup.EquipSlots.WeaponSlot02);
            }

            if (newSlot != Pickup.EquipSlots.WeaponSlot03)
            {
                SpawnWeaponOnBack(Pickup.EquipSlots.WeaponSlot03);
            }

            Inventory.WeaponSlot weaponSlot = player.m_inventory.GetWeaponSlot(newSlot);
            // A missing or empty selected slot leaves the hand empty through the else branch, and
            // isDualWeilding keeps its previous value in that case.
            if (weaponSlot != null && weaponSlot.Slot01.WeaponInSlot != null)
            {
                // The flag is stored on the handler for ReloadingAmount and the reload events, and
                // is also passed to each weapon's Setup.
                bool isDualWeilding = weaponSlot.IsDualWield();
                this.isDualWeilding = isDualWeilding;
                Pickup pickup = weaponSlot.Slot01.WeaponInSlot;
                // With active true the copy is not holstered, and the local player's attachments
                // are attached as active.
                pickup = SpawnWeapon(pickup, newSlot, true);
                pickup.TABGWeapon.Setup(newSlot, isDualWeilding, player);
                Gun gun = pickup.Gun;
                if (gun)
                {
                    // Ammo and fire mode live in the inventory, so each fresh copy is loaded from
                    // there rather than from the prefab.
                    gun.bullets = player.m_inventory.GetWeaponAmmo(newSlot);
                    gun.currentFireMode = player.m_inventory.GetWeaponFireMode(newSlot);
                }

                // Recording the spawned copy lets KillAllWeapons destroy it on the next change.
                weaponSlot.Slot01.SpawnedWeapon = pickup.gameObject;
                player.m_interactionHandler.Equip(pickup, hasOffhand: false);
                if (weaponSlot.Slot02.WeaponInSlot != null)
                {
                    pickup = weaponSlot.Slot02.WeaponInSlot;
                    pickup = SpawnWeapon(pickup, newSlot, true);
                    // The off-hand copy is mirrored by flipping the x scale of its InvertThis
                    // child, if it has one.
                    InvertThis componentInChildren = pickup.GetComponentInChildren<InvertThis>();
                    if (componentInChildren)
                    {
                        componentInChildren.transform.localScale = new Vector3(-1f, 1f, 1f);
                    }

                    pickup.TABGWeapon.Setup(newSlot, isDualWeilding, player, false);
                    weaponSlot.Slot02.SpawnedWeapon = pickup.gameObject;
                    player.m_interactionHandler.Equip2(pickup);
                    gun = pickup.Gun;
                    if (gun)
                    {
                        // Off-hand ammo and fire mode are read with isMainWeapon false, so the two
                        // guns keep separate values.
                        gun.bullets = player.m_inventory.GetWeaponAmmo(newSlot, isMainWeapon: false);
                        gun.currentFireMode = player.m_inventory.GetWeaponFireMode(newSlot, isMainWeapon: false);
                    }
                }
            }
            else
            {
                player.m_interactionHandler.Equip(null, hasOffhand: false);
            }
        }
        else
        {
            // Throwable or None: nothing goes into the hand, but the held weapon is still dropped.
            player.m_interactionHandler.Equip(null, hasOffhand: false);
        }

        m_OnChangedWeaponAction?.Invoke(newSlot);
    }

    /// <summary>
    /// Alt fire is ignored while swimming and for any player other than the local one; otherwise it
    /// goes to the child PlayerAltFireHandler.
    /// </summary>
    internal void AltFireRelease()
    {
        if (swimming.isSwimming)
        {
            return;
        }

        if(player != Player.localPlayer)
        {
            return;
        }

        altFireHandler.CallRelease();
    }

    /// <summary>
    /// Same gates as AltFireRelease, forwarding the click instead.
    /// </summary>
    internal void AltFireClick()
    {
        if(swimming.isSwimming)
        {
            return;
        }

        if (player != Player.localPlayer)
        {
            return;
        }

        altFireHandler.CallClick();
    }

    /// <summary>
    /// Rebuilds the current slot in place, doing nothing while the player is dead or downed.
    /// DestroyImmediate removes the hand joints at once rather than at frame end, before
    /// OnWeaponChanged re-equips. Calling OnWeaponChanged directly skips the ForceHolster check and
    /// the throwable preview handling in the CurrentWeapon setter.
    /// </summary>
    internal void ResetWeapons()
    {
        if (player.m_playerDeath.dead)
        {
            return;
        }
        if (player.m_playerDeath.isDown)
        {
            return;
        }
        if (m_holding.leftHandJoint)
        {
            DestroyImmediate(m_holding.leftHandJoint);
        }
        if (m_holding.rightHandJoint)
        {
            DestroyImmediate(m_holding.rightHandJoint);
        }
        OnWeaponChanged(CurrentWeapon);
    }


    /// <summary>
    /// Destroys the spawned copies in all three weapon slots and the throwable preview. It does not
    /// clear rightWeapon or leftWeapon, so its callers null those first.
    /// </summary>
    public void KillAllWeapons()
    {
        player.m_inventory.GetWeaponSlot(Pickup.EquipSlots.WeaponSlot01).DestorySpawnedWeapons();
        player.m_inventory.GetWeaponSlot(Pickup.EquipSlots.WeaponSlot02).DestorySpawnedWeapons();
        player.m_inventory.GetWeaponSlot(Pickup.EquipSlots.WeaponSlot03).DestorySpawnedWeapons();
        if (m_throwingObjectPreview)
        {
            Destroy(m_throwingObjectPreview.gameObject);
        }
    }

    /// <summary>
    /// Puts a holstered copy of the slot's main weapon on the back: SpawnWeapon holsters it, Strip
    /// is called with the player, and HolsterWobble is added. A missing or empty slot spawns
    /// nothing. Only Slot01 is shown, so a dual-wield pair appears as one gun on the back.
    /// </summary>
    public void SpawnWeaponOnBack(Pickup.EquipSlots slot)
    {
        Inventory.WeaponSlot weaponSlot = player.m_inventory.GetWeaponSlot(slot);
        if (weaponSlot != null)
        {
            Pickup weaponInSlot = weaponSlot.Slot01.WeaponInSlot;
            if (weaponInSlot)
            {
                Pickup pickup = SpawnWeapon(weaponInSlot, slot);
                weaponSlot.Slot01.SpawnedWeapon = pickup.gameObject;
                pickup.Strip(player);
                pickup.gameObject.AddComponent<HolsterWobble>();
            }
        }
    }

    /// <summary>
    /// Instantiates a copy of p at the origin and returns it, or returns null when p is null.
    /// Attachments are copied from the inventory only for the local player, so other players'
    /// copies get none here. The local copy's layer depends on seated state and slot. When not
    /// active, the copy is holstered at its slot's point.
    /// </summary>
    private Pickup SpawnWeapon(Pickup p, Pickup.EquipSlots slot, bool active = false)
    {
        if (!p)
        {
            return null;
        }

        var pickup = Instantiate(p.gameObject, Vector3.zero, Quaternion.identity).GetComponent<Pickup>();
        pickup.shouldNotBeCulled = true;
        // The prefab must carry a Rigidbody, which is made non-kinematic here.
        pickup.GetComponent<Rigidbody>().isKinematic = false;
        Pickup[] array = new Pickup[0];
        if (player == Player.localPlayer)
        {
            array = player.m_inventory.GetAllAttatchments(slot);
        }
        for (int i = 0; i < array.Length; i++)
        {
            WeaponAttatchment weaponAttatchment = Instantiate(array[i]).GetComponent<WeaponAttatchment>();
            // Attachments become active only on an active copy of the local player's weapon.
            if (Player.localPlayer == player)
            {
                pickup.TABGWeapon.Attatch(weaponAttatchment, active);
            }
            else
            {
                pickup.TABGWeapon.Attatch(weaponAttatchment, active: false);
            }
        }
        if (player == Player.localPlayer)
        {
            if (sitting.isSeated)
            {
                pickup.gameObject.SetLayerRecursively(21);
            }
            else
            {
                // A slot outside the three weapon slots keeps the prefab's layers.
                switch (slot)
                {
                    case Pickup.EquipSlots.WeaponSlot01:
                        pickup.gameObject.SetLayerRecursively(14);
                        break;
                    case Pickup.EquipSlots.WeaponSlot02:
                        pickup.gameObject.SetLayerRecursively(15);
                        break;
                    case Pickup.EquipSlots.WeaponSlot03:
                        pickup.gameObject.SetLayerRecursively(16);
                        break;
                }
            }
        }
        
        // Active copies skip holstering because the caller equips them into the hand.
        if (!active)
        {
            switch (slot)
            {
                case Pickup.EquipSlots.WeaponSlot01:
                    pickup.TABGWeapon.Holster(player, TABGWeapon.GunHolsterPoint.Slot01);
                    break;
                case Pickup.EquipSlots.WeaponSlot02:
                    pickup.TABGWeapon.Holster(player, TABGWeapon.GunHolsterPoint.Slot02);
                    break;
                case Pickup.EquipSlots.WeaponSlot03:
                    pickup.TABGWeapon.Holster(player, TABGWeapon.GunHolsterPoint.Slot03);
                    break;
            }
        }
        return pickup;
    }

    /// <summary>
    /// Physics-step update of the throwable preview. It runs for every player, not only the local
    /// one, but only while the preview exists on the throwable slot.
    /// </summary>
    private void FixedUpdate()
    {
        if (m_throwingObjectPreview && CurrentWeapon == Pickup.EquipSlots.ThrowableSlot)
        {
            player.m_interactionHandler.OnHoldingThrowObjectFixedUpdate();
        }
    }

    /// <summary>
    /// The preview update runs for every player. The input handling below runs only for the local
    /// player who is alive, not downed and not typing in chat.
    /// </summary>
    private void Update()
    {
        if (m_throwingObjectPreview && CurrentWeapon == Pickup.EquipSlots.ThrowableSlot)
        {
            player.m_interactionHandler.OnHoldingThrowObjectUpdate();
        }
        if (Player.localPlayer == null || player != Player.localPlayer)
        {
            return;
        }
        if (death.isDown || death.dead)
        {
            return;
        }
        if (TABGChat.inChat)
        {
            return;
        }
        // At most one slot change happens per frame, in this priority order. Pressing the key for
        // the slot already held does nothing, so no rebuild is triggered.
        if (m_PlayerActions.PrimarySlot.WasPressed && currentWeapon != Pickup.EquipSlots.WeaponSlot01)
        {
            CurrentWeapon = Pickup.EquipSlots.WeaponSlot01;
        }
        else if (m_PlayerActions.SecondarySlot.WasPressed && currentWeapon != Pickup.EquipSlots.WeaponSlot02)
        {
            CurrentWeapon = Pickup.EquipSlots.WeaponSlot02;
        }
        else if (m_PlayerActions.ThirdSlot.WasPressed && currentWeapon != Pickup.EquipSlots.WeaponSlot03)
        {
            CurrentWeapon = Pickup.EquipSlots.WeaponSlot03;
        }
        else if (m_PlayerActions.GrenadeSlot.WasPressed)
        {
            // Pressing grenade while already on the throwable slot advances to the next grenade
            // slot holding something, wrapping to 0. The loop stops after one full cycle, so with
            // no grenades the selection returns to where it started. Example with three slots,
            // selection 2 and only slot 1 filled: 2→0 (empty), then 1 (filled, stop).
            if (CurrentWeapon == Pickup.EquipSlots.ThrowableSlot && Player.localPlayer == player)
            {
                for (int i = 0; i < player.m_inventory.GrenadeSlots.Length; i++)
                {
                    player.m_inventory.CurrentlySelectedGrenadeSlot++;
                    if (player.m_inventory.CurrentlySelectedGrenadeSlot >= player.m_inventory.GrenadeSlots.Length)
                    {
                        player.m_inventory.CurrentlySelectedGrenadeSlot = 0;
                    }

                    if (player.m_inventory.GetGrenadeInSelectedSlot().Pickup != null)
                    {
                        break;
                    }
                }
            }
            // This is assigned even when the throwable slot is already current, so the preview is
            // rebuilt for the newly selected grenade.
            CurrentWeapon = Pickup.EquipSlots.ThrowableSlot;
        }
        else if (m_PlayerActions.Holster.WasPressed && currentWeapon != Pickup.EquipSlots.None)
        {
            CurrentWeapon = Pickup.EquipSlots.None;
        }
        // Reload starts on the main gun. ReloadGun's return value is passed to the off-hand gun
        // only when positive, so without a main-hand gun the off-hand gun is not reloaded here.
        if (m_PlayerActions.Reload.WasPressed)
        {
            int bullets = 0;
            if (rightWeapon && rightWeapon.gun)
            {
                bullets = rightWeapon.gun.ReloadGun();
            }
            if (leftWeapon && leftWeapon.gun && bullets > 0)
            {
                leftWeapon.gun.ReloadGun(bullets);
            }
        }
        // Aim state follows the camera. Aim sound and the start/stop ADS events fire only when the
        // main gun's aim state changes. The culling mask follows only the main weapon, so with
        // just an off-hand weapon the mask is left as it was.
        if (camMove)
        {
            if (leftWeapon)
            {
                leftWeapon.isADS = camMove.ADS;
            }
            if (rightWeapon)
            {
                if (rightWeapon.gun && rightWeapon.isADS != camMove.ADS)
                {
                    rightWeapon.gun.AimSFX(!camMove.ADS);
                    (camMove.ADS ? rightWeapon.gun.startADSEvent : rightWeapon.gun.stopADSEvent).Invoke();
                }
                rightWeapon.isADS = camMove.ADS;
                
                if (rightWeapon.isADS)
                {
                    m_camera.cullingMask = m_adsMask;
                }
                else
                {
                    m_camera.cullingMask = m_fullMask;
                }
            }
        }
    }

    /// <summary>
    /// Registers an equipped weapon as main or off hand and refetches rigs each time. For the main
    /// hand it picks the aim point and both fields of view. A red dot is enabled only for the local
    /// player, and its FOV replaces both ADSFOV and SCOPEADSFOV. isDualWeilding reflects only the
    /// latest call: true after an off-hand call, false after a main-hand one.
    /// </summary>
    public void SetWeapon(Weapon g, bool mainHand)
    {
        if (mainHand)
        {
            rightWeapon = g;
            ADS componentInChildren = g.GetComponentInChildren<ADS>();
            ScopeADS componentInChildren2 = g.GetComponentInChildren<ScopeADS>();
            if (componentInChildren2)
            {
                gunADS = componentInChildren2.transform;
            }
            else if (componentInChildren)
            {
                gunADS = componentInChildren.transform;
            }
            else
            {
                gunADS = null;
            }
            ADSFOV = g.ADSFOV;
            // Only an active ScopeCam counts, because includeInactive is false.
            ScopeCam componentInChildren3 = g.GetComponentInChildren<ScopeCam>(includeInactive: false);
            RedDot componentInChildren4 = g.GetComponentInChildren<RedDot>();
            if (componentInChildren4)
            {
                if (player == Player.localPlayer)
                {
                    componentInChildren4.enabled = true;
                }
                SCOPEADSFOV = componentInChildren4.FOV;
                ADSFOV = componentInChildren4.FOV;
            }
            else if (componentInChildren3)
            {
                SCOPEADSFOV = componentInChildren3.GetComponent<Camera>().fieldOfView;
            }
            else
            {
                SCOPEADSFOV = 0f;
            }
        }
        else
        {
            leftWeapon = g;
        }
        if (!mainHand)
        {
            isDualWeilding = true;
        }
        else
        {
            isDualWeilding = false;
        }
        // Requires a RigidbodyHolder on this object.
        GetComponent<RigidbodyHolder>().FetchAllRigs();
    }

    /// <summary>
    /// Held-trigger attack with the chosen hand, ignored while swimming or while cantAttackFor is
    /// positive. The third Attack argument is true here and false in PressAttack.
    /// </summary>
    public void HoldAttack(bool shootWithRightGun, bool ADS)
    {
        if(swimming.isSwimming)
        {
            return;
        }
        if (player.cantAttackFor > 0f)
        {
            return;
        }
        if (shootWithRightGun)
        {
            if (rightWeapon)
            {
                rightWeapon.Attack(base.transform.root, ADS, true, null, SetNetworkShoot);
            }
        }
        else if (leftWeapon)
        {
            leftWeapon.Attack(base.transform.root, ADS, true, null, SetNetworkShoot);
        }
    }

    /// <summary>
    /// Trigger press, with the same swimming and cooldown gates as HoldAttack. If neither hand
    /// holds a weapon and the throwable slot is not selected, it punches instead; a non-null
    /// RemoteStopShooting marks the punch as remote. It then tells any progress bar to stop all
    /// progress.
    /// </summary>
    public void PressAttack(bool shootWithRightGun, bool ADS, Action RemoteStopShooting = null, Landfall.Network.ShootDirectionWrapper directionWrapper = null)
    {
        if(swimming.isSwimming)
        {
            return;
        }

        if(player.cantAttackFor > 0)
        {
            return;
        }

        if (shootWithRightGun)
        {
            if (rightWeapon)
            {
                rightWeapon.Attack(base.transform.root, ADS, false, RemoteStopShooting, SetNetworkShoot, directionWrapper, true);
            }
        }
        else if (leftWeapon)
        {
            leftWeapon.Attack(base.transform.root, ADS, false, RemoteStopShooting, SetNetworkShoot, directionWrapper, true);
        }
        if (!rightWeapon && !leftWeapon && currentWeapon != Pickup.EquipSlots.ThrowableSlot)
        {
            Punch(RemoteStopShooting != null);
        }
        if (progress)
        {
            progress.StopAllProgress();
        }
    }

    /// <summary>
    /// Advances each held gun's fire mode and writes the returned mode into the inventory for the
    /// current slot, separately for main and off hand. This lets a respawned copy read the mode
    /// back in OnWeaponChanged.
    /// </summary>
    public void SwitchFireMode()
    {
        if (rightWeapon && rightWeapon.gun)
        {
            player.m_inventory.SetWeaponFireMode(currentWeapon, rightWeapon.gun.ChangeFireMode(), isMainWeapon: true);
        }
        if (leftWeapon && leftWeapon.gun)
        {
            player.m_inventory.SetWeaponFireMode(currentWeapon, leftWeapon.gun.ChangeFireMode(), isMainWeapon: false);
        }
        InventoryUI.Redraw();
    }

    /// <summary>
    /// Swings the fist chosen by punchRight, passing SetNetworkShoot as the callback, then flips
    /// the choice.
    /// </summary>
    private void Punch(bool remote)
    {
        if (punchRight)
        {
            rightPunch.Attack(SetNetworkShoot, remote);
        }
        else
        {
            leftPunch.Attack(SetNetworkShoot, remote);
        }
        punchRight = !punchRight;
    }

    /// <summary>
    /// Last shoot record received through the SetNetworkShoot callback; a newer record overwrites
    /// one not yet read.
    /// </summary>
    private Landfall.Network.ShootWrapper m_NetworkShootWrapper;
    private void SetNetworkShoot(Landfall.Network.ShootWrapper wrap)
    {
        m_NetworkShootWrapper = wrap;
    }

    /// <summary>
    /// Returns the pending record and clears it, so a second call before the next record returns
    /// null.
    /// </summary>
    public Landfall.Network.ShootWrapper DidShoot()
    {
        var wrap = m_NetworkShootWrapper;
        m_NetworkShootWrapper = null;
        return wrap;
    }

    /// <summary>
    /// Rebuilds a player's weapons from networked item ids, where ids below zero mean empty. All
    /// spawned copies are destroyed, and unselected slots are spawned on the back from their ids.
    /// The selected slot's weapon, or the throwable preview, goes into the hand. attachments holds
    /// three entries per weapon slot; the first two of each are passed to the spawn helpers.
    /// </summary>
    public void NetworkChangeWeapons(int weapon1A, int weapon1B, int weapon2A, int weapon2B, int weapon3A, int throwable, byte slot, short[] attachments)
    {
        rightWeapon = null;
        leftWeapon = null;
        KillAllWeapons();
        Pickup.EquipSlots equipSlots = (Pickup.EquipSlots)slot;
        
        // A missing or short array is padded to nine entries of -1, keeping what was sent. For
        // example, a four-entry array keeps entries 0–3 and leaves 4–8 at -1.
        if (attachments == null || attachments.Length < 9)
        {
            short[] padded = new short[]{-1, -1, -1, -1, -1, -1, -1, -1, -1};
            if (attachments != null)
            {
                Array.Copy(attachments, padded, attachments.Length);
            }
            attachments = padded;
        }
        short attachA = attachments[0];
        short attachB = attachments[1];
        
        // optic and suppressor collect the selected slot's pair instead of spawning it on the
        // back; they stay -1 for throwable or None.
        short optic = -1;
        short suppressor = -1;
        if (equipSlots != Pickup.EquipSlots.WeaponSlot01)
        {
            SpawnWeaponOnBackNetworkRemote(Pickup.EquipSlots.WeaponSlot01, weapon1A, attachA, (int)attachB);
        }
        else
        {
            optic = attachA;
            suppressor = attachB;
        }
        
        attachA = attachments[3];
        attachB = attachments[4];

        if (equipSlots != Pickup.EquipSlots.WeaponSlot02)
        {
            SpawnWeaponOnBackNetworkRemote(Pickup.EquipSlots.WeaponSlot02, weapon2A, attachA, (int)attachB);
        }
        else
        {
            optic = attachA;
            suppressor = attachB;
        }

        attachA = attachments[6];
        attachB = attachments[7];
            
        if (equipSlots != Pickup.EquipSlots.WeaponSlot03)
        {
            SpawnWeaponOnBackNetworkRemote(Pickup.EquipSlots.WeaponSlot03, weapon3A, attachA, attachB);
        }
        else
        {
            optic = attachA;
            suppressor = attachB;
        }
        // Only the selected slot's ids are used. Slot03 and the throwable leave itemId2 at -1, so
        // neither can be dual wielded.
        int itemId = -1;
        int itemId2 = -1;
        if (equipSlots == Pickup.EquipSlots.WeaponSlot01)
        {
            itemId = weapon1A;
            itemId2 = weapon1B;
        }
        if (equipSlots == Pickup.EquipSlots.WeaponSlot02)
        {
            itemId = weapon2A;
            itemId2 = weapon2B;
        }
        if (equipSlots == Pickup.EquipSlots.WeaponSlot03)
        {
            itemId = weapon3A;
            itemId2 = -1;
        }
        if (equipSlots == Pickup.EquipSlots.ThrowableSlot)
        {
            itemId = throwable;
        }

        // Dual wield needs both ids. For None, itemId stays -1 and the method returns here without
        // any Equip call.
        bool dualWeild = itemId != -1 && itemId2 != -1;
        if (itemId < 0)
        {
            return;
        }

        Pickup p = null;
        // An id missing from the loot database leaves p null, and the hand is emptied in the final
        // else branch.
        if (LootDatabase.Instance.HasDataEntry(itemId))
        {
            p = LootDatabase.Instance.GetDataEntry(itemId).pickup;
        }

        if (p)
        {
            // Builds the same hand preview as the CurrentWeapon setter, but without the layer
            // change or the SetActive call.
            if (equipSlots == Pickup.EquipSlots.ThrowableSlot)
            {
                if (p)
                {
                    Pickup pickup2 = Instantiate(p.gameObject).GetComponent<Pickup>();
                    pickup2.transform.parent = player.m_rightHand.transform;
                    pickup2.transform.rotation = Quaternion.LookRotation(player.m_rightHand.transform.right);
                    pickup2.transform.position = player.m_rightHand.transform.GetChild(0).position;
                    interactionHandler.RecenterObject(pickup2.gameObject);
                    Rigidbody component = pickup2.GetComponent<Rigidbody>();
                    if (component)
                    {
                        Destroy(component);
                    }
                    m_throwingObjectPreview = pickup2.transform;
                    Destroy(pickup2);
                }
            }
            else
            {
                Inventory.WeaponSlot weaponSlot = player.m_inventory.GetWeaponSlot(equipSlots);
                // The slot is overwritten with the received pickup so the inventory records what
                // is shown.
                weaponSlot.Slot01.WeaponInSlot = p;
                p = SpawnWeaponNetworkRemote(p, equipSlots, optic, suppressor, true);
                p.TABGWeapon.Setup(equipSlots, dualWeild, player);

                weaponSlot.Slot01.SpawnedWeapon = p.gameObject;
                player.m_interactionHandler.Equip(p, hasOffhand: false);
                if (dualWeild)
                {
                    // The off-hand copy uses WeaponSlot03 as its slot rather than the selected
                    // one; being active it is not holstered, and that slot is passed to Setup.
                    Pickup.EquipSlots equipSlots2 = Pickup.EquipSlots.WeaponSlot03;
                    p = LootDatabase.Instance.HasDataEntry(itemId2) ? LootDatabase.Instance.GetDataEntry(itemId2).pickup : null;
                    weaponSlot.Slot02.WeaponInSlot = p;
                    if (p)
                    {
                        p = SpawnWeaponNetworkRemote(p, equipSlots2, optic, suppressor, true);
                        InvertThis componentInChildren = p.GetComponentInChildren<InvertThis>();
                        if (componentInChildren)
                        {
                            componentInChildren.transform.localScale = new Vector3(-1f, 1f, 1f);
                        }

                        p.TABGWeapon.Setup(equipSlots2, isDualWield: true, player, false);
                        weaponSlot.Slot02.SpawnedWeapon = p.gameObject;
                        player.m_interactionHandler.Equip2(p);
                    }
                }
                else
                {
                    // Without dual wield the off-hand entry is cleared, so nothing remains from an
                    // earlier message.
                    weaponSlot.Slot02.WeaponInSlot = null;
                }
            }
        }
        else
        {
            player.m_interactionHandler.Equip(null, hasOffhand: false);
        }
    }
    
    /// <summary>
    /// Returns exactly two ids, barrel first and the other slot second, with -1 for an empty
    /// position. With one attachment its slot decides the position; with two, slots[0] decides
    /// whether to swap. For example, attach {7, 3} with slots[0] not Barrel gives {3, 7}. slots
    /// must be at least as long as attach.
    /// </summary>
    List<int> GetAttachmentsForNetworkSend(int[] attach, Pickup.AttatchSlot[] slots)
    {
        List<int> indexes = new List<int>(2);
        if (attach.Length == 0)
        {
            indexes.Add(-1);
            indexes.Add(-1);
        }
        else
        {
            if (attach.Length == 1)
            {
                if (slots[0] == Pickup.AttatchSlot.Barrel)
                {
                    indexes.Add(attach[0]);
                    indexes.Add(-1);
                }
                else
                {
                    indexes.Add(-1);
                    indexes.Add(attach[0]);
                }
            }
            else if (slots[0] == Pickup.AttatchSlot.Barrel)
            {
                indexes.Add(attach[0]);
                indexes.Add(attach[1]);
            }
            else
            {
                indexes.Add(attach[1]);
                indexes.Add(attach[0]);
            }
        }

        return indexes;
    }

    public void AddOnChangedWeaponAction(Action<Pickup.EquipSlots> a)
    {
        // Delegate.Combine appends the listener, so adding the same one twice makes it run twice.
        m_OnChangedWeaponAction = (Action<Pickup.EquipSlots>)Delegate.Combine(m_OnChangedWeaponAction, a);
    }

    /// <summary>
    /// Network-driven counterpart of SpawnWeaponOnBack, using an item id and two attachment ids; a
    /// negative or unknown item id spawns nothing.
    /// </summary>
    public void SpawnWeaponOnBackNetworkRemote(Pickup.EquipSlots slot, int id, int attach1, int attach2)
    {
        if (id < 0 || !LootDatabase.Instance.HasDataEntry(id))
        {
            return;
        }
        Pickup pickup = LootDatabase.Instance.GetDataEntry(id).pickup;
        if (pickup)
        {
            Pickup pickup2 = SpawnWeaponNetworkRemote(pickup, slot, attach1, attach2);
            player.m_inventory.GetWeaponSlot(slot).Slot01.SpawnedWeapon = pickup2.gameObject;
            pickup2.Strip(player);
            pickup2.gameObject.AddComponent<HolsterWobble>();
        }
    }

    /// <summary>
    /// Like SpawnWeapon, but attachments come from ids in the loot database and are always attached
    /// inactive. Negative or unknown attachment ids are skipped. The layer is set for every player,
    /// by seated state and the prefab's bulletProofOnBack flag rather than by slot.
    /// </summary>
    private Pickup SpawnWeaponNetworkRemote(Pickup p, Pickup.EquipSlots slot, int attach1, int attach2, bool active = false)
    {
        if (!p)
        {
            return null;
        }
        Pickup pickup = Instantiate(p.gameObject, Vector3.zero, Quaternion.identity).GetComponent<Pickup>();
        pickup.shouldNotBeCulled = true;
        if (sitting.isSeated)
        {
            pickup.gameObject.SetLayerRecursively(31);
        }
        else if (!pickup.bulletProofOnBack)
        {
            pickup.gameObject.SetLayerRecursively(27);
        }
        else
        {
            pickup.gameObject.SetLayerRecursively(0);
        }
        pickup.GetComponent<Rigidbody>().isKinematic = false;
        if (attach1 >= 0 && LootDatabase.Instance.HasDataEntry(attach1))
        {
            WeaponAttatchment weaponAttatchment = Instantiate(LootDatabase.Instance.GetDataEntry(attach1).prefab).GetComponent<WeaponAttatchment>();
            pickup.TABGWeapon.Attatch(weaponAttatchment, active: false);
        }
        if (attach2 >= 0 && LootDatabase.Instance.HasDataEntry(attach2))
        {
            WeaponAttatchment weaponAttatchment = Instantiate(LootDatabase.Instance.GetDataEntry(attach2).prefab).GetComponent<WeaponAttatchment>();
            pickup.TABGWeapon.Attatch(weaponAttatchment, active: false);
        }
        if (!active)
        {
            switch (slot)
            {
                case Pickup.EquipSlots.WeaponSlot01:
                    pickup.TABGWeapon.Holster(player, TABGWeapon.GunHolsterPoint.Slot01);
                    break;
                case Pickup.EquipSlots.WeaponSlot02:
                    pickup.TABGWeapon.Holster(player, TABGWeapon.GunHolsterPoint.Slot02);
                    break;
                case Pickup.EquipSlots.WeaponSlot03:
                    pickup.TABGWeapon.Holster(player, TABGWeapon.GunHolsterPoint.Slot03);
                    break;
            }
        }
        return pickup;
    }

    /// <summary>
    /// Destroys the held copies along with the handler. Holstered copies are tracked in the
    /// inventory slots and are not destroyed here.
    /// </summary>
    private void OnDestroy()
    {
        if (leftWeapon != null)
        {
            Destroy(leftWeapon.gameObject);
        }
        if (rightWeapon != null)
        {
            Destroy(rightWeapon.gameObject);
        }
    }

    /// <summary>
    /// Advances each held gun's fire mode once. Unlike SwitchFireMode, it writes nothing to the
    /// inventory and does not redraw the UI.
    /// </summary>
    internal void SetWeaponFireModes()
    {
        if (rightWeapon && rightWeapon.gun)
        {
            rightWeapon.gun.ChangeFireMode();
        }
        if (leftWeapon && leftWeapon.gun)
        {
            leftWeapon.gun.ChangeFireMode();
        }
    }
}
