using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ExitGames.Client.Photon.StandIn;
using FMODUnity;
using Landfall.Network;
using Landfall.TABG.UI;
using TABGPhoton.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// The weapon jobs in the match that the start enters: the level's guns, ammo and grenades are listed in the loot
/// database and handed over by the server's events, and the player acts through the start's commands.
/// </summary>
public class WeaponTests : EngineTest, IDisposable
{
    /// <summary>
    /// Root of every prefab built here. It is created once, kept inactive and survives scene loads,
    /// so its children behave as dormant assets while their clones run normally.
    /// </summary>
    private static GameObject s_prefabs;
    /// <summary>
    /// Item index to loot entry, filled by Item and installed as the database's m_items by InMatch.
    /// It is created together with the root, so entries made in one test stay while the root lives.
    /// </summary>
    internal static Dictionary<int, PickupDataEntry> s_loot;
    /// <summary>
    /// Counter for network indices handed out by the server events. It is pre-incremented, so the
    /// first index is 1, and it is static, so indices keep rising across tests and never repeat
    /// within the process.
    /// </summary>
    private static int s_networkIndex;
    /// <summary>
    /// Receives everything written to Console while this instance is alive; Log reads it.
    /// </summary>
    private readonly StringWriter m_log = new StringWriter();
    /// <summary>
    /// The writer that was current before the redirect, put back by Dispose.
    /// </summary>
    private readonly TextWriter m_out = Console.Out;

    public WeaponTests()
    {
        // Redirect first, so exceptions the game logs during the run reach the "[Exception]"
        // checks.
        Console.SetOut(m_log);
        // Clearing the one-shot record lets a sound count see only this test's sounds.
        RuntimeManager.PlayedOneShots.Clear();
    }

    public new void Dispose()
    {
        // Restore the console before the base disposal, so later output no longer lands in this
        // instance's writer.
        Console.SetOut(m_out);
        base.Dispose();
    }

    /// <summary>What the game logged so far; a job that runs clean logs no exception.</summary>
    private string Log()
    {
        return m_log.ToString();
    }

    /// <summary>A prefab of the level's content, kept out of the scenes and over their loads, as an asset is.</summary>
    internal static GameObject Prefab(string name, params Type[] components)
    {
        // Lazy set-up: the first Prefab call of the process creates both the root and the loot
        // dictionary, so anything that reads s_loot must call Prefab first.
        if (s_prefabs == null)
        {
            s_prefabs = new GameObject("Level");
            // An inactive parent keeps prefab components such as Gun or CountEvent from running on
            // the originals.
            s_prefabs.SetActive(false);
            // The match is entered through a scene load, which would otherwise destroy the
            // prefabs.
            UnityEngine.Object.DontDestroyOnLoad(s_prefabs);
            s_loot = new Dictionary<int, PickupDataEntry>();
        }
        return Child(name, s_prefabs.transform, components);
    }

    /// <summary>Lists a prefab in the loot database under an item index, with a body to lie on the ground.</summary>
    internal static Pickup Item(int index, GameObject prefab, Pickup.WeaponType type, int quantity = 1)
    {
        // Components are reused when the prefab already has them (GunPrefab adds Pickup, Rigidbody
        // and BoxCollider), so nothing is added twice. The collider is forced to a 0.2 cube in
        // every case.
        Pickup pickup = prefab.GetComponent<Pickup>() ?? prefab.AddComponent<Pickup>();
        (prefab.GetComponent<BoxCollider>() ?? prefab.AddComponent<BoxCollider>()).size = new Vector3(0.2f, 0.2f, 0.2f);
        if (prefab.GetComponent<Rigidbody>() == null)
        {
            prefab.AddComponent<Rigidbody>();
        }
        // The pickup's item name comes from the object's name, e.g. "Rifle".
        pickup.itemName = prefab.name;
        pickup.weaponType = type;
        pickup.m_quanitity = quantity;
        // Registering an index again replaces its entry, so the last prefab registered under an
        // index wins.
        s_loot[index] = new PickupDataEntry { prefab = prefab };
        return pickup;
    }

    /// <summary>
    /// Executes console commands in order through Program.Execute. "wait N" lets N frames pass, so
    /// the game only reacts between the commands that surround it.
    /// </summary>
    internal static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Execute(command);
        }
    }

    /// <summary>Holds the key or mouse button for the frames, then releases it for one frame.</summary>
    internal static void Press(string key, int frames = 1)
    {
        // Press("Mouse0", 25) holds for 25 frames and releases for one, 26 frames in all;
        // Press("Mouse0") takes 2.
        Run("key " + key + " down", "wait " + frames, "key " + key + " up", "wait 1");
    }

    /// <summary>The mouse comes over the slot, as the event system's pointer does.</summary>
    internal static void Hover(Component slot)
    {
        // The pointer-enter event is sent straight to the slot's GameObject with a fresh
        // PointerEventData, so the UI treats the slot as hovered without a real pointer moving.
        ExecuteEvents.Execute(slot.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
    }

    /// <summary>
    /// Enters the match through the start with the level's items in the loot database, stands on the level's ground
    /// where the server puts the player, and the server starts the game.
    /// </summary>
    internal static Player InMatch()
    {
        // Makes sure the root and s_loot exist before the next lines install s_loot, even when a
        // test registered no items.
        Prefab("Ground");
        ProgramTests.MenuConnected();
        // The dictionary must be installed before Init, which works from it.
        SetField(LootDatabase.Instance, "m_items", s_loot);
        LootDatabase.Instance.Init();
        // Readies through the menu and gives the match 30 frames to come up before the world is
        // built.
        Run("click Ready", "wait 30");
        // Ground 200 by 200 centred at y 149.5 with height 1, so its top face lies at y 150. The
        // grenade test relies on this when it asserts a landing height of 150.
        BoxCollider ground = new GameObject("Ground").AddComponent<BoxCollider>();
        // The ground is put on the Map layer.
        ground.gameObject.layer = LayerMask.NameToLayer("Map");
        ground.size = new Vector3(200f, 1f, 200f);
        ground.transform.position = new Vector3(0f, 149.5f, 0f);
        // Respawns the local player at (0, 151, 0), one unit above the ground's top. The
        // surrounding fields are written exactly as the event's reader expects.
        NetworkTests.ServerSends(EventCode.PLAYER_RESPAWN, w =>
        {
            w.Write(new byte[] { 1, PhotonServerHandler.instance.LocalPlayer.PlayerIndex, 0 });
            w.Write(100f);
            NetworkTests.WriteV3(w, new Vector3(0f, 151f, 0f));
            w.Write(0f);
            w.Write(byte.MaxValue);
        });
        // Key 17 carries the new state; Started begins the game.
        PhotonServerStandIn.SendEvent((byte)EventCode.GAME_STATE_CHANGED, new Dictionary<byte, object> { { 17, new[] { (byte)GameState.Started } } });
        // Lets the respawn and the start take effect before the player is returned.
        Run("wait 20");
        return Player.localPlayer;
    }

    /// <summary>The server gives the local player a loot pack of items and quantities.</summary>
    internal static void LootPack(params (int Item, int Quantity)[] items)
    {
        // Payload: local player index, item count as one byte, then per item a fresh network
        // index, the item index and the quantity as one byte. Count and quantity must therefore
        // stay within 0 to 255.
        NetworkTests.ServerSends(EventCode.LOOT_PACK_GIVEN, w =>
        {
            w.Write(PhotonServerHandler.instance.LocalPlayer.PlayerIndex);
            w.Write((byte)items.Length);
            foreach ((int item, int quantity) in items)
            {
                // Every item given gets an index no earlier event used.
                w.Write(++s_networkIndex);
                w.Write(item);
                w.Write((byte)quantity);
            }
        });
    }

    /// <summary>The server answers a pickup: the loot of that network index (or a new one of the item) goes to the local player.</summary>
    internal static void PickedUp(int networkIndex, int item, int quantity, byte slot = 0)
    {
        // Unlike LootPack, the quantity is a full int, and the network index is given by the
        // caller. The equip slot byte defaults to 0.
        NetworkTests.ServerSends(EventCode.WEAPON_PICK_UP, w =>
        {
            w.Write(PhotonServerHandler.instance.LocalPlayer.PlayerIndex);
            w.Write(networkIndex);
            w.Write(item);
            w.Write(quantity);
            w.Write(slot);
        });
    }

    /// <summary>The local player enters a chunk that holds this loot: network index, item, quantity and position.</summary>
    internal static void ChunkLoot(params (int Index, int Item, int Quantity, Vector3 Position)[] loot)
    {
        // Payload: local player index, a zero byte, the loot count as a ushort and a zero ushort,
        // then per entry index, item, quantity and position. An empty array sends a count of 0 and
        // waits no frames.
        NetworkTests.ServerSends(EventCode.CHUNK_ENTRY, w =>
        {
            w.Write(PhotonServerHandler.instance.LocalPlayer.PlayerIndex);
            w.Write((byte)0);
            w.Write((ushort)loot.Length);
            w.Write((ushort)0);
            foreach ((int index, int item, int quantity, Vector3 position) in loot)
            {
                w.Write(index);
                w.Write(item);
                w.Write(quantity);
                NetworkTests.WriteV3(w, position);
            }
        });
        // One frame per entry passes after the event.
        Run("wait " + loot.Length);
    }

    /// <summary>The data of the last request of that sub-operation that the client sent, under the key that carries it.</summary>
    internal static byte[] Sent(byte subOperation, byte dataKey)
    {
        // Finds the newest custom operation whose parameter 19 is the byte subOperation and which
        // carries dataKey. Last throws when none matches, so a missing request fails the caller,
        // and the cast throws if the value is not a byte array. RpcCode and TABG_SubOpCodes values
        // are both passed in as bytes.
        return (byte[])PhotonServerStandIn.CustomOperations.Last(o => o.Parameters.TryGetValue(19, out object sub) && sub is byte code && code == subOperation
            && o.Parameters.ContainsKey(dataKey)).Parameters[dataKey];
    }

    /// <summary>Another player, of another team, stands where the server puts them.</summary>
    private static Player Joins(byte index, Vector3 position)
    {
        // The group is the local group plus one, so the newcomer is always on another team, named
        // "Them" followed by its index.
        TABGPlayerClient client = NetworkTests.OtherPlayerJoins(index, (byte)(PhotonServerHandler.instance.LocalPlayer.GroupIndex + 1), "Them" + index);
        Stands(index, position);
        // The Player component of the object the client spawned for the newcomer.
        return client.PlayerObject.GetComponent<Player>();
    }

    /// <summary>The server's update for a player who stands still at the position, facing ahead.</summary>
    private static void Stands(byte index, Vector3 position)
    {
        MemoryStream update = new MemoryStream();
        using (BinaryWriter w = new BinaryWriter(update))
        {
            // Header: a leading 1, the player index, flags for position and direction, and no
            // driving state.
            w.Write(new byte[] { 1, index, (byte)(PacketContainerFlags.PlayerPosition | PacketContainerFlags.PlayerDirection), (byte)DrivingState.None });
            NetworkTests.WriteV3(w, position);
            // Fourteen zero bytes follow the position.
            w.Write(new byte[14]);
        }
        // Key 17 carries the packet; key 255 carries the current game time.
        PhotonServerStandIn.SendEvent((byte)EventCode.PLAYER_UPDATE, new Dictionary<byte, object> { { 17, update.ToArray() }, { 255, Time.time } });
        // Two frames let the client apply the update.
        Run("wait 2");
    }

    private static GameObject Wall(Vector3 position)
    {
        BoxCollider wall = new GameObject("Wall").AddComponent<BoxCollider>();
        wall.transform.position = position;
        // 4 by 4 and 0.2 thick along z, so each face lies 0.1 from the centre. A wall at x 5
        // turned 90 degrees about y blocks a shot along x at 4.9.
        wall.size = new Vector3(4f, 4f, 0.2f);
        return wall.gameObject;
    }

    internal static GameObject Bullet(string name = "Bullet")
    {
        GameObject bullet = Prefab(name, typeof(MoveTransform), typeof(RaycastTrail), typeof(ProjectileHit), typeof(SpawnerHolder));
        // Without gravity the projectile flies straight, which lets assertions use exact hit
        // points.
        bullet.GetComponent<MoveTransform>().gravity = 0f;
        return bullet;
    }

    /// <summary>A gun with its ammo under the index plus 100, both in the loot database.</summary>
    internal static Gun GunPrefab(int index, GameObject bullet, string name = "Rifle")
    {
        // One prefab carries everything a holdable gun uses. The muzzle sits 0.4 ahead and the
        // grip 0.1 below the origin.
        GameObject gun = Prefab(name, typeof(Pickup), typeof(Rigidbody), typeof(BoxCollider), typeof(DragHandler), typeof(HoldableObject), typeof(PID), typeof(Recoil), typeof(Gun), typeof(Weapon));
        Child("Muzzle", gun.transform, new Vector3(0f, 0f, 0.4f), typeof(ShootPosition));
        Child("Grip", gun.transform, new Vector3(0f, -0.1f, 0f), typeof(RightHandPos));
        gun.GetComponent<HoldableObject>().holdingRotation = Vector3.forward;
        gun.GetComponent<HoldableObject>().holdingUpRotation = Vector3.up;
        Gun g = gun.GetComponent<Gun>();
        g.projectile = bullet;
        g.m_ammoType = Prefab(name + " Ammo");
        // The ammo is registered 100 above the gun, e.g. GunPrefab(1) lists ammo 101. Armed and
        // later loot packs depend on this offset.
        Item(index + 100, g.m_ammoType, Pickup.WeaponType.Ammo);
        Item(index, gun, Pickup.WeaponType.Weapon);
        return g;
    }

    /// <summary>In the match, the server gives the gun with a full magazine and its ammo; the player holds it.</summary>
    internal static Player Armed(Gun prefab, int ammo = 0)
    {
        Player me = InMatch();
        // Finds the gun's item index by its prefab. First throws if the gun was never registered
        // through Item.
        int item = s_loot.First(entry => entry.Value.prefab == prefab.gameObject).Key;
        // 30 rounds fill the magazine and the extra goes to the backpack. Armed(prefab, 40) gives
        // 70, leaving 40 in the backpack.
        LootPack((item, 1), (item + 100, 30 + ammo));
        // Sixty frames let the pickup reach the hand.
        Run("wait 60");
        return me;
    }

    [Fact]
    public void AGunShotFliesToABodyPartAndHurtsItsPlayerAndAWallStopsTheNext()
    {
        GameObject bullet = Bullet();
        // Blood spawns only on a player hit; the hole spawns on other hits.
        bullet.GetComponent<ProjectileHit>().objectsToSpawn = new[]
        {
            new ProjectileHitSpawn { effectObject = Prefab("Blood"), onPlayerHit = true },
            new ProjectileHitSpawn { effectObject = Prefab("Hole") }
        };
        Player me = Armed(GunPrefab(1, bullet));
        Gun gun = me.m_weaponHandler.rightWeapon.gun;
        // The enemy stands 10 units along +x at the local player's height.
        Player them = Joins(5, new Vector3(10f, 151f, 0f));
        // The mouse turns the player to face +x, which the first assertion checks.
        Run("mouse 900 0", "wait 60");

        // Five single presses, 10 frames apart.
        for (int shot = 0; shot < 5; shot++)
        {
            Press("Mouse0");
            Run("wait 10");
        }

        Assert.Equal(1f, me.Torso.transform.forward.x, 2);
        // Each hit removes 25 × 0.65 = 16.25, so five hits leave 100 − 81.25 = 18.75.
        Assert.Equal(100f - 5 * 25f * 0.65f, them.m_playerDeath.health, 3);
        // 30 − 5 = 25 rounds remain in the slot.
        Assert.Equal(25, me.m_inventory.GetWeaponAmmo(Pickup.EquipSlots.WeaponSlot01));
        Assert.NotNull(GameObject.Find("Blood(Clone)"));
        // Every bullet is destroyed on its hit.
        Assert.Null(GameObject.Find("Bullet(Clone)"));

        // Re-places the enemy at the same point before the wall goes up.
        Stands(5, new Vector3(10f, 151f, 0f));
        // The wall at x 5, turned to face the shot, stands between the player and the enemy.
        Wall(new Vector3(5f, 151f, 0f)).transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        Press("Mouse0");
        Run("wait 3");

        // The enemy's health is unchanged by the sixth shot, because the wall took it.
        Assert.Equal(100f - 5 * 25f * 0.65f, them.m_playerDeath.health, 3);
        // The hole appears on the wall's near face: 5 − 0.1 = 4.9.
        Assert.Equal(5f - 0.1f, GameObject.Find("Hole(Clone)").transform.position.x, 3);
        // 25 − 1 = 24 rounds are left in the gun after the sixth shot.
        Assert.Equal(24, gun.bullets);
        Assert.DoesNotContain("[Exception]", Log());
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void SlotKeysSwitchTheWeaponInHandAndTheOthersHangHolsteredOnTheBody()
    {
        Gun rifle = GunPrefab(1, Bullet());
        GunPrefab(2, Bullet(), "Shotgun");
        Player me = Armed(rifle);
        // Adds the shotgun, item 2, to the rifle the player already holds.
        LootPack((2, 1));
        List<Pickup.EquipSlots> changes = new List<Pickup.EquipSlots>();
        // Records every slot change in order.
        me.m_weaponHandler.AddOnChangedWeaponAction(changes.Add);

        Press("Alpha1");
        Press("Alpha2");

        Assert.Equal(Pickup.EquipSlots.WeaponSlot02, me.m_weaponHandler.CurrentWeapon);
        Assert.Equal("Shotgun(Clone)", me.m_weaponHandler.rightWeapon.name);
        Assert.True(me.m_holding.heldObject.isHeld);
        GameObject holstered = me.m_inventory.WeaponSlot01.Slot01.SpawnedWeapon;
        // A holstered weapon has no Rigidbody and sits on layer 28.
        Assert.Null(holstered.GetComponent<Rigidbody>());
        Assert.Equal(28, holstered.layer);

        // X empties the hands, so the change list ends with None.
        Press("X");

        Assert.Null(me.m_weaponHandler.rightWeapon);
        Assert.Null(me.m_holding.heldObject);
        Assert.Equal(new[] { Pickup.EquipSlots.WeaponSlot01, Pickup.EquipSlots.WeaponSlot02, Pickup.EquipSlots.None }, changes);
        // Both weapons hang holstered once neither is in hand.
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<HolsterWobble>().Length);
        Assert.DoesNotContain("[Exception]", Log());
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void FireModesDecideTheShotsOfAPressOrAHoldAndEachBarrelFires()
    {
        Gun prefab = GunPrefab(1, Bullet());
        // A burst of 3 shots, 0.05 apart.
        prefab.burst = 3;
        prefab.rateOfBurst = 0.05f;
        Gun twin = GunPrefab(2, Bullet("Twin Bullet"), "Twin");
        // The twin fires from each ShootPosition it finds. The second muzzle sits 0.1 to the side
        // of the first.
        twin.lookForMultipleBaseBarrels = true;
        Child("Muzzle 2", twin.transform, new Vector3(0.1f, 0f, 0.4f), typeof(ShootPosition));
        Player me = Armed(prefab);
        Gun gun = me.m_weaponHandler.rightWeapon.gun;

        // Holding for 25 frames in the starting mode; every mode's count is the drop in
        // gun.bullets from 30 minus the earlier counts.
        Press("Mouse0", 25);
        int auto = 30 - gun.bullets;
        // V switches the mode; the wait lets the switch settle.
        Press("V");
        Run("wait 10");
        Press("Mouse0");
        Run("wait 10");
        // E.g. 30 − 5 − 22 = 3 for the burst.
        int burst = 30 - auto - gun.bullets;
        // V switches again, and holding 25 frames now fires once.
        Press("V");
        Press("Mouse0", 25);
        int single = 30 - auto - burst - gun.bullets;

        // After two switches the slot's mode reads 0 and the HUD text shows "SINGLE".
        Assert.Equal(0, me.m_inventory.GetWeaponFireMode(Pickup.EquipSlots.WeaponSlot01));
        Assert.Equal("SINGLE", GetField<TMPro.TextMeshProUGUI>(InventoryUI.instance.GetComponent<GameUIHandler>(), "m_FireModeText").text);
        // The twin comes with 10 rounds of its ammo, item 102.
        LootPack((2, 1), (102, 10));
        Press("Alpha2");
        Run("wait 10");
        Press("Mouse0");

        Assert.Equal(new[] { 5, 3, 1 }, new[] { auto, burst, single });
        // One press from both barrels takes 2 rounds: 10 − 2 = 8.
        Assert.Equal(8, me.m_inventory.GetWeaponAmmo(Pickup.EquipSlots.WeaponSlot02));
        // Two twin projectiles, each with a batch size of 2.
        Assert.Equal(new[] { 2, 2 }, UnityEngine.Object.FindObjectsOfType<ProjectileHit>().Where(p => p.name == "Twin Bullet(Clone)").Select(p => p.bulletBatchSize));
        Assert.DoesNotContain("[Exception]", Log());
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void EmptyHandsPunchInTurnAndAMeleeWeaponSwingsIntoTheBodyAhead()
    {
        // A melee weapon with no Gun. Its grip lies 0.4 behind its origin, and the collider is
        // stretched to 1 unit along z as a blade.
        GameObject katana = Prefab("Katana", typeof(Pickup), typeof(Rigidbody), typeof(BoxCollider), typeof(DragHandler), typeof(HoldableObject), typeof(PID), typeof(TABGWeapon), typeof(MeleeWeapon), typeof(Weapon));
        Child("Grip", katana.transform, new Vector3(0f, 0f, -0.4f), typeof(RightHandPos));
        katana.GetComponent<MeleeWeapon>().damageOnHit = 60f;
        Item(3, katana, Pickup.WeaponType.Weapon).GetComponent<BoxCollider>().size = new Vector3(0.05f, 0.05f, 1f);
        Player me = InMatch();
        // The server hands the katana, item 3, straight to the player under network index 1.
        PickedUp(1, 3, 1);
        Run("wait 10");
        // The enemy stands 2 units ahead.
        Player them = Joins(5, new Vector3(0f, 151f, 2f));

        // The swing deals 60 × 0.65 = 39, leaving 61.
        Press("Mouse0");
        Run("wait 5");
        float afterSwing = them.m_playerDeath.health;
        // X empties the hands, so the next press punches.
        Press("X");
        // The button is held for one frame, with no trailing wait.
        Run("key Mouse0 down", "wait 1", "key Mouse0 up");
        // Brings the enemy to 1 unit ahead while the punch's frames run.
        Stands(5, new Vector3(0f, 151f, 1f));
        Run("wait 5");
        float afterPunch = them.m_playerDeath.health;

        Assert.Equal(100f - 60f * 0.65f, afterSwing, 3);
        // The punch deals 40 × 0.65 = 26, so 61 − 26 = 35.
        Assert.Equal(afterSwing - 40f * 0.65f, afterPunch, 3);
        Assert.DoesNotContain("[Exception]", Log());
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void ReloadFillsTheMagazineFromTheBackpackAfterHalfTheReloadTimeAndShotsWaitForIt()
    {
        Gun prefab = GunPrefab(1, Bullet());
        prefab.reloadTime = 1f;
        // 70 rounds in all: 30 in the magazine and 40 in the backpack.
        Player me = Armed(prefab, 40);
        // Holding 25 frames fires 5, leaving 25.
        Press("Mouse0", 25);
        Gun gun = me.m_weaponHandler.rightWeapon.gun;
        List<int[]> reloads = new List<int[]>();
        // The handler is attached after the shots, so it records only the coming reload.
        me.m_weaponHandler.ReloadAction += (before, size, dual) => reloads.Add(new[] { before, size });

        Press("R");
        // A shot pressed during the reload must not fire; during still reads 25.
        Press("Mouse0");
        Run("wait 20");
        int during = gun.bullets;
        // Ten more frames complete the reload to 30.
        Run("wait 10");

        Assert.Equal(25, during);
        Assert.Equal(30, gun.bullets);
        Assert.Equal(30, me.m_inventory.GetWeaponAmmo(Pickup.EquipSlots.WeaponSlot01));
        // The reload took 5 from the backpack: 40 − 5 = 35.
        Assert.Equal(35, me.m_inventory.HowManyExistsInInventoryOfType(101));
        // Exactly one reload, from 25 to a magazine of 30.
        Assert.Equal(new[] { 25, 30 }, reloads.Single());
        Assert.DoesNotContain("[Exception]", Log());
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void AimingDownSightsMovesTheCameraToTheSightWithTheWeaponsViewAndScopeModel()
    {
        Gun prefab = GunPrefab(1, Bullet());
        // The weapon's aiming field of view is 40.
        prefab.GetComponent<Weapon>().ADSFOV = 40f;
        // The sight point sits 0.1 above the gun's origin.
        Child("ADS", prefab.transform, new Vector3(0f, 0.1f, 0f), typeof(ADS));
        ScopeModelSwitcher scope = Child("Scope", prefab.transform, typeof(ScopeModelSwitcher)).GetComponent<ScopeModelSwitcher>();
        // The lens shows while aiming and the cap while not.
        scope.onModel = Child("Lens", scope.transform);
        scope.offModel = Child("Cap", scope.transform);
        Player me = InMatch();
        // Aiming with empty hands leaves the camera at its rest position, which the zero check
        // confirms.
        Run("button 1 down", "wait 40");
        Vector3 emptyHanded = me.m_playerCamera.transform.localPosition;
        Run("button 1 up", "wait 1");
        // The gun, item 1, and 30 rounds of ammo 101 arrive only after the empty-handed aim.
        LootPack((1, 1), (101, 30));
        Run("wait 60");
        Gun gun = me.m_weaponHandler.rightWeapon.gun;
        List<bool> events = new List<bool>();
        gun.startADSEvent.AddListener(() => events.Add(true));
        gun.stopADSEvent.AddListener(() => events.Add(false));
        Camera camera = me.m_playerCamera.GetComponent<Camera>();
        // The world layers must stay in the camera's culling mask both while aiming and after.
        int world = LayerMask.GetMask("Default", "Map", "Terrain");

        Run("button 1 down", "wait 40");

        Assert.Equal(world, camera.cullingMask & world);
        Assert.Equal(Vector3.zero, emptyHanded);
        Assert.Equal(40f, camera.fieldOfView, 1);
        Assert.True(gun.transform.Find("Scope/Lens").gameObject.activeSelf);
        Assert.False(gun.transform.Find("Scope/Cap").gameObject.activeSelf);

        Run("button 1 up", "wait 40");

        Assert.Equal(world, camera.cullingMask & world);
        // The field of view returns to 60 after release.
        Assert.Equal(60f, camera.fieldOfView, 1);
        Assert.False(gun.transform.Find("Scope/Lens").gameObject.activeSelf);
        Assert.Equal(new[] { true, false }, events);
        // Two sounds in all from the two listed event paths across entering and leaving the aim.
        Assert.Equal(2, RuntimeManager.PlayedOneShots.Count(o => o.Path == "{6c05016f-40ad-4438-b350-3f8232d61858}" || o.Path == "{9372c24b-05a0-4f45-9fcc-c3e2f158bb83}"));
        Assert.DoesNotContain("[Exception]", Log());
        ProgramTests.LeaveRun();
    }

    private static Pickup Attachment(int index, string name, TABGWeapon.AttatchSlot slot, params Type[] components)
    {
        // Every attachment has Pickup, Rigidbody and WeaponAttatchment, plus the given components,
        // and is listed as a WeaponAttatchment item.
        GameObject attachment = Prefab(name, new[] { typeof(Pickup), typeof(Rigidbody), typeof(WeaponAttatchment) }.Concat(components).ToArray());
        attachment.GetComponent<WeaponAttatchment>().m_attatchSlot = slot;
        return Item(index, attachment, Pickup.WeaponType.WeaponAttatchment);
    }

    [Fact]
    public void AttachmentsMountOnTheirSlotsAndChangeTheSightAndTheShot()
    {
        Gun prefab = GunPrefab(1, Bullet());
        Transform scopeMount = Child("Scope Mount", prefab.transform, new Vector3(0f, 0.1f, 0f)).transform;
        Transform barrelMount = Child("Barrel Mount", prefab.transform, new Vector3(0f, 0f, 0.4f)).transform;
        // The red-dot slot mounts on the scope mount and the barrel slot on the barrel mount.
        prefab.attatchments = new[] { new WeaponAttatchmentData(TABGWeapon.AttatchSlot.RedDotScope, new[] { scopeMount }), new WeaponAttatchmentData(TABGWeapon.AttatchSlot.BarrelAttatchment, new[] { barrelMount }) };
        // The iron sight is listed for removal when a scope is mounted.
        prefab.m_removeIfHasScope = new[] { Child("Iron Sight", prefab.transform) };
        Pickup redDot = Attachment(201, "Red Dot", TABGWeapon.AttatchSlot.RedDotScope);
        RedDot sight = Child("Sight", redDot.transform, typeof(ScopeADS), typeof(RedDot)).GetComponent<RedDot>();
        sight.FOV = 30f;
        // The sight is disabled on the prefab, leaving its enabling to the mounted clone.
        sight.enabled = false;
        sight.dot = Child("Dot", sight.transform);
        Pickup suppressor = Attachment(202, "Suppressor", TABGWeapon.AttatchSlot.BarrelAttatchment, typeof(AttachmentStats));
        // Doubles the shot's damage: 25 × 2 = 50.
        suppressor.GetComponent<AttachmentStats>().damageMultiplier = 2f;
        // Projectiles should leave from this point, 0.2 ahead of the suppressor.
        Child("Barrel End", suppressor.transform, new Vector3(0f, 0f, 0.2f), typeof(AttachmentShootPosition));
        Player me = Armed(prefab);
        LootPack((201, 1), (202, 1));

        // Tab opens the inventory. Slot 0 (the red dot) is dragged onto the weapon slot by
        // pressing button 0 over the slot and releasing it over the weapon.
        Press("Tab");
        ItemSlot[] slots = InventoryUI.instance.GetComponentInChildren<ItemSlots>().slots;
        Hover(slots[0]);
        Run("button 0 down", "wait 1");
        Hover(InventoryUI.instance.GetComponentInChildren<InventoryUIManager>().WeaponSlot01);
        Run("wait 1", "button 0 up", "wait 1");
        Press("Tab");
        // A right click on slot 1 while the inventory is closed mounts nothing.
        Hover(slots[1]);
        Press("Mouse1");
        Pickup mountedWhileClosed = me.m_inventory.WeaponSlot01.MuzzleAttatchment;
        Press("Tab");
        Hover(slots[1]);
        // The same click with the inventory open mounts the suppressor.
        Press("Mouse1");
        Press("Tab");
        Run("wait 20");
        Gun gun = me.m_weaponHandler.rightWeapon.gun;
        List<Vector3> spawned = new List<Vector3>();
        // Records each projectile's offset from the suppressor's end; a zero offset means the shot
        // starts there.
        gun.SpawnProjectileAction += bullet => spawned.Add(bullet.transform.position - gun.transform.Find("Barrel Mount/Suppressor(Clone)/Barrel End").position);
        Player them = Joins(5, new Vector3(0f, 151f, 10f));
        Press("Mouse0");
        Run("wait 3");

        Assert.Same(redDot, me.m_inventory.WeaponSlot01.ScopeAttatchment);
        Assert.Null(mountedWhileClosed);
        Assert.Equal("Red Dot(Clone)", gun.transform.Find("Scope Mount").GetChild(0).name);
        Assert.Equal(30f, me.m_weaponHandler.ADSFOV);
        Assert.True(gun.GetComponentInChildren<RedDot>().dot.activeSelf);
        Assert.False(gun.transform.Find("Iron Sight").gameObject.activeSelf);
        Assert.Equal(Vector3.zero, spawned.Single());
        // 50 × 0.65 = 32.5, leaving 67.5.
        Assert.Equal(100f - 50f * 0.65f, them.m_playerDeath.health, 3);
        Assert.DoesNotContain("[Exception]", Log());
        ProgramTests.LeaveRun();
    }

    private static T Surface<T>(string name, Vector3 position) where T : Component
    {
        // The root carries the animation, a wobble child and the hit surface. The surface is 4 by
        // 4 and 0.2 thick along z, so it faces shots along z.
        GameObject root = new GameObject(name, typeof(CurveAnimation));
        root.transform.position = position;
        Child("Wobble", root.transform, typeof(ShieldWobble));
        GameObject surface = Child("Surface", root.transform, typeof(BoxCollider), typeof(T));
        surface.GetComponent<BoxCollider>().size = new Vector3(4f, 4f, 0.2f);
        return surface.GetComponent<T>();
    }

    [Fact]
    public void SpecialSurfacesAbsorbSlowPierceOrPushTheProjectilesThatHitThem()
    {
        Player me = Armed(GunPrefab(1, Bullet()));
        ProjectileHitSurfaceShield shield = Surface<ProjectileHitSurfaceShield>("Shield", new Vector3(0f, 151f, 5f));
        // 30 health absorbs one 16.25 shot, leaving 13.75. The second shot breaks it exactly once.
        shield.health = 30f;
        int breaks = 0;
        shield.breakEvent = new UnityEngine.Events.UnityEvent();
        shield.breakEvent.AddListener(() => breaks++);

        Press("Mouse0");
        // Read right after the press's two frames, before the second shot.
        float shieldLeft = shield.GetCurrentHealth();
        Run("wait 10");
        Press("Mouse0");
        Run("wait 10");
        // The whole shield root is removed before the wallbang surface takes the same place.
        UnityEngine.Object.Destroy(shield.transform.parent.gameObject);
        GameObject wall = Surface<ProjectileHitWallbang>("Wall", new Vector3(0f, 151f, 5f)).gameObject;
        // The wallbang surface is put on the Map layer.
        wall.layer = LayerMask.NameToLayer("Map");
        Damagable dummy = new GameObject("Dummy", typeof(BoxCollider)).AddComponent<Damagable>();
        Run("wait 50");
        // The dummy goes 8 units along the camera's view, behind the wall at z 5.
        dummy.transform.position = me.m_playerCamera.transform.position + me.m_playerCamera.transform.forward * 8f;
        Press("Mouse0");
        Run("wait 5");
        // A pierced shot takes 12.5 from the dummy's 100.
        float pierced = dummy.CurrentHealth;
        UnityEngine.Object.Destroy(wall.transform.parent.gameObject);
        Surface<ProjectileHitSurfaceSlow>("Slow Field", new Vector3(0f, 151f, 5f));
        Run("wait 50");
        Press("Mouse0");
        Run("wait 2");
        // Exactly one projectile may lie short of z 10, and that one is the slowed bullet.
        Transform slowed = UnityEngine.Object.FindObjectsOfType<ProjectileHit>().Select(b => b.transform).Single(b => b.position.z < 10f);
        Vector3 slowedAt = slowed.position;
        Run("wait 10");
        Vector3 slowedLater = slowed.position;

        Assert.Equal(30f - 25f * 0.65f, shieldLeft, 3);
        Assert.Equal(1, breaks);
        Assert.InRange(slowedAt.z, 4.5f, 5f);
        // Over the next 10 frames it moves only 0.05 to 0.2 along z.
        Assert.InRange(slowedLater.z - slowedAt.z, 0.05f, 0.2f);
        Assert.Equal(100f - 12.5f, pierced, 3);
        Assert.DoesNotContain("[Exception]", Log());
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void HitEffectsBounceOrTeleportAndTheTrailEndsWhereTheProjectileHit()
    {
        GameObject tracer = Bullet("Tracer");
        BulletTrail fade = Child("Trail", tracer.transform, typeof(TrailRenderer), typeof(UnparentAndFollow), typeof(BulletTrail)).GetComponent<BulletTrail>();
        // Constant curves give a width of 0.1 and a time of 1 for any damage from 0 to 100. The
        // fade curve runs from 1 to 0.
        fade.damageToWidthCurve = AnimationCurve.Constant(0f, 100f, 0.1f);
        fade.damageToTimeCurve = AnimationCurve.Constant(0f, 100f, 1f);
        fade.curve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
        GameObject bouncy = Bullet("Bouncy");
        bouncy.AddComponent<ProjectileBounce>();
        GameObject teleport = Bullet("Teleport");
        teleport.AddComponent<ProjectileHitTeleport>();
        GunPrefab(2, bouncy, "Bouncer");
        // The pistol is one-handed and fires the teleporting projectile.
        GunPrefab(3, teleport, "Pistol").GetComponent<Pickup>().OneHanded = true;
        Player me = Armed(GunPrefab(1, tracer));
        LootPack((2, 1), (102, 30), (3, 1), (103, 30));
        // The wall's near face is at z 4.9.
        Wall(new Vector3(0f, 151f, 5f));

        Press("Alpha1");
        Run("wait 10");
        Press("Mouse0");
        Run("wait 5");
        // The trail left behind after its projectile hit. Its width has begun to fade from 0.1, so
        // it is checked between 0.08 and 0.1.
        TrailRenderer trailLeft = UnityEngine.Object.FindObjectOfType<TrailRenderer>();
        float width = trailLeft.widthMultiplier;
        Press("Alpha2");
        Run("wait 60");
        Press("Mouse0");
        Run("wait 5");
        GameObject bounced = GameObject.Find("Bouncy(Clone)");
        Press("Alpha3");
        Run("wait 60");
        Press("Mouse0");
        Run("wait 10");

        // The trail ends at the wall's face, z 4.9.
        Assert.Equal(4.9f, trailLeft.transform.position.z, 3);
        Assert.InRange(width, 0.08f, 0.1f);
        // The bounced projectile travels back toward the player from in front of the wall.
        Assert.True(bounced.GetComponent<MoveTransform>().velocity.z < 0f && bounced.transform.position.z < 4.9f);
        // After the teleport shot the player's hip lies between z 3.5 and 4.9, short of the wall.
        Assert.InRange(me.Hip.transform.position.z, 3.5f, 4.9f);
        Assert.DoesNotContain("[Exception]", Log());
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void AThrownGrenadeFliesItsArcLandsAndExplodesWithFalloffDamageAndForce()
    {
        GameObject grenade = Prefab("Grenade", typeof(Rigidbody), typeof(Grenade), typeof(CountEvent), typeof(Explosion));
        Item(5, grenade, Pickup.WeaponType.Grenade);
        CountEvent fuse = grenade.GetComponent<CountEvent>();
        // The prefab's fuse is disabled, while playOnStart and the 1.5 count carry over to each
        // clone.
        fuse.enabled = false;
        fuse.playOnStart = true;
        fuse.secondsToCount = 1.5f;
        Explosion blast = grenade.GetComponent<Explosion>();
        blast.damage = 50f;
        blast.force = 100f;
        Player me = InMatch();
        LootPack((5, 2));
        // Each thrown clone's fuse is wired to its own explosion at the moment of throwing.
        me.ThrowGrenadeAction += thrown => thrown.GetComponent<CountEvent>().countEvent.AddListener(thrown.GetComponent<Explosion>().Explode);

        Press("G");
        // G shows the throw preview at once.
        Assert.NotNull(me.m_weaponHandler.m_throwingObjectPreview);
        Run("wait 150");
        Press("Mouse0");
        Run("wait 15");
        // The throw request's data under key 17 is echoed back as the server's throw event: its
        // first byte, a fresh network index, the 32 bytes after the first and false.
        byte[] request = Sent((byte)TABG_SubOpCodes.RequestThrow, 17);
        NetworkTests.ServerSends(EventCode.PLAYER_ITEM_THROW, w =>
        {
            w.Write(request[0]);
            w.Write(++s_networkIndex);
            w.Write(request, 1, 32);
            w.Write(false);
        });
        Run("wait 40");
        GameObject thrown = GameObject.Find("Grenade(Clone)");
        Vector3 landed = thrown.transform.position;
        // Dummies 1 and 4 units to either side, 0.5 up, and one 6 units along z.
        Damagable near = Dummy(landed + new Vector3(1f, 0.5f, 0f));
        Damagable far = Dummy(landed + new Vector3(-4f, 0.5f, 0f));
        Damagable outside = Dummy(landed + new Vector3(0f, 0.5f, 6f));
        // Falloff is (5 − d) / 5. Near: d = √1.25 ≈ 1.118 gives about 0.776, so about 61.2 health
        // is left and a push of about 77.6. Far: d ≈ 4.031 gives about 0.194. The outside dummy, d
        // ≈ 6.02, is beyond 5 and stays at 100.
        float nearFalloff = (5f - Vector3.Distance(landed, near.transform.position)) / 5f;
        float farFalloff = (5f - Vector3.Distance(landed, far.transform.position)) / 5f;
        Run("wait 50");

        Assert.True(landed.z > 5f);
        // The grenade rests on the ground's top at y 150.
        Assert.Equal(150f, landed.y, 3);
        // One of the two grenades remains.
        Assert.Equal(1, me.m_inventory.GrenadeSlots[0].Quantity);
        Assert.Equal(100f - 50f * nearFalloff, near.CurrentHealth, 3);
        Assert.Equal(100f - 50f * farFalloff, far.CurrentHealth, 3);
        Assert.Equal(100f, outside.CurrentHealth);
        Vector3 pushNear = near.GetComponent<Rigidbody>().velocity;
        Vector3 pushFar = far.GetComponent<Rigidbody>().velocity;
        Assert.Equal(100f * nearFalloff, pushNear.magnitude, 2);
        Assert.Equal(100f * farFalloff, pushFar.magnitude, 2);
        // Each push points away from the landing point along x.
        Assert.True(pushNear.x > 0f && pushFar.x < 0f);
        Assert.DoesNotContain("[Exception]", Log());
        ProgramTests.LeaveRun();
    }

    private static Damagable Dummy(Vector3 position)
    {
        Damagable dummy = new GameObject("Dummy", typeof(Rigidbody), typeof(BoxCollider)).AddComponent<Damagable>();
        // Marked as the body's main damagable; without gravity it stays where it is placed.
        dummy.isMainDamagableOnBody = true;
        dummy.GetComponent<Rigidbody>().useGravity = false;
        dummy.GetComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
        dummy.transform.position = position;
        return dummy;
    }

    [Fact]
    public void ProjectilesPierceWhenKeptSkipIgnoredRootsDealDamageOnlyWhenOwnedAndHealWithAHealingShare()
    {
        GameObject bullet = Bullet();
        GameObject piercing = Prefab("Piercing", typeof(MoveTransform), typeof(RaycastAllTrail), typeof(ProjectileHit));
        piercing.GetComponent<MoveTransform>().gravity = 0f;
        piercing.GetComponent<ProjectileHit>().destroyOnHit = false;
        InMatch();
        // Integer division pairs the dummies: i 0 and 1 at x 0, 2 and 3 at x 3, 4 and 5 at x 6, 6
        // and 7 at x 9. Odd i stands at z 5 and even i at z 3.
        Damagable[] row = Enumerable.Range(0, 8).Select(i => Dummy(new Vector3(i / 2 * 3f, 160f, 3f + i % 2 * 2f))).ToArray();
        Player them = Joins(5, new Vector3(12f, 151f, 3f));
        // A damage event between enemy 5 and the local player. The heal assertion below starts
        // from 50 health.
        NetworkTests.ServerSends(EventCode.PLAYER_DAMAGE, w =>
        {
            w.Write(new byte[] { 5, PhotonServerHandler.instance.LocalPlayer.PlayerIndex });
            w.Write(50f);
            w.Write(new byte[] { 0, 0, 0, 127 });
        });

        ProjectileHit Fired(GameObject projectile, Vector3 from)
        {
            ProjectileHit fired = UnityEngine.Object.Instantiate(projectile, from, Quaternion.identity).GetComponent<ProjectileHit>();
            // Owned projectiles deal damage; the fourth shot's owner flag is cleared again.
            fired.SetOwnership(true);
            return fired;
        }
        // It stops at row[0], 75, and leaves row[1] at 100.
        Fired(bullet, new Vector3(0f, 160f, 0f));
        // The piercing shot keeps going and hits both row[6] and row[7].
        Fired(piercing, new Vector3(9f, 160f, 0f));
        // It passes the ignored row[2] and hits row[3] behind it.
        Fired(bullet, new Vector3(3f, 160f, 0f)).AddIgnoredRoot(row[2].transform);
        Fired(bullet, new Vector3(6f, 160f, 0f)).SetOwnership(false);
        // Fired 2 units behind the enemy's torso; its 25 damage heals the shooter at half: 50 +
        // 12.5 = 62.5.
        Fired(bullet, them.m_torso.transform.position - new Vector3(0f, 0f, 2f)).healingMultiplier = 0.5f;
        Run("wait 3");

        Assert.Equal(new[] { 75f, 100f, 100f, 75f, 100f, 100f, 75f, 75f }, row.Select(d => d.CurrentHealth));
        // The new health is the float at byte 1 of the health request.
        Assert.Equal(50f + 25f * 0.5f, BitConverter.ToSingle(Sent((byte)RpcCode.RequestNewHealth, 18), 1), 3);
        Assert.DoesNotContain("[Exception]", Log());
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void TheGrenadeKeyCyclesFilledGrenadeSlotsAndHoldingItOpensTheWheelOfGrenadeTypes()
    {
        // Five grenade types, items 5 to 9.
        for (int i = 5; i < 10; i++)
        {
            Item(i, Prefab("Grenade " + i), Pickup.WeaponType.Grenade);
        }
        Player me = InMatch();
        LootPack((5, 1), (6, 1), (7, 1), (8, 2), (9, 1));
        GrenadeWheel wheel = InventoryUI.instance.GetComponentInChildren<GrenadeWheel>();
        List<int> selected = new List<int>();

        for (int i = 0; i < 3; i++)
        {
            // Each tap of G selects the next filled grenade slot: 0, 1 and then 2.
            Press("G");
            selected.Add(me.m_inventory.CurrentlySelectedGrenadeSlot);
        }
        // A tap leaves the wheel hidden.
        float tapped = wheel.GetComponent<CanvasGroup>().alpha;
        // Holding G for 30 frames opens the wheel, which sets the sensitivity multiplier to 0.
        Run("key G down", "wait 30");
        float sensitivity = GrenadeWheel.sensitivityMultiplier;

        Assert.Equal(new[] { 0, 1, 2 }, selected);
        Assert.Equal(Pickup.EquipSlots.ThrowableSlot, me.m_weaponHandler.CurrentWeapon);
        Assert.True(tapped < 0.01f);
        Assert.Equal(0f, sensitivity);
        Assert.True(wheel.GetComponent<CanvasGroup>().alpha > 0.99f && wheel.GetComponent<CanvasGroup>().blocksRaycasts);
        // Two wheel segments, at 0 and 180 degrees, each filled to half.
        Assert.Equal(new[] { 0f, 180f }, wheel.wheelParent.GetComponentsInChildren<UnityEngine.UI.Image>().Select(s => Mathf.Round(s.transform.localEulerAngles.z)));
        Assert.All(wheel.wheelParent.GetComponentsInChildren<UnityEngine.UI.Image>(), s => Assert.Equal(0.5f, s.fillAmount));
        Run("key G up", "wait 30");
        Assert.True(wheel.GetComponent<CanvasGroup>().alpha < 0.01f);
        // Closing the wheel hides it again and restores the sensitivity to 1.
        Assert.Equal(1f, GrenadeWheel.sensitivityMultiplier);
        Assert.DoesNotContain("[Exception]", Log());
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void AlternateFireChargesWhileHeldCastsAndWaitsForItsCooldown()
    {
        Gun prefab = GunPrefab(1, Bullet(), "Staff");
        // A two-second cooldown on the alternate fire.
        prefab.gameObject.AddComponent<WeaponAltFire>().cooldown = 2f;
        // One charge event: it needs at least half a charge and calls 5 times per full charge,
        // with no interval.
        prefab.gameObject.AddComponent<ChargeUpEvent>().events = new[] { new ChargeUpEventInstance { eventToCall = new UnityEngine.Events.UnityEvent(), minCharge = 0.5f, callsPerCharge = 5f, interval = 0f } };
        Player me = Armed(prefab);
        GameObject held = me.m_weaponHandler.rightWeapon.gameObject;
        ChargeUpEvent charge = held.GetComponent<ChargeUpEvent>();
        // The click starts both the charge and the casting ring; the release fires the charge.
        held.GetComponent<WeaponAltFire>().clickEvent.AddListener(charge.StartCharge);
        CastingTimer timer = me.GetComponentInChildren<CastingTimer>();
        held.GetComponent<WeaponAltFire>().clickEvent.AddListener(() => timer.ShowCounter(Color.white, 1f, true));
        held.GetComponent<WeaponAltFire>().releaseEvent.AddListener(charge.Release);
        int calls = 0;
        charge.events[0].eventToCall.AddListener(() => calls++);

        Run("button 1 down", "wait 30");
        // After 30 frames of holding, the ring is checked between 0.55 and 0.65.
        float ring = timer.ring.fillAmount;
        // The primary button during the charge fires nothing, so the magazine stays at 30.
        Press("Mouse0");
        Run("button 1 up", "wait 5");
        int castCalls = calls;
        // A second 30-frame hold falls inside the cooldown and adds no calls.
        Press("Mouse1", 30);
        Run("wait 5");

        Assert.InRange(ring, 0.55f, 0.65f);
        Assert.Equal(30, me.m_weaponHandler.rightWeapon.gun.bullets);
        // Releasing the charge gives 1 + 3 = 4 calls.
        Assert.Equal(1 + 3, castCalls);
        Assert.Equal(castCalls, calls);
        Assert.DoesNotContain("[Exception]", Log());
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void AMarkerCallsTheAirStrikeAVolleyLooseItsArrowsAndATaserBlastStunsTheBody()
    {
        GameObject strike = Prefab("Air Strike", typeof(Curse), typeof(PlayerPlaceMarkerEvent), typeof(ProjectileSyncWatcher), typeof(SpawnAirStrike));
        Child("Spawner", strike.transform, typeof(SpawnObject)).GetComponent<SpawnObject>().objectToSpawn = Prefab("Strike");
        // Item 300 is a blessing pickup whose blessing is the air-strike curse.
        Item(300, Prefab("Strike Blessing", typeof(BlessingPickup)), Pickup.WeaponType.Blessing).GetComponent<BlessingPickup>().currentBlessing = strike.GetComponent<Curse>();
        VolleyGrenade volley = Prefab("Volley", typeof(VolleyGrenade)).GetComponent<VolleyGrenade>();
        volley.move = volley.transform;
        volley.scaler1 = Child("Scaler", volley.transform, typeof(PhysicsScaler)).GetComponent<PhysicsScaler>();
        volley.arrowMoveCurve = AnimationCurve.Linear(0f, 0f, 0.1f, 1f);
        GameObject arrow = Child("Arrow", volley.scaler1.transform, typeof(MoveTransform), typeof(RaycastTrail), typeof(ProjectileHit));
        // The arrow starts with movement and raycasting off; the volley sets it flying.
        arrow.GetComponent<MoveTransform>().enabled = false;
        arrow.GetComponent<RaycastTrail>().enabled = false;
        Explosion taser = Prefab("Taser Grenade", typeof(Explosion), typeof(Taser)).GetComponent<Explosion>();
        // The taser explodes by itself and deals no damage.
        taser.auto = true;
        taser.damage = 0f;
        Player me = InMatch();
        LootPack((300, 1));
        // The blessing event gives the local player blessing 300 in the first of three places; the
        // other two hold −1.
        NetworkTests.ServerSends(EventCode.BLESSING, w =>
        {
            w.Write(PhotonServerHandler.instance.LocalPlayer.PlayerIndex);
            w.Write(new[] { 300, -1, -1 }.SelectMany(BitConverter.GetBytes).ToArray());
        });
        Player them = Joins(5, new Vector3(20f, 151f, 0f));

        // M opens the map, the mouse moves to 50, 20, the click places the marker, and M closes
        // the map.
        Press("M");
        Run("mouse 50 20");
        Press("Mouse0");
        Press("M");
        // The marker's sync data is echoed back as the server's projectile event.
        byte[] sync = Sent((byte)RpcCode.ProjectileSyncEvent, 18);
        NetworkTests.ServerSends(EventCode.PROJECTILE, w => w.Write(sync));
        GameObject spawned = GameObject.Find("Strike(Clone)");
        // A volley placed at (−20, 160, 0).
        MoveTransform flying = UnityEngine.Object.Instantiate(volley.gameObject, new Vector3(-20f, 160f, 0f), Quaternion.identity).GetComponentInChildren<MoveTransform>();
        // The taser goes off one unit beside the enemy's torso.
        UnityEngine.Object.Instantiate(taser.gameObject, them.m_torso.transform.position + Vector3.right, Quaternion.identity);
        Run("wait 200");

        Assert.Equal("Air Strike(Clone)", me.curseHandler.currentBlessings[0].name);
        // Floats at bytes 9, 13 and 17 give the marked point, (50, 150, 20).
        Assert.Equal(new Vector3(50f, 150f, 20f), new Vector3(BitConverter.ToSingle(sync, 9), BitConverter.ToSingle(sync, 13), BitConverter.ToSingle(sync, 17)));
        Assert.NotNull(spawned);
        Assert.Equal(new Vector3(50f, 150f, 20f), spawned.transform.position);
        // After 200 frames the arrow moves and has climbed above y 250.
        Assert.True(flying.enabled && flying.transform.position.y > 250f);
        // The taser blast has set the enemy's ragdoll to fall.
        Assert.True(them.GetComponent<RagdollHandler>().timeToFall > 0f);
        Assert.DoesNotContain("[Exception]", Log());
        ProgramTests.LeaveRun();
    }
}
