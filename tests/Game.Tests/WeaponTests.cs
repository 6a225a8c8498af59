using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using FMODUnity;
using Landfall.Network;
using Landfall.TABG.UI;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class WeaponTests : EngineTest, IDisposable
{
    private readonly StringWriter m_log = new StringWriter();
    private readonly TextWriter m_out = Console.Out;
    private readonly GameObject m_prefabs;
    private readonly Dictionary<int, PickupDataEntry> m_loot = new Dictionary<int, PickupDataEntry>();

    public WeaponTests()
    {
        Console.SetOut(m_log);
        TABGInput.PlayerActions.Instance = new TABGInput.PlayerActions();
        RuntimeManager.PlayedOneShots.Clear();
        OfflineMatchRoots();
        Resources.Register("EquipableDatabase", ScriptableObject.CreateInstance<EquipableDatabase>());
        LootDatabase loot = ScriptableObject.CreateInstance<LootDatabase>();
        SetField(loot, "m_items", m_loot);
        Resources.Register("LootDatabase", loot);
        m_prefabs = new GameObject("Prefabs");
        m_prefabs.SetActive(false);
    }

    public new void Dispose()
    {
        Console.SetOut(m_out);
        base.Dispose();
    }

    /// <summary>What the game logged so far; a job that runs clean logs no exception.</summary>
    private string Log()
    {
        return m_log.ToString();
    }

    /// <summary>An object kept under an inactive parent, as a prefab asset is: not woken, only copied.</summary>
    private GameObject Prefab(string name, params Type[] components)
    {
        return Child(name, m_prefabs.transform, Vector3.zero, components);
    }

    /// <summary>Registers a prefab in the loot database under an item index.</summary>
    private Pickup Item(int index, GameObject prefab)
    {
        m_loot[index] = new PickupDataEntry { prefab = prefab };
        LootDatabase.Instance.Init();
        return prefab.GetComponent<Pickup>();
    }

    private static GameObject Wall(Vector3 position)
    {
        BoxCollider wall = new GameObject("Wall").AddComponent<BoxCollider>();
        wall.transform.position = position;
        wall.size = new Vector3(4f, 4f, 0.2f);
        return wall.gameObject;
    }

    /// <summary>The inventory screen that a local player brings into a match, its references filled as the start fills a scene's.</summary>
    private GameObject InventoryUIPrefab()
    {
        GameObject ui = Prefab("Inventory UI", typeof(InventoryUI), typeof(GameUIHandler));
        InventoryUIManager manager = Child("Manager", ui.transform, Vector3.zero, typeof(InventoryUIManager)).GetComponent<InventoryUIManager>();
        SetField(ui.GetComponent<InventoryUI>(), "inventoryUIManager", manager);
        SetField(ui.GetComponent<InventoryUI>(), "characterRT", Child("RT", ui.transform, Vector3.zero, typeof(RectTransform), typeof(UnityEngine.UI.RawImage), typeof(InvetoryCharacterRT)).GetComponent<InvetoryCharacterRT>());
        WeaponHUD hud = Child("HUD", ui.transform, Vector3.zero, typeof(WeaponHUD)).GetComponent<WeaponHUD>();
        SetField(ui.GetComponent<GameUIHandler>(), "weaponHUD", hud);
        hud.weaponObjectPrefab = Prefab("HUD Weapon", typeof(WeaponHUDObject));
        manager.BlessingsSlots = Enumerable.Range(0, 3).Select(i => Child("Blessing", manager.transform, Vector3.zero, typeof(BlessingSlot)).GetComponent<BlessingSlot>()).ToArray();
        manager.DropSlot = Child("Drop", manager.transform, Vector3.zero, typeof(CanvasGroup), typeof(DropSlot)).GetComponent<DropSlot>();
        manager.ItemSlots = Child("Items", manager.transform, Vector3.zero, typeof(ItemSlots)).GetComponent<ItemSlots>();
        manager.ItemSlots.itemSlotPrefab = Prefab("Item", typeof(Landfall.TABG.UI.ItemSlot));
        Filled(ui.transform);
        Filled(manager.ItemSlots.itemSlotPrefab.transform);
        Filled(hud.weaponObjectPrefab.transform);
        return ui;
    }

    /// <summary>A player as its prefab carries it: body parts that take damage, hands that punch, the camera rig and the handlers.</summary>
    private Player BuildPlayer(string name, bool local, Vector3 position)
    {
        Engine.BeginBuild();
        GameObject root = new GameObject(name);
        root.transform.position = position;
        root.AddComponent<HasControl>().hasControl = local;
        Transform r = root.transform;
        Child("Hip", r, new Vector3(0f, 1f, 0f), typeof(Hip), typeof(Rigidbody), typeof(BoxCollider), typeof(Damagable));
        Child("Torso", r, new Vector3(0f, 1.5f, 0f), typeof(Torso), typeof(Rigidbody), typeof(BoxCollider), typeof(Damagable)).GetComponent<Damagable>().isMainDamagableOnBody = true;
        GameObject head = Child("Head", r, new Vector3(0f, 2f, 0f), typeof(Head), typeof(Rigidbody), typeof(SphereCollider), typeof(Damagable));
        Child("Eyes", head.transform, Vector3.zero, typeof(Eyes));
        foreach (Type hand in new[] { typeof(HandRight), typeof(HandLeft) })
        {
            GameObject h = Child(hand.Name, r, new Vector3(hand == typeof(HandRight) ? 0.3f : -0.3f, 1.5f, 0.3f), hand, typeof(Rigidbody), typeof(PID), typeof(MeleeWeapon));
            Child("Palm", h.transform, Vector3.zero, typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 0.1f);
        }
        Child("TabsUnit", r, Vector3.zero);
        GameObject yaw = Child("Yaw", r, new Vector3(0f, 2f, 0f), typeof(TABG.RotateByMouseInput), typeof(HoldingBaseTransform), typeof(GrabbingBaseTransform), typeof(RotationTarget));
        GameObject pitch = Child("Pitch", yaw.transform, Vector3.zero, typeof(TABG.MouseYLook), typeof(CameraMovement));
        Child("Camera", pitch.transform, Vector3.zero, typeof(Camera), typeof(PlayerCamera), typeof(StudioListener), typeof(WobbleShake));
        Child("UICamera", r, new Vector3(0f, 2f, -3f), typeof(Camera), typeof(UICharacterCamera));
        Child("SFX", r, Vector3.zero, typeof(Player2dSFX), typeof(PlayerAltFireHandler));
        SetField(root.AddComponent<Player>(), "m_inventoryPrefab", local ? InventoryUIPrefab() : null);
        foreach (Type t in new[] { typeof(CurseHandler), typeof(Sitting), typeof(Swimming), typeof(PlayerDeath), typeof(RagdollHandler), typeof(Strength), typeof(StandingDataHandler), typeof(AnimationHandler), typeof(MovementDataHandler), typeof(RigidbodyHolder), typeof(Holding), typeof(WeaponHandler), typeof(InteractionHandler), typeof(InputHandler) })
        {
            root.AddComponent(t);
        }
        root.AddComponent<Skydiving>().enabled = false;
        // No ground or water here, and the stand-in solves no joints: the parts keep their pose.
        root.GetComponent<Swimming>().neverSwim = true;
        foreach (Rigidbody rig in root.GetComponentsInChildren<Rigidbody>())
        {
            rig.useGravity = false;
        }
        Engine.EndBuild();
        return root.GetComponent<Player>();
    }

    private GameObject Bullet(string name = "Bullet")
    {
        GameObject bullet = Prefab(name, typeof(MoveTransform), typeof(RaycastTrail), typeof(ProjectileHit), typeof(SpawnerHolder));
        bullet.GetComponent<MoveTransform>().gravity = 0f;
        return bullet;
    }

    /// <summary>A gun prefab with its ammo, both in the loot database.</summary>
    private Gun GunPrefab(int index, GameObject bullet, string name = "Rifle")
    {
        GameObject gun = Prefab(name, typeof(Pickup), typeof(Rigidbody), typeof(BoxCollider), typeof(DragHandler), typeof(HoldableObject), typeof(PID), typeof(Recoil), typeof(Gun), typeof(Weapon));
        gun.GetComponent<BoxCollider>().size = new Vector3(0.1f, 0.2f, 0.6f);
        Child("Muzzle", gun.transform, new Vector3(0f, 0f, 0.4f), typeof(ShootPosition));
        Child("Grip", gun.transform, new Vector3(0f, -0.1f, 0f), typeof(RightHandPos));
        Gun g = gun.GetComponent<Gun>();
        g.projectile = bullet;
        g.m_ammoType = Prefab("Ammo", typeof(Pickup));
        g.m_ammoType.GetComponent<Pickup>().weaponType = Pickup.WeaponType.Ammo;
        Item(index + 100, g.m_ammoType);
        Item(index, gun);
        return g;
    }

    /// <summary>The local player holding a gun taken from its first weapon slot, as a pickup equips it, with a target player ahead.</summary>
    private Player Armed(Gun prefab, int rounds, out Player target)
    {
        Player me = BuildPlayer("Me", true, Vector3.zero);
        target = BuildPlayer("Them", false, new Vector3(0f, 0f, 10f));
        Frames(2);
        me.m_inventory.PickupItem(prefab.GetComponent<Pickup>());
        me.m_inventory.SetWeaponAmmo(Pickup.EquipSlots.WeaponSlot01, true, rounds);
        me.m_weaponHandler.CurrentWeapon = Pickup.EquipSlots.WeaponSlot01;
        Frames(20);
        return me;
    }

    [Fact]
    public void AGunShotFliesToABodyPartAndHurtsItsPlayerAndAWallStopsTheNext()
    {
        GameObject bullet = Bullet();
        ProjectileHit hit = bullet.GetComponent<ProjectileHit>();
        hit.objectsToSpawn = new[]
        {
            new ProjectileHitSpawn { effectObject = new GameObject("Blood"), onPlayerHit = true },
            new ProjectileHitSpawn { effectObject = new GameObject("Hole") }
        };
        Player me = Armed(GunPrefab(1, bullet), 30, out Player them);
        Gun gun = me.m_weaponHandler.rightWeapon.gun;
        List<float> dealt = new List<float>();
        me.m_playerDeath.dealDamageAction += (point, damage, multiplier) => dealt.Add(damage);

        Press(KeyCode.Mouse0);
        Frames(3);

        Assert.Equal(100f - 25f * 0.65f, them.m_playerDeath.health, 3);
        Assert.Equal(new[] { 25f }, dealt);
        Assert.Equal(29, me.m_inventory.GetWeaponAmmo(Pickup.EquipSlots.WeaponSlot01));
        ShootWrapper shot = me.m_weaponHandler.DidShoot();
        Assert.Equal(WeaponType.Gun, shot.WeaponType);
        Assert.Null(me.m_weaponHandler.DidShoot());
        Assert.NotNull(GameObject.Find("Blood(Clone)"));
        Assert.Null(GameObject.Find("Bullet(Clone)"));

        Wall(new Vector3(0f, 1.5f, 5f));
        Frames(10);
        Press(KeyCode.Mouse0);
        Frames(3);

        Assert.Equal(100f - 25f * 0.65f, them.m_playerDeath.health, 3);
        Assert.Equal(5f - 0.1f, GameObject.Find("Hole(Clone)").transform.position.z, 3);
        Assert.Equal(28, gun.bullets);
        Assert.DoesNotContain("[Exception]", Log());
    }

    [Fact]
    public void SlotKeysSwitchTheWeaponInHandAndTheOthersHangHolsteredOnTheBody()
    {
        Gun rifle = GunPrefab(1, Bullet());
        rifle.holsterLocalPos[0] = new Vector3(0.2f, 0f, -0.2f);
        Gun shotgun = GunPrefab(2, Bullet(), "Shotgun");
        Player me = Armed(rifle, 30, out Player them);
        me.m_inventory.PickupItem(shotgun.GetComponent<Pickup>());
        List<Pickup.EquipSlots> changes = new List<Pickup.EquipSlots>();
        me.m_weaponHandler.AddOnChangedWeaponAction(changes.Add);

        Press(KeyCode.Alpha2);

        Assert.Equal(Pickup.EquipSlots.WeaponSlot02, me.m_weaponHandler.CurrentWeapon);
        Assert.Equal("Shotgun(Clone)", me.m_weaponHandler.rightWeapon.name);
        Assert.Equal(15, me.m_weaponHandler.rightWeapon.gameObject.layer);
        Assert.True(me.m_holding.heldObject.isHeld);
        GameObject holstered = me.m_inventory.WeaponSlot01.Slot01.SpawnedWeapon;
        Assert.Null(holstered.transform.parent);
        Assert.Null(holstered.GetComponent<Rigidbody>());
        Assert.Equal(28, holstered.layer);
        me.m_torso.transform.position += new Vector3(1f, 0f, 0f);
        Frames(1);
        Assert.Equal(me.m_torso.transform.TransformPoint(0.2f, 0f, -0.2f), holstered.transform.position);

        Press(KeyCode.X);

        Assert.Null(me.m_weaponHandler.rightWeapon);
        Assert.Null(me.m_holding.heldObject);
        Assert.Equal(new[] { Pickup.EquipSlots.WeaponSlot02, Pickup.EquipSlots.None }, changes);
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<HolsterWobble>().Length);
        Assert.DoesNotContain("[Exception]", Log());
    }

    [Fact]
    public void FireModesDecideTheShotsOfAPressOrAHoldAndEachBarrelFires()
    {
        Gun prefab = GunPrefab(1, Bullet());
        prefab.burst = 3;
        prefab.rateOfBurst = 0.05f;
        Gun twin = GunPrefab(2, Bullet("Twin Bullet"), "Twin");
        twin.lookForMultipleBaseBarrels = true;
        Child("Muzzle 2", twin.transform, new Vector3(0.1f, 0f, 0.4f), typeof(ShootPosition));
        Player me = Armed(prefab, 30, out Player them);
        them.transform.position += new Vector3(100f, 0f, 0f);
        Gun gun = me.m_weaponHandler.rightWeapon.gun;

        Press(KeyCode.Mouse0, 25);
        int auto = 30 - gun.bullets;
        Press(KeyCode.V);
        Frames(10);
        Press(KeyCode.Mouse0);
        Frames(10);
        int burst = 30 - auto - gun.bullets;
        Press(KeyCode.V);
        Press(KeyCode.Mouse0, 25);
        int single = 30 - auto - burst - gun.bullets;

        Assert.Equal(0, me.m_inventory.GetWeaponFireMode(Pickup.EquipSlots.WeaponSlot01));
        Assert.Equal("SINGLE", GetField<TMPro.TextMeshProUGUI>(InventoryUI.instance.GetComponent<GameUIHandler>(), "m_FireModeText").text);
        me.m_inventory.PickupItem(twin.GetComponent<Pickup>());
        me.m_inventory.SetWeaponAmmo(Pickup.EquipSlots.WeaponSlot02, true, 10);
        Press(KeyCode.Alpha2);
        Frames(10);
        Press(KeyCode.Mouse0);

        Assert.Equal(new[] { 5, 3, 1 }, new[] { auto, burst, single });
        Assert.Equal(8, me.m_inventory.GetWeaponAmmo(Pickup.EquipSlots.WeaponSlot02));
        Assert.Equal(new[] { 2, 2 }, UnityEngine.Object.FindObjectsOfType<ProjectileHit>().Where(p => p.name == "Twin Bullet(Clone)").Select(p => p.bulletBatchSize));
        Assert.DoesNotContain("[Exception]", Log());
    }

    [Fact]
    public void EmptyHandsPunchInTurnAndAMeleeWeaponSwingsIntoTheBodyAhead()
    {
        GameObject katana = Prefab("Katana", typeof(Pickup), typeof(Rigidbody), typeof(BoxCollider), typeof(DragHandler), typeof(HoldableObject), typeof(PID), typeof(TABGWeapon), typeof(MeleeWeapon), typeof(Weapon));
        katana.GetComponent<BoxCollider>().size = new Vector3(0.05f, 0.05f, 1f);
        Child("Grip", katana.transform, new Vector3(0f, 0f, -0.4f), typeof(RightHandPos));
        katana.GetComponent<MeleeWeapon>().damageOnHit = 60f;
        Item(3, katana);
        Player me = BuildPlayer("Me", true, Vector3.zero);
        Player them = BuildPlayer("Them", false, new Vector3(0f, 0f, 2f));
        Frames(2);
        me.m_inventory.PickupItem(katana.GetComponent<Pickup>());
        me.m_weaponHandler.CurrentWeapon = Pickup.EquipSlots.WeaponSlot01;
        Frames(10);

        Press(KeyCode.Mouse0);
        Frames(5);
        float afterSwing = them.m_playerDeath.health;
        Assert.Equal(WeaponType.Melee, me.m_weaponHandler.DidShoot().WeaponType);
        Press(KeyCode.X);
        Transform right = me.m_rightHand.transform;
        Transform left = me.GetComponentInChildren<HandLeft>().transform;
        Press(KeyCode.Mouse0);
        Frames(5);
        float afterPunch = them.m_playerDeath.health;
        Vector3 leftBefore = left.position;
        Press(KeyCode.Mouse0);
        Frames(5);

        Assert.Equal(100f - 60f * 0.65f, afterSwing, 3);
        Assert.Equal(afterSwing - 40f * 0.65f, afterPunch, 3);
        Assert.True(right.position.z > 2f && left.position.z > leftBefore.z + 1f);
        Assert.DoesNotContain("[Exception]", Log());
    }

    [Fact]
    public void ReloadFillsTheMagazineFromTheBackpackAfterHalfTheReloadTimeAndShotsWaitForIt()
    {
        Gun prefab = GunPrefab(1, Bullet());
        prefab.reloadTime = 1f;
        Player me = Armed(prefab, 5, out Player them);
        them.transform.position += new Vector3(100f, 0f, 0f);
        me.m_inventory.PlaceItemIntoSlot(0, new Inventory.Stack(prefab.m_ammoType.GetComponent<Pickup>(), 40));
        Gun gun = me.m_weaponHandler.rightWeapon.gun;
        List<int[]> reloads = new List<int[]>();
        me.m_weaponHandler.ReloadAction += (before, size, dual) => reloads.Add(new[] { before, size });

        Press(KeyCode.R);
        Press(KeyCode.Mouse0);
        Frames(20);
        int during = gun.bullets;
        Frames(10);

        Assert.Equal(5, during);
        Assert.Equal(30, gun.bullets);
        Assert.Equal(30, me.m_inventory.GetWeaponAmmo(Pickup.EquipSlots.WeaponSlot01));
        Assert.Equal(15, me.m_inventory.HowManyExistsInInventoryOfType(101));
        Assert.Equal(new[] { 5, 30 }, reloads.Single());
        Assert.DoesNotContain("[Exception]", Log());
    }

    [Fact]
    public void AimingDownSightsMovesTheCameraToTheSightWithTheWeaponsViewAndScopeModel()
    {
        Gun prefab = GunPrefab(1, Bullet());
        prefab.GetComponent<Weapon>().ADSFOV = 40f;
        Child("ADS", prefab.transform, new Vector3(0f, 0.1f, 0f), typeof(ADS));
        ScopeModelSwitcher scope = Child("Scope", prefab.transform, Vector3.zero, typeof(ScopeModelSwitcher)).GetComponent<ScopeModelSwitcher>();
        scope.onModel = Child("Lens", scope.transform, Vector3.zero);
        scope.offModel = Child("Cap", scope.transform, Vector3.zero);
        Player me = Armed(prefab, 30, out Player them);
        me.m_weaponHandler.m_adsMask = 1 << 8;
        me.m_weaponHandler.m_fullMask = -1;
        Gun gun = me.m_weaponHandler.rightWeapon.gun;
        List<bool> events = new List<bool>();
        gun.startADSEvent.AddListener(() => events.Add(true));
        gun.stopADSEvent.AddListener(() => events.Add(false));
        Camera camera = me.m_playerCamera.GetComponent<Camera>();

        Input.SetKey(KeyCode.Mouse1, true);
        Frames(40);

        Assert.Equal(40f, camera.fieldOfView, 1);
        Assert.True(camera.transform.localPosition.z > 0.1f);
        Assert.Equal(1 << 8, camera.cullingMask);
        Assert.True(gun.transform.Find("Scope/Lens").gameObject.activeSelf);
        Assert.False(gun.transform.Find("Scope/Cap").gameObject.activeSelf);

        Input.SetKey(KeyCode.Mouse1, false);
        Frames(40);

        Assert.Equal(60f, camera.fieldOfView, 1);
        Assert.True(camera.transform.localPosition.magnitude < 0.01f);
        Assert.Equal(-1, camera.cullingMask);
        Assert.False(gun.transform.Find("Scope/Lens").gameObject.activeSelf);
        Assert.Equal(new[] { true, false }, events);
        Assert.Equal(2, RuntimeManager.PlayedOneShots.Count(o => o.Path == "{6c05016f-40ad-4438-b350-3f8232d61858}" || o.Path == "{9372c24b-05a0-4f45-9fcc-c3e2f158bb83}"));
        Assert.DoesNotContain("[Exception]", Log());
    }

    private Pickup Attachment(int index, string name, TABGWeapon.AttatchSlot slot, params Type[] components)
    {
        GameObject attachment = Prefab(name, new[] { typeof(Pickup), typeof(Rigidbody), typeof(WeaponAttatchment) }.Concat(components).ToArray());
        attachment.GetComponent<Pickup>().weaponType = Pickup.WeaponType.WeaponAttatchment;
        attachment.GetComponent<WeaponAttatchment>().m_attatchSlot = slot;
        return Item(index, attachment);
    }

    [Fact]
    public void AttachmentsMountOnTheirSlotsAndChangeTheSightAndTheShot()
    {
        Gun prefab = GunPrefab(1, Bullet());
        Transform scopeMount = Child("Scope Mount", prefab.transform, new Vector3(0f, 0.1f, 0f)).transform;
        Transform barrelMount = Child("Barrel Mount", prefab.transform, new Vector3(0f, 0f, 0.4f)).transform;
        prefab.attatchments = new[] { new WeaponAttatchmentData(TABGWeapon.AttatchSlot.RedDotScope, new[] { scopeMount }), new WeaponAttatchmentData(TABGWeapon.AttatchSlot.BarrelAttatchment, new[] { barrelMount }) };
        prefab.m_removeIfHasScope = new[] { Child("Iron Sight", prefab.transform, Vector3.zero) };
        Child("Railing", prefab.transform, Vector3.zero, typeof(Railing));
        Pickup redDot = Attachment(201, "Red Dot", TABGWeapon.AttatchSlot.RedDotScope);
        RedDot sight = Child("Sight", redDot.transform, Vector3.zero, typeof(ScopeADS), typeof(RedDot)).GetComponent<RedDot>();
        sight.FOV = 30f;
        sight.enabled = false;
        sight.dot = Child("Dot", sight.transform, Vector3.zero);
        Pickup suppressor = Attachment(202, "Suppressor", TABGWeapon.AttatchSlot.BarrelAttatchment, typeof(AttachmentStats));
        suppressor.GetComponent<AttachmentStats>().damageMultiplier = 2f;
        Child("Barrel End", suppressor.transform, new Vector3(0f, 0f, 0.2f), typeof(AttachmentShootPosition));
        Player me = Armed(prefab, 30, out Player them);
        me.m_inventory.WeaponSlot01.ScopeAttatchment = redDot;
        me.m_inventory.WeaponSlot01.MuzzleAttatchment = suppressor;
        List<Vector3> spawned = new List<Vector3>();

        me.m_weaponHandler.CurrentWeapon = Pickup.EquipSlots.WeaponSlot01;
        Gun gun = me.m_weaponHandler.rightWeapon.gun;
        gun.SpawnProjectileAction += bullet => spawned.Add(bullet.transform.position - gun.transform.Find("Barrel Mount/Suppressor(Clone)/Barrel End").position);
        Frames(20);
        Press(KeyCode.Mouse0);
        Frames(3);

        Assert.Equal("Red Dot(Clone)", gun.transform.Find("Scope Mount").GetChild(0).name);
        Assert.Equal(gun.GetComponentInChildren<ScopeADS>().transform, me.m_weaponHandler.gunADS);
        Assert.Equal(30f, me.m_weaponHandler.ADSFOV);
        Assert.True(gun.GetComponentInChildren<RedDot>().dot.activeSelf);
        Assert.True(gun.GetComponentInChildren<Railing>(true).gameObject.activeSelf);
        Assert.False(gun.transform.Find("Iron Sight").gameObject.activeSelf);
        Assert.Equal(Vector3.zero, spawned.Single());
        Assert.Equal(100f - 50f * 0.65f, them.m_playerDeath.health, 3);
        Assert.DoesNotContain("[Exception]", Log());
    }

    private static GameObject Fire(GameObject bullet, Vector3 from)
    {
        GameObject shot = UnityEngine.Object.Instantiate(bullet, from, Quaternion.identity);
        Frames(3);
        return shot;
    }

    private static T Surface<T>(string name, Vector3 position) where T : Component
    {
        GameObject root = new GameObject(name, typeof(CurveAnimation));
        root.transform.position = position;
        Child("Wobble", root.transform, Vector3.zero, typeof(ShieldWobble));
        return Child("Surface", root.transform, Vector3.zero, typeof(BoxCollider), typeof(T)).GetComponent<T>();
    }

    [Fact]
    public void SpecialSurfacesAbsorbSlowPierceOrPushTheProjectilesThatHitThem()
    {
        GameObject bullet = Bullet();
        ProjectileHitSurfaceShield shield = Surface<ProjectileHitSurfaceShield>("Shield", new Vector3(0f, 0f, 5f));
        shield.health = 30f;
        int breaks = 0;
        shield.breakEvent = new UnityEngine.Events.UnityEvent();
        shield.breakEvent.AddListener(() => breaks++);
        ProjectileHitSurfaceSlow slow = Surface<ProjectileHitSurfaceSlow>("Slow Field", new Vector3(3f, 0f, 5f));
        Surface<ProjectileHitWallbang>("Wall", new Vector3(-3f, 0f, 5f)).gameObject.layer = LayerMask.NameToLayer("Map");
        Damagable dummy = Make<Damagable>("Dummy");
        dummy.gameObject.AddComponent<BoxCollider>();
        dummy.transform.position = new Vector3(-3f, 0f, 8f);
        TrejectoryCalculator leaf = Surface<ProjectileHitSurfaceLeaf>("Leaf", new Vector3(6f, 0f, 5f)).gameObject.AddComponent<TrejectoryCalculator>();
        leaf.enabled = false;
        leaf.gravity = 0f;
        Frames(1);

        Fire(bullet, Vector3.zero);
        float shieldLeft = shield.GetCurrentHealth();
        Fire(bullet, Vector3.zero);
        GameObject slowed = Fire(bullet, new Vector3(3f, 0f, 0f));
        Vector3 slowedAt = slowed.transform.position;
        Frames(10);
        Vector3 slowedLater = slowed.transform.position;
        UnityEngine.Object.Destroy(slow.transform.parent.gameObject);
        Fire(bullet, new Vector3(-3f, 0f, 0f));
        GameObject pushing = Fire(bullet, new Vector3(6f, 0f, 0f));
        Frames(5);

        Assert.Equal(30f - 25f * 0.65f, shieldLeft, 3);
        Assert.Equal(1, breaks);
        Assert.InRange(slowedAt.z, 4.5f, 4.55f);
        Assert.Equal(0.12f, slowedLater.z - slowedAt.z, 3);
        Assert.True(slowed.transform.position.z > 10f);
        Assert.Equal(100f - 12.5f, dummy.CurrentHealth, 3);
        Assert.InRange(leaf.transform.position.z, 6f, 7f);
        Assert.NotNull(pushing);
        Assert.DoesNotContain("[Exception]", Log());
    }

    [Fact]
    public void HitEffectsBounceStickOrTeleportAndTheTrailEndsWhereTheProjectileHit()
    {
        Player me = BuildPlayer("Me", true, new Vector3(10f, 0f, 0f));
        Player them = BuildPlayer("Them", false, new Vector3(-10f, 0f, 5f));
        Wall(new Vector3(0f, 1.5f, 5f));
        Wall(new Vector3(5f, 1.5f, 5f));
        GameObject tracer = Bullet("Tracer");
        GameObject trail = Child("Trail", tracer.transform, Vector3.zero, typeof(TrailRenderer), typeof(UnparentAndFollow), typeof(BulletTrail));
        BulletTrail fade = trail.GetComponent<BulletTrail>();
        fade.damageToWidthCurve = AnimationCurve.Constant(0f, 100f, 0.1f);
        fade.damageToTimeCurve = AnimationCurve.Constant(0f, 100f, 1f);
        fade.curve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
        GameObject bouncy = Bullet("Bouncy");
        bouncy.AddComponent<ProjectileBounce>();
        GameObject teleport = Bullet("Teleport");
        teleport.AddComponent<ProjectileHitTeleport>();
        teleport.GetComponent<SpawnerHolder>().spawner = me.transform;
        GameObject sticky = Bullet("Sticky");
        sticky.AddComponent<ProjectileHitSticky>();
        sticky.AddComponent<ProjectileHitStickBalloon>().balloonObject = Prefab("Balloon", typeof(Balloon));
        Frames(2);

        Fire(tracer, new Vector3(0f, 1.5f, 0f));
        TrailRenderer trailLeft = UnityEngine.Object.FindObjectOfType<TrailRenderer>();
        GameObject bounced = Fire(bouncy, new Vector3(0f, 1.5f, 0f));
        Fire(teleport, new Vector3(5f, 1.5f, 0f));
        float hipY = them.Hip.transform.position.y;
        GameObject stuck = Fire(sticky, new Vector3(-10f, 1.2f, 0f));
        Frames(20);

        Assert.Equal(new Vector3(0f, 1.5f, 4.9f), trailLeft.transform.position);
        Assert.InRange(trailLeft.widthMultiplier, 0.03f, 0.05f);
        Assert.True(bounced.GetComponent<MoveTransform>().velocity.z < 0f && bounced.transform.position.z < 0f);
        Assert.True(Vector3.Distance(new Vector3(5f, 1.5f, 4.2f), me.Hip.transform.position) < 0.001f);
        Assert.True(them.Hip.transform.position.y > hipY + 0.1f);
        Assert.Equal(them.Hip.transform.position.y - hipY, stuck.transform.position.y - 1.2f, 3);
        Assert.NotNull(GameObject.Find("Balloon(Clone)"));
        Assert.DoesNotContain("[Exception]", Log());
    }

    [Fact]
    public void AThrownGrenadeFliesItsArcLandsAndExplodesWithFalloffDamageAndForce()
    {
        GameObject grenade = Prefab("Grenade", typeof(Pickup), typeof(Rigidbody), typeof(BoxCollider), typeof(Grenade), typeof(CountEvent), typeof(Explosion));
        Pickup pickup = Item(5, grenade);
        pickup.weaponType = Pickup.WeaponType.Grenade;
        pickup.m_quanitity = 2;
        grenade.GetComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 0.1f);
        CountEvent fuse = grenade.GetComponent<CountEvent>();
        fuse.enabled = false;
        fuse.playOnStart = true;
        fuse.secondsToCount = 1.5f;
        Explosion blast = grenade.GetComponent<Explosion>();
        blast.damage = 50f;
        blast.force = 100f;
        BoxCollider floor = new GameObject("Floor").AddComponent<BoxCollider>();
        floor.size = new Vector3(50f, 1f, 50f);
        floor.transform.position = new Vector3(0f, -0.5f, 0f);
        Player me = BuildPlayer("Me", true, Vector3.zero);
        me.m_interactionHandler.m_throwingMask = LayerMask.GetMask("Default");
        // The arm's joints, which the engine stand-in does not solve, keep the throwing hand in place.
        me.m_rightHand.GetComponent<Rigidbody>().isKinematic = true;
        me.m_inventory.PickupItem(pickup);
        me.ThrowGrenadeAction += thrown => thrown.GetComponent<CountEvent>().countEvent.AddListener(thrown.GetComponent<Explosion>().Explode);
        Frames(2);

        Press(KeyCode.G);
        Assert.NotNull(me.m_weaponHandler.m_throwingObjectPreview);
        Frames(150);
        Press(KeyCode.Mouse0);
        Frames(40);
        GameObject thrown = GameObject.Find("Grenade(Clone)");
        Vector3 landed = thrown.transform.position;
        // The dummies stand on the floor, their centres 0.1 above the grenade's.
        Damagable near = Dummy(landed + new Vector3(1f, 0.1f, 0f));
        Damagable far = Dummy(landed + new Vector3(-4f, 0.1f, 0f));
        Damagable outside = Dummy(landed + new Vector3(0f, 0.1f, 6f));
        Frames(50);

        Assert.InRange(landed.z, 9f, 11f);
        Assert.Equal(0f, landed.y, 3);
        Assert.Equal(1, me.m_inventory.GrenadeSlots[0].Quantity);
        float nearFalloff = (5f - Mathf.Sqrt(1.01f)) / 5f;
        float farFalloff = (5f - Mathf.Sqrt(16.01f)) / 5f;
        Assert.Equal(100f - 50f * nearFalloff, near.CurrentHealth, 3);
        Assert.Equal(100f - 50f * farFalloff, far.CurrentHealth, 3);
        Assert.Equal(100f, outside.CurrentHealth);
        Vector3 pushNear = near.GetComponent<Rigidbody>().velocity;
        Vector3 pushFar = far.GetComponent<Rigidbody>().velocity;
        Assert.Equal(100f * nearFalloff, pushNear.magnitude, 2);
        Assert.Equal(100f * farFalloff, pushFar.magnitude, 2);
        Assert.True(pushNear.x > 0f && pushFar.x < 0f);
        Assert.DoesNotContain("[Exception]", Log());
    }

    private static Damagable Dummy(Vector3 position)
    {
        Damagable dummy = new GameObject("Dummy", typeof(Rigidbody), typeof(BoxCollider)).AddComponent<Damagable>();
        dummy.isMainDamagableOnBody = true;
        dummy.GetComponent<Rigidbody>().useGravity = false;
        dummy.GetComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
        dummy.transform.position = position;
        return dummy;
    }

    [Fact]
    public void TheGrenadeKeyCyclesFilledGrenadeSlotsAndHoldingItOpensTheWheelOfGrenadeTypes()
    {
        Pickup[] grenades = Enumerable.Range(5, 2).Select(i => Item(i, Prefab("Grenade " + i, typeof(Pickup)))).ToArray();
        foreach (Pickup grenade in grenades)
        {
            grenade.weaponType = Pickup.WeaponType.Grenade;
        }
        Player me = BuildPlayer("Me", true, Vector3.zero);
        me.m_inventory.GrenadeSlots[0] = new Inventory.Stack(grenades[0], 1);
        me.m_inventory.GrenadeSlots[2] = new Inventory.Stack(grenades[1], 1);
        me.m_inventory.PlaceItemIntoSlot(3, new Inventory.Stack(grenades[0], 2));
        me.m_inventory.PlaceItemIntoSlot(4, new Inventory.Stack(grenades[1], 1));
        GrenadeWheel wheel = new GameObject("Grenade Wheel", typeof(CanvasGroup)).AddComponent<GrenadeWheel>();
        wheel.GetComponent<CanvasGroup>().alpha = 0f;
        wheel.wheelParent = Child("Wheel", wheel.transform, Vector3.zero).transform;
        wheel.shardPrefab = Prefab("Shard", typeof(UnityEngine.UI.Image));
        Frames(2);
        List<int> selected = new List<int>();

        for (int i = 0; i < 3; i++)
        {
            Press(KeyCode.G);
            selected.Add(me.m_inventory.CurrentlySelectedGrenadeSlot);
        }
        float tapped = wheel.GetComponent<CanvasGroup>().alpha;
        Input.SetKey(KeyCode.G, true);
        Frames(30);
        float sensitivity = GrenadeWheel.sensitivityMultiplier;

        Assert.Equal(new[] { 0, 2, 0 }, selected);
        Assert.Equal(Pickup.EquipSlots.ThrowableSlot, me.m_weaponHandler.CurrentWeapon);
        Assert.Equal(0f, tapped);
        Assert.Equal(0f, sensitivity);
        Assert.True(wheel.GetComponent<CanvasGroup>().alpha > 0.99f && wheel.GetComponent<CanvasGroup>().blocksRaycasts);
        Assert.Equal(new[] { 0f, 180f }, wheel.wheelParent.GetComponentsInChildren<UnityEngine.UI.Image>().Select(s => Mathf.Round(s.transform.localEulerAngles.z)));
        Assert.All(wheel.wheelParent.GetComponentsInChildren<UnityEngine.UI.Image>(), s => Assert.Equal(0.5f, s.fillAmount));
        Input.SetKey(KeyCode.G, false);
        Frames(30);
        Assert.True(wheel.GetComponent<CanvasGroup>().alpha < 0.01f);
        Assert.Equal(1f, GrenadeWheel.sensitivityMultiplier);
        Assert.DoesNotContain("[Exception]", Log());
    }

    [Fact]
    public void AlternateFireChargesWhileHeldCastsAndWaitsForItsCooldownAcrossRespawns()
    {
        Gun prefab = GunPrefab(1, Bullet());
        prefab.GetComponent<Pickup>().itemName = "Staff";
        prefab.gameObject.AddComponent<WeaponAltFire>().cooldown = 2f;
        prefab.gameObject.AddComponent<ChargeUpEvent>().events = new[] { new ChargeUpEventInstance { eventToCall = new UnityEngine.Events.UnityEvent(), minCharge = 0.5f, callsPerCharge = 5f, interval = 0f } };
        Player me = Armed(prefab, 30, out Player them);
        them.transform.position += new Vector3(100f, 0f, 0f);
        CastingTimer timer = Child("Casting Timer", me.transform, Vector3.zero, typeof(CastingTimer)).GetComponent<CastingTimer>();
        timer.ring = timer.gameObject.AddComponent<UnityEngine.UI.Image>();
        ShowParentCastingTimer cast = Child("Spell", me.transform, Vector3.zero, typeof(ShowParentCastingTimer)).GetComponent<ShowParentCastingTimer>();
        cast.timers = new[] { new CastingTimerInstance { stopAttack = true, duration = 1f } };
        int calls = 0;
        Action wire = () =>
        {
            GameObject held = me.m_weaponHandler.rightWeapon.gameObject;
            ChargeUpEvent charge = held.GetComponent<ChargeUpEvent>();
            held.GetComponent<WeaponAltFire>().clickEvent.AddListener(charge.StartCharge);
            held.GetComponent<WeaponAltFire>().clickEvent.AddListener(() => cast.ShowTimer(0));
            held.GetComponent<WeaponAltFire>().releaseEvent.AddListener(charge.Release);
            charge.events[0].eventToCall.AddListener(() => calls++);
        };
        wire();
        Frames(1);

        Input.SetKey(KeyCode.Mouse1, true);
        Frames(30);
        float ring = timer.ring.fillAmount;
        Press(KeyCode.Mouse0);
        Input.SetKey(KeyCode.Mouse1, false);
        Frames(5);
        int castCalls = calls;
        Press(KeyCode.Alpha2);
        Press(KeyCode.Alpha1);
        wire();
        Press(KeyCode.Mouse1, 30);
        Frames(5);

        Assert.InRange(ring, 0.55f, 0.65f);
        Assert.Equal(30, me.m_weaponHandler.rightWeapon.gun.bullets);
        Assert.Equal(1 + 3, castCalls);
        Assert.Equal(castCalls, calls);
        Assert.DoesNotContain("[Exception]", Log());
    }

    [Fact]
    public void ProjectilesPierceWhenKeptSkipIgnoredRootsDealDamageOnlyWhenOwnedAndHealWithAHealingShare()
    {
        GameObject bullet = Bullet();
        GameObject piercing = Prefab("Piercing", typeof(MoveTransform), typeof(RaycastAllTrail), typeof(ProjectileHit));
        piercing.GetComponent<MoveTransform>().gravity = 0f;
        piercing.GetComponent<ProjectileHit>().destroyOnHit = false;
        Damagable[] row = Enumerable.Range(0, 8).Select(i => Dummy(new Vector3(i / 2 * 3f, 0f, 3f + i % 2 * 2f))).ToArray();
        Player them = BuildPlayer("Them", false, new Vector3(12f, -1.5f, 3f));
        Frames(2);
        them.m_playerDeath.health = 50f;

        Fire(bullet, Vector3.zero);
        Fire(piercing, new Vector3(9f, 0f, 0f));
        ProjectileHit ignoring = UnityEngine.Object.Instantiate(bullet, new Vector3(3f, 0f, 0f), Quaternion.identity).GetComponent<ProjectileHit>();
        ignoring.AddIgnoredRoot(row[2].transform);
        ProjectileHit remote = UnityEngine.Object.Instantiate(bullet, new Vector3(6f, 0f, 0f), Quaternion.identity).GetComponent<ProjectileHit>();
        remote.SetOwnership(false);
        ProjectileHit healing = UnityEngine.Object.Instantiate(bullet, new Vector3(12f, 0f, 0f), Quaternion.identity).GetComponent<ProjectileHit>();
        healing.healingMultiplier = 0.5f;
        Frames(3);

        Assert.Equal(new[] { 75f, 100f, 100f, 75f, 100f, 100f, 75f, 75f }, row.Select(d => d.CurrentHealth));
        Assert.Equal(50f + 25f * 0.5f, them.m_playerDeath.health, 3);
        Assert.DoesNotContain("[Exception]", Log());
    }

    [Fact]
    public void AMarkerCallsTheAirStrikeAVolleyLooseItsArrowsAndATaserBlastStunsTheBody()
    {
        new GameObject("Markers", typeof(MarkerHandler));
        Player me = BuildPlayer("Me", true, Vector3.zero);
        Player them = BuildPlayer("Them", false, new Vector3(20f, 0f, 0f));
        PhysicsEffects stun = them.gameObject.AddComponent<PhysicsEffects>();
        Child("Cooldowns", me.transform, Vector3.zero, typeof(BlessingCooldownHandler));
        GameObject strike = Child("Air Strike", me.transform, Vector3.zero, typeof(Curse), typeof(PlayerPlaceMarkerEvent), typeof(ProjectileSyncWatcher), typeof(SpawnAirStrike));
        Child("Spawner", strike.transform, Vector3.zero, typeof(SpawnObject)).GetComponent<SpawnObject>().objectToSpawn = Prefab("Strike");
        VolleyGrenade volley = Prefab("Volley", typeof(VolleyGrenade)).GetComponent<VolleyGrenade>();
        volley.move = volley.transform;
        volley.scaler1 = Child("Scaler", volley.transform, Vector3.zero, typeof(PhysicsScaler)).GetComponent<PhysicsScaler>();
        volley.arrowMoveCurve = AnimationCurve.Linear(0f, 0f, 0.1f, 1f);
        GameObject arrow = Child("Arrow", volley.scaler1.transform, Vector3.zero, typeof(MoveTransform), typeof(RaycastTrail), typeof(ProjectileHit));
        arrow.GetComponent<MoveTransform>().enabled = false;
        arrow.GetComponent<RaycastTrail>().enabled = false;
        Explosion taser = Prefab("Taser Grenade", typeof(Explosion), typeof(Taser)).GetComponent<Explosion>();
        taser.auto = true;
        taser.damage = 0f;
        Frames(2);

        MarkerHandler.Instance.PlaceMarkerAction(new Vector3(5f, 0f, 5f), Vector3.up);
        MarkerHandler.Instance.PlaceMarkerAction(new Vector3(9f, 0f, 9f), Vector3.up);
        Transform spawned = GameObject.Find("Strike(Clone)").transform;
        MoveTransform flying = UnityEngine.Object.Instantiate(volley.gameObject, new Vector3(-20f, 0f, 0f), Quaternion.identity).GetComponentInChildren<MoveTransform>();
        UnityEngine.Object.Instantiate(taser.gameObject, them.m_torso.transform.position + Vector3.right, Quaternion.identity);
        Frames(200);

        Assert.Equal(new Vector3(5f, 0f, 5f), spawned.position);
        Assert.True(Vector3.Angle(spawned.forward, new Vector3(1f, 0f, 1f)) < 0.1f);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<GameObject>(), g => g.name == "Strike(Clone)");
        Assert.True(flying.enabled && flying.transform.position.y > 100f);
        Assert.True(them.GetComponent<RagdollHandler>().timeToFall > 0f);
        Assert.DoesNotContain("[Exception]", Log());
    }
}
