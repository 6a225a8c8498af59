/*
 * Tests inventory and loot behaviour end to end. LocalPlayer builds a player piece by piece with
 * an inventory screen prefab, stocked through Item into the loot database the constructor
 * registers. Other tests enter a match through WeaponTests.InMatch, with items from LevelItem.
 * They drive the client with scripted input and NetworkTests.ServerSends messages, and read its
 * requests back with WeaponTests.Sent. Fill puts placeholders into unset serialized references so
 * components can start. Tests that enter a match end with ProgramTests.LeaveRun.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FMODUnity;
using Landfall.TABG.UI;
using TABG;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class InventoryTests : EngineTest
{
    /// <summary>
    /// Inactive holder for every prefab the tests build; while it is inactive, components under it
    /// do not start, and only copies made from them run.
    /// </summary>
    private readonly Transform m_prefabs;

    /// <summary>
    /// Loot entries by item index; the constructor hands this dictionary to the database, and Item
    /// adds entries to it.
    /// </summary>
    private readonly Dictionary<int, PickupDataEntry> m_items = new Dictionary<int, PickupDataEntry>();

    public InventoryTests()
    {
        OfflineMatchRoots();
        RuntimeManager.PlayedOneShots.Clear();
        // usingInterface is static, so it is reset here before each test instead of carrying over
        // from the last one.
        Player.usingInterface = false;
        m_prefabs = new GameObject("Prefabs").transform;
        m_prefabs.gameObject.SetActive(false);
        LootDatabase database = ScriptableObject.CreateInstance<LootDatabase>();
        // m_items is private on LootDatabase, so it is set by reflection; the database is then
        // registered under the resource name "LootDatabase".
        SetField(database, "m_items", m_items);
        Resources.Register("LootDatabase", database);
        InScene<HaxInput>();
    }

    /// <summary>The scene's object of that class, made if the match scene does not carry it.</summary>
    private static T InScene<T>() where T : Component
    {
        // FindObjectOfType skips inactive objects, so an instance among the inactive prefabs does
        // not count.
        return Object.FindObjectOfType<T>() ?? Make<T>();
    }

    /// <summary>Gives each unset serialized reference a placeholder child, as the start does for missing art.</summary>
    private static void Fill(Component target, int depth = 3)
    {
        foreach (FieldInfo field in Serialization.SerializedFields(target.GetType()))
        {
            Type type = field.FieldType;
            // Only fields declared in the game's assembly, the one holding Player, are filled.
            // Pickup fields and fields already set are left alone. The cast to Object compared
            // with != uses Unity's equality, so a destroyed reference counts as unset.
            if (field.DeclaringType.Assembly != typeof(Player).Assembly || type == typeof(Pickup) || field.GetValue(target) as Object != null)
            {
                continue;
            }
            if (type == typeof(GameObject) || type == typeof(Transform))
            {
                // The placeholder child is named after the field; a Transform field gets the
                // child's transform, a GameObject field the child itself.
                GameObject child = Child(field.Name, target.transform);
                field.SetValue(target, type == typeof(Transform) ? (object)child.transform : child);
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                // Each ScriptableObject field gets its own fresh instance of the declared type.
                field.SetValue(target, ScriptableObject.CreateInstance(type));
            }
            else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && depth > 0)
            {
                // A concrete component field gets a child with that component, filled in turn with
                // one less depth. From the default of 3, components are made three levels deep. At
                // depth 0 only GameObject, Transform and ScriptableObject fields are filled, so
                // components that refer to each other stop nesting.
                Component component = Child(field.Name, target.transform).AddComponent(type);
                Fill(component, depth - 1);
                field.SetValue(target, component);
            }
        }
    }

    /// <summary>A loot database item: a prefab with a Pickup and a body, registered under its index.</summary>
    private Pickup Item(int index, string name, Pickup.WeaponType type, int quantity = 1)
    {
        // The prefab goes under the inactive holder, so its Pickup does not start; the 0.3 m box
        // and the body let copies lie in the world.
        GameObject prefab = Child(name, m_prefabs);
        prefab.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
        prefab.AddComponent<Rigidbody>();
        Pickup pickup = prefab.AddComponent<Pickup>();
        pickup.m_itemIndex = index;
        pickup.itemName = name;
        pickup.weaponType = type;
        pickup.m_quanitity = quantity;
        // Registering under the index is what lets the database hand out this prefab for the item;
        // a repeated index replaces the earlier entry.
        m_items[index] = new PickupDataEntry { prefab = prefab };
        return pickup;
    }

    /// <summary>A copy of the item lying in the world.</summary>
    private static Pickup OnGround(Pickup item, Vector3 position, int quantity = 1)
    {
        // Instantiate with a position and rotation puts the copy at the scene root, so unlike the
        // prefab it is active; the kinematic body keeps it where it is placed.
        Pickup pickup = Object.Instantiate(item, position, Quaternion.identity);
        pickup.m_quanitity = quantity;
        pickup.GetComponent<Rigidbody>().isKinematic = true;
        return pickup;
    }

    /// <summary>The local player as its prefab holds it, with the inventory screen it spawns.</summary>
    private Player LocalPlayer()
    {
        // The whole player hierarchy is built between BeginBuild and EndBuild.
        Engine.BeginBuild();
        GameObject root = new GameObject("Player");
        root.AddComponent<HasControl>();
        Player player = root.AddComponent<Player>();
        InteractionHandler interaction = root.AddComponent<InteractionHandler>();
        root.AddComponent<WeaponHandler>();
        root.AddComponent<Holding>();
        root.AddComponent<Sitting>();
        root.AddComponent<PlayerDeath>();
        root.AddComponent<Healing>();
        root.AddComponent<CurseHandler>();
        root.AddComponent<Strength>();
        root.AddComponent<RagdollHandler>();
        root.AddComponent<Resurection>();
        root.AddComponent<AltarReviveHandler>();
        root.AddComponent<DefuseBombBehaviour>();
        // The yaw body sits at eye height 1.6 with the pitch body under it and the camera under
        // that, so mouse yaw and pitch both turn the camera.
        Transform yaw = Add<RotateByMouseInput>("Yaw", root.transform, new Vector3(0f, 1.6f, 0f)).transform;
        Transform pitch = Add<MouseYLook>("Pitch", yaw).transform;
        pitch.gameObject.AddComponent<CameraMovement>();
        GameObject camera = Child("Camera", pitch);
        camera.AddComponent<Camera>();
        camera.AddComponent<PlayerCamera>();
        camera.AddComponent<StudioListener>();
        camera.AddComponent<Blur>();
        Add<Head>("Head", root.transform, new Vector3(0f, 1.6f, 0f));
        Child("TabsUnit", root.transform);
        Add<Camera>("CharacterCamera", root.transform, new Vector3(0f, 1f, 2f)).gameObject.AddComponent<UICharacterCamera>();
        Add<Hip>("Hip", root.transform, new Vector3(0f, 1f, 0f)).gameObject.AddComponent<Rigidbody>().isKinematic = true;
        Add<Torso>("Torso", root.transform, new Vector3(0f, 1.3f, 0f)).gameObject.AddComponent<Rigidbody>().isKinematic = true;
        // Both hands get the same parts: a kinematic body, PID, MeleeWeapon and a Grip child.
        foreach (GameObject hand in new[] { Add<HandRight>("HandRight", root.transform, new Vector3(0.3f, 1.2f, 0.2f)).gameObject, Add<HandLeft>("HandLeft", root.transform, new Vector3(-0.3f, 1.2f, 0.2f)).gameObject })
        {
            hand.AddComponent<Rigidbody>().isKinematic = true;
            hand.AddComponent<PID>();
            hand.AddComponent<MeleeWeapon>();
            Child("Grip", hand.transform);
        }
        Add<HoldingBaseTransform>("HoldingBase", root.transform);
        Add<GrabbingBaseTransform>("GrabbingBase", root.transform);
        Add<RotationTarget>("RotationTarget", root.transform);
        PlayerLootArm arm = Add<PlayerLootArm>("LootArm", root.transform);
        arm.armObject = Child("Arm", arm.transform);
        arm.handTransform = Child("ArmHand", arm.transform).transform;
        // The arm object keeps its position relative to the separate hand transform.
        arm.armObject.AddComponent<KeepRelativePos>().target = arm.handTransform;
        // ~0 sets every bit, so the throwing mask takes in every layer.
        interaction.m_throwingMask = ~0;
        // The inventory screen prefab goes into a private field on Player, set by reflection.
        SetField(player, "m_inventoryPrefab", InventoryScreen());
        Engine.EndBuild();
        return player;
    }

    /// <summary>The inventory screen prefab: the HUD with the slots that the inventory draws into.</summary>
    private GameObject InventoryScreen()
    {
        // Built under the inactive holder as a prefab; the screen in use is a copy of it, which
        // Screen finds.
        GameObject screen = Child("InventoryUI", m_prefabs);
        screen.AddComponent<Canvas>();
        InventoryUI ui = screen.AddComponent<InventoryUI>();
        // characterRT is private on InventoryUI, so it is set by reflection, as are the other
        // private references below.
        SetField(ui, "characterRT", Add<RawImage>("CharacterRT", screen.transform).gameObject.AddComponent<InvetoryCharacterRT>());
        WeaponHUD weaponHUD = Add<WeaponHUD>("WeaponHUD", screen.transform);
        weaponHUD.weaponObjectPrefab = Add<WeaponHUDObject>("WeaponHUDObject", m_prefabs).gameObject;
        SetField(screen.AddComponent<Landfall.Network.GameUIHandler>(), "weaponHUD", weaponHUD);
        Add<ProgressBar>("ProgressBar", screen.transform);
        ui.inventoryObject = Child("Panel", screen.transform);
        // The panel starts hidden, as for a closed inventory.
        ui.inventoryObject.SetActive(false);
        InventoryUIManager manager = Add<InventoryUIManager>("Inventory", screen.transform);
        SetField(ui, "inventoryUIManager", manager);
        SetField(manager, "tooltip", Add<Image>("Tooltip", manager.transform).gameObject.AddComponent<InventoryTooltip>());
        manager.BlessingsSlots = Enumerable.Range(0, 3).Select(i => Add<BlessingSlot>("Blessing" + i, manager.transform)).ToArray();
        manager.GrenadeSlots = Enumerable.Range(0, 3).Select(i => Add<GrenadeSlot>("Grenade" + i, manager.transform)).ToArray();
        // The grenade slots are numbered 0..2 so that slot i shows grenade stack i, as the grenade
        // test checks.
        for (int i = 0; i < 3; i++)
        {
            manager.GrenadeSlots[i].grenadeIndex = i;
        }
        manager.ItemSlots = Add<ItemSlots>("ItemSlots", manager.transform);
        manager.ItemSlots.itemSlotPrefab = Add<ItemSlot>("ItemSlot", m_prefabs).gameObject;
        manager.NearbyList = Add<InventoryNearbyList>("Nearby", manager.transform);
        manager.NearbyList.catagoryPrefab = Add<NearbyCatagory>("Category", m_prefabs).gameObject;
        // Category rows name their type in a TextMeshPro child; the weapon category and weapon row
        // prefabs reuse the plain ones.
        manager.NearbyList.catagoryPrefab.GetComponent<NearbyCatagory>().catagoryName = new[] { Add<TMPro.TextMeshProUGUI>("Name", manager.NearbyList.catagoryPrefab.transform) };
        manager.NearbyList.weaponCatagoryPrefab = manager.NearbyList.catagoryPrefab;
        manager.NearbyList.itemPrefab = Add<NearbyItem>("NearbyItem", m_prefabs).gameObject;
        manager.NearbyList.weaponPrefab = manager.NearbyList.itemPrefab;
        manager.inventorySlotVisualizer = Add<InventorySlotVisualiser>("SlotVisualiser", manager.transform);
        // Sixteen flash images back the slot visualiser, and its pickup curve rises linearly from
        // 0 to 1 over 0.1.
        manager.inventorySlotVisualizer.slots = Enumerable.Range(0, 16).Select(i => Add<Image>("Flash" + i, manager.inventorySlotVisualizer.transform)).ToArray();
        manager.inventorySlotVisualizer.pickupCurve = AnimationCurve.Linear(0f, 0f, 0.1f, 1f);
        manager.curseUI = Add<CurseUI>("Curses", manager.transform);
        manager.curseUI.curseSlotPrefab = Add<CurseSlot>("CurseSlot", m_prefabs).gameObject;
        screen.AddComponent<PickupManager>();
        manager.DropSlot = Add<DropSlot>("DropSlot", manager.transform);
        manager.DropSlot.gameObject.AddComponent<CanvasGroup>();
        GameObject nameTooltip = Add<Landfall.TABG.UI.Tooltip.WeaponNameTooltipComponent>("NameTooltip", m_prefabs).gameObject;
        GameObject iconTooltip = Add<Landfall.TABG.UI.Tooltip.WeaponIconTooltipComponent>("IconTooltip", m_prefabs).gameObject;
        GameObject otherTooltip = Add<Landfall.TABG.UI.Tooltip.DummyTooltipComponent>("OtherTooltip", m_prefabs).gameObject;
        GameObject blessingTooltip = Add<TMPro.TextMeshProUGUI>("BlessingTooltip", m_prefabs).gameObject;
        blessingTooltip.AddComponent<Landfall.TABG.UI.Tooltip.BlessingDescriptionTooltipComponent>();
        // Every slot, in the screen and among the prefabs, has each serialized field ending in
        // "Tooltip" pointed at one of four tooltip prefabs. The choice goes by the first of
        // "Name", "Icon" and "Blessing" the field name contains, with the dummy as fallback, so a
        // name holding both "Name" and "Icon" gets the name tooltip.
        foreach (Slot slot in screen.GetComponentsInChildren<Slot>(true).Concat(m_prefabs.GetComponentsInChildren<Slot>(true)))
        {
            foreach (FieldInfo field in Serialization.SerializedFields(slot.GetType()).Where(f => f.Name.EndsWith("Tooltip")))
            {
                field.SetValue(slot, field.Name.Contains("Name") ? nameTooltip : field.Name.Contains("Icon") ? iconTooltip : field.Name.Contains("Blessing") ? blessingTooltip : otherTooltip);
            }
        }
        // Only the MonoBehaviours found before filling starts are passed in; the components Fill
        // adds itself are filled by its own recursion.
        foreach (Component component in screen.GetComponentsInChildren<MonoBehaviour>(true).Concat(m_prefabs.GetComponentsInChildren<MonoBehaviour>(true)).ToList())
        {
            Fill(component);
        }
        return screen;
    }

    private static InventoryUIManager Screen()
    {
        // The prefab under the inactive holder is skipped by FindObjectOfType, so this returns the
        // screen spawned for the player.
        return Object.FindObjectOfType<InventoryUIManager>();
    }

    /// <summary>Drags from one slot to another with the left mouse button, scrolling the wheel while dragging.</summary>
    private static void Drag(Component from, Component to, float scroll = 0f)
    {
        // Hovers the source, presses the left button, waits a frame and scrolls while holding. It
        // then hovers the target, waits, releases and waits one more frame.
        WeaponTests.Hover(from);
        WeaponTests.Run("button 0 down", "wait 1", "scroll " + scroll);
        WeaponTests.Hover(to);
        WeaponTests.Run("wait 1", "button 0 up", "wait 1");
    }

    /// <summary>A loot database item of the level, as WeaponTests lists it for a match that the start enters.</summary>
    private static Pickup LevelItem(int index, string name, Pickup.WeaponType type, params Type[] components)
    {
        return WeaponTests.Item(index, WeaponTests.Prefab(name, components), type);
    }

    [Fact]
    public void InteractPicksUpTheLootInFrontOfThePlayerIntoTheBackpack()
    {
        Pickup bandage = LevelItem(3, "Bandage", Pickup.WeaponType.Instant);
        Pickup ammo = LevelItem(7, "Ammo", Pickup.WeaponType.Ammo);
        // Item 1 is a gun; PickedUp(9, 1, 1) below gives it to the player under network index 9,
        // so the player starts out holding it.
        WeaponTests.GunPrefab(1, WeaponTests.Bullet());
        Player player = WeaponTests.InMatch();
        // Moving the mouse 900 across turns the view to a yaw of 90°, which must hold through both
        // pickups.
        WeaponTests.Run("mouse 900 0", "wait 1");
        WeaponTests.PickedUp(9, 1, 1);
        WeaponTests.Run("wait 30");
        Transform view = player.m_playerCamera.transform;
        Vector3 stood = player.m_hip.transform.position;
        List<bool> left = new List<bool>();
        List<int> requested = new List<int>();

        // Each round puts loot 2 m in front of the camera and presses E. It reads the network
        // index from byte 1 of the RequestPickupEquip request, confirms the pickup as the server,
        // and checks the ground copy is gone. Round one is two bandages at index 1, round two
        // twenty ammo at index 2.
        foreach ((int index, int item, int quantity) in new[] { (1, 3, 2), (2, 7, 20) })
        {
            WeaponTests.ChunkLoot((index, item, quantity, view.position + view.forward * 2f));
            Pickup onGround = Object.FindObjectsOfType<Pickup>().Single(p => p.m_itemIndex == item);
            WeaponTests.Press("E");
            WeaponTests.Run("wait 20");
            requested.Add(System.BitConverter.ToInt32(WeaponTests.Sent((byte)TABGPhoton.Common.TABG_SubOpCodes.RequestPickupEquip, 17), 1));
            WeaponTests.PickedUp(index, item, quantity);
            WeaponTests.Run("wait 20");
            left.Add(onGround == null);
        }

        Assert.Equal(90f, view.eulerAngles.y, 1);
        // Interacting must not move the player: the hip stays where it stood.
        Assert.Equal(0f, Vector3.Distance(stood, player.m_hip.transform.position), 2);
        Assert.Equal(new[] { 1, 2 }, requested);
        Assert.Equal(new[] { true, true }, left);
        Assert.Equal(new[] { bandage, ammo }, player.m_inventory.ItemSlots.Take(2).Select(s => s.itemPrefab));
        Assert.Equal(new[] { 2, 20 }, player.m_inventory.ItemSlots.Take(2).Select(s => s.quantity));
        // The first backpack slot shows "2x" for the two bandages, and the flash image of the
        // second slot reads alpha 0.5 at this point.
        Assert.Equal("2x", Screen().ItemSlots.slots[0].quantity.text);
        Assert.Equal(0.5f, Screen().inventorySlotVisualizer.slots[1].color.a);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void LookingAtLootShowsItsNameAndReviewStarsUntilTheViewLeavesIt()
    {
        Pickup helmet = Item(5, "Helmet", Pickup.WeaponType.Instant);
        // A review score of 3.6 is expected to light four of the five stars and show the half mark
        // on the fourth.
        m_items[5].review = new ItemDataEntry.Review { score = 3.6f };
        Player player = LocalPlayer();
        Engine.BeginBuild();
        PickupInfoObject info = Make<PickupInfoObject>("PickupInfo");
        info.interaction = player.m_interactionHandler;
        Add<Image>("Anchor", Child("Frame", info.transform).transform);
        CurveAnimation curve = Add<CurveAnimation>("Curve", info.transform);
        Add<BlessingStatsHover>("Stats", info.transform);
        info.mainPanel = Add<Image>("Panel", info.transform).rectTransform;
        info.starParent = Child("Stars", info.transform).transform;
        info.starOn = Color.yellow;
        for (int i = 0; i < 5; i++)
        {
            // Each of the five stars gets a Half image as its child.
            Child("Half", Add<Image>("Star" + i, info.starParent).transform);
        }
        Fill(info);
        Engine.EndBuild();
        Frames(2);

        // The helmet lies 2 m straight ahead at eye height 1.6, in the camera's view.
        Pickup onGround = OnGround(helmet, new Vector3(0f, 1.6f, 2f));
        Frames(2);

        Assert.Equal("Helmet", info.nameText.text);
        Assert.Equal(CurveAnimationUse.In, curve.currentState);
        // Only direct children of starParent are stars; the Half images one level down are left
        // out.
        Image[] stars = info.starParent.GetComponentsInChildren<Image>().Where(i => i.transform.parent == info.starParent).ToArray();
        Assert.Equal(new[] { true, true, true, true, false }, stars.Select(s => s.color == Color.yellow));
        Assert.True(stars[3].transform.GetChild(0).gameObject.activeSelf);
        // Moving the helmet 5 m behind the player takes it out of view, and the panel's curve is
        // expected to switch to Out.
        onGround.transform.position = new Vector3(0f, 1.6f, -5f);
        Frames(2);
        Assert.Equal(CurveAnimationUse.Out, curve.currentState);
    }

    [Fact]
    public void OpeningTheInventoryListsNearbyLootByTypeAndRightClickPicksItUp()
    {
        LevelItem(3, "Bandage", Pickup.WeaponType.Instant);
        LevelItem(7, "Ammo", Pickup.WeaponType.Ammo);
        Player player = WeaponTests.InMatch();
        // Four loots at height 150.2: bandages at index 1 and ammo at indices 2 and 3 near the
        // player, and more ammo at index 4, 30 m away along z.
        WeaponTests.ChunkLoot((1, 3, 3, new Vector3(1f, 150.2f, 0f)), (2, 7, 20, new Vector3(-1f, 150.2f, 0.5f)), (3, 7, 10, new Vector3(0f, 150.2f, 1f)),
            (4, 7, 10, new Vector3(0f, 150.2f, 30f)));
        Pickup groundBandage = Object.FindObjectsOfType<Pickup>().Single(p => p.m_itemIndex == 3);

        // Tab opens the inventory, which sets the static usingInterface.
        WeaponTests.Press("Tab");

        Assert.True(Player.usingInterface);
        NearbyCatagory[] categories = Screen().NearbyList.contentParent.GetComponentsInChildren<NearbyCatagory>();
        // Sorting descending makes the check independent of the order the categories were made in.
        // The Ammo category must hold two rows, so the ammo 30 m away is not listed.
        Assert.Equal(new[] { "Instant", "Ammo" }, categories.Select(c => c.catagoryName[0].text).OrderByDescending(n => n));
        NearbyItem bandageRow = categories.Single(c => c.catagoryName[0].text == "Instant").GetComponentInChildren<NearbyItem>();
        Assert.Equal(2, categories.Single(c => c.catagoryName[0].text == "Ammo").GetComponentsInChildren<NearbyItem>().Length);
        Assert.Equal("3x", bandageRow.countText.text);

        WeaponTests.Hover(bandageRow);
        // Right-clicking the hovered row requests the pickup; the server's confirmation then
        // removes the ground copy.
        WeaponTests.Press("Mouse1");
        WeaponTests.PickedUp(1, 3, 3);

        Assert.True(groundBandage == null);
        Assert.Equal(3, player.m_inventory.GetPickupTypeCountInInventory(3));
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void DraggingInTheBackpackSplitsWithTheWheelMergesAndSwapsStacksAndWeapons()
    {
        Pickup bandage = LevelItem(3, "Bandage", Pickup.WeaponType.Instant);
        Pickup ammo = LevelItem(7, "Ammo", Pickup.WeaponType.Ammo);
        // Four weapons, items 10..13, each carrying the components a held weapon uses; Pistol and
        // Knife are one-handed.
        Pickup[] weapons = new[] { "Axe", "Katana", "Pistol", "Knife" }.Select((name, i) => LevelItem(10 + i, name, Pickup.WeaponType.Weapon, typeof(Rigidbody), typeof(DragHandler),
            typeof(HoldableObject), typeof(PID), typeof(TABGWeapon), typeof(MeleeWeapon), typeof(Weapon))).ToArray();
        weapons[2].OneHanded = weapons[3].OneHanded = true;
        Player player = WeaponTests.InMatch();
        // The asserts below take this loot to be 10 bandages in backpack slot 0 and 30 ammo in
        // slot 1, with Axe and Katana in weapon slots.
        WeaponTests.LootPack((3, 10), (7, 30), (10, 1), (11, 1));
        WeaponTests.Press("Tab");
        ItemSlot[] slots = Screen().ItemSlots.slots;
        Inventory.ItemSlot[] backpack = player.m_inventory.ItemSlots;

        // Dragging the 30 ammo with the wheel turned −5 is expected to split the stack, leaving 10
        // in slot 1 and putting 20 in slot 5.
        Drag(slots[1], slots[5], -5f);
        Assert.Equal(new[] { 10, 10, 0, 0, 0, 20 }, backpack.Take(6).Select(b => b.quantity));
        Assert.Equal("20x", slots[5].quantity.text);

        // Dragging the 20 back merges them into 30 again. Dragging the bandages onto the ammo then
        // swaps the stacks, so ammo is in slot 0 and slot 5 is empty.
        Drag(slots[5], slots[1]);
        Drag(slots[0], slots[1]);

        Assert.Same(ammo, backpack[0].itemPrefab);
        Assert.Equal(30, backpack[0].quantity);
        Assert.Same(bandage, backpack[1].itemPrefab);
        Assert.Null(backpack[5].itemPrefab);
        // Ammo is not taken by a grenade slot, so that drag leaves the grenade stack empty.
        Drag(slots[0], Screen().GrenadeSlots[0]);
        Assert.Null(player.m_inventory.GrenadeSlots[0].Pickup);
        // Hovering the ammo shows the tooltip, with the header "INVENTORY" and the item's name.
        WeaponTests.Hover(slots[0]);
        WeaponTests.Run("wait 1");
        Assert.Equal("INVENTORY", Object.FindObjectOfType<InventoryTooltip>().m_headerText.text);
        Assert.Contains(Object.FindObjectsOfType<TMPro.TextMeshProUGUI>(), t => t.text == "Ammo");
        // Dragging between the first two weapon slots swaps Axe and Katana.
        Drag(Screen().WeaponSlot01, Screen().WeaponSlot02);
        Assert.Equal(new[] { weapons[1], weapons[0] }, new[] { player.m_inventory.WeaponSlot01, player.m_inventory.WeaponSlot02 }.Select(w => w.Slot01.WeaponInSlot));
        Assert.Same(weapons[0], Screen().WeaponSlot02.GetItemInSlot());

        // The Katana is dropped from slot 1 before Pistol and Knife arrive. Dragging weapon slot 3
        // onto slot 1's subSlot01 is then expected to pair the two one-handed weapons in slot 1.
        Drag(Screen().WeaponSlot01, Screen().DropSlot);
        WeaponTests.LootPack((12, 1), (13, 1));
        Drag(Screen().WeaponSlot03, Screen().WeaponSlot01.transform.Find("subSlot01"));
        Assert.Equal(new[] { weapons[2], weapons[3] }, new[] { player.m_inventory.WeaponSlot01.Slot01, player.m_inventory.WeaponSlot01.Slot02 }.Select(w => w.WeaponInSlot));
        // Looting the Katana again is expected to send a drop request for item 13, the Knife, read
        // as an int from byte 1.
        WeaponTests.LootPack((11, 1));
        Assert.Equal(13, System.BitConverter.ToInt32(WeaponTests.Sent((byte)TABGPhoton.Common.TABG_SubOpCodes.RequestDrop, 17), 1));
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void DraggingPartOfAStackOntoTheDropAreaDropsItOnTheGround()
    {
        LevelItem(3, "Bandage", Pickup.WeaponType.Instant);
        Player player = WeaponTests.InMatch();
        WeaponTests.LootPack((3, 10));
        WeaponTests.Press("Tab");

        // Dragging the 10 bandages to the drop area with the wheel turned −5 is expected to drop
        // five of them.
        Drag(Screen().ItemSlots.slots[0], Screen().DropSlot, -5f);
        WeaponTests.Run("wait 2");
        // The drop request is read back and answered as the server, built from its bytes: an int
        // from offset 5, then four bytes from offset 9, then 150, then four bytes from offset 17.
        // The 150 is the height the dropped stack is expected at.
        byte[] request = WeaponTests.Sent((byte)TABGPhoton.Common.TABG_SubOpCodes.RequestDrop, 17);
        NetworkTests.ServerSends(TABGPhoton.Common.EventCode.PLAYER_ITEM_DROP, w =>
        {
            w.Write(9);
            w.Write(3);
            w.Write(System.BitConverter.ToInt32(request, 5));
            w.Write(request, 9, 4);
            w.Write(150f);
            w.Write(request, 17, 4);
        });
        WeaponTests.Run("wait 60");

        // Five bandages stay in the inventory and five lie on the ground at y 150.
        Assert.Equal(5, player.m_inventory.GetPickupTypeCountInInventory(3));
        Pickup dropped = Object.FindObjectsOfType<Pickup>().Single(p => p.m_itemIndex == 3);
        Assert.Equal(5, dropped.m_quanitity);
        Assert.Equal(150f, dropped.transform.position.y, 1);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void GrenadesFillTheGrenadeSlotsAndAThrowTakesTheStackAndRefillsTheSlot()
    {
        // Four grenade types, items 20..23, each get a 1 × 1 sprite icon so the strip's icons can
        // be compared.
        Pickup[] grenades = Enumerable.Range(20, 4).Select(i => LevelItem(i, "Grenade" + i, Pickup.WeaponType.Grenade)).ToArray();
        foreach (Pickup grenade in grenades)
        {
            grenade.icon = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), Vector2.zero);
        }
        Player player = WeaponTests.InMatch();
        // Expected fill: both item-20 grenades stack as 2 in grenade slot 0, and items 21 and 22
        // take slots 1 and 2. With all three slots used, item 23 goes to backpack slot 0.
        WeaponTests.LootPack((20, 1), (20, 1), (21, 3), (22, 3), (23, 3));
        Inventory.Stack[] slots = player.m_inventory.GrenadeSlots;
        Assert.Equal(new[] { grenades[0], grenades[1], grenades[2] }, slots.Select(g => g.Pickup));
        Assert.Equal(2, slots[0].Quantity);
        Assert.Same(grenades[3], player.m_inventory.ItemSlots[0].itemPrefab);
        Assert.Equal(grenades.Take(3), Screen().GrenadeSlots.Select(slot => slot.GetItemInSlot()));
        GrenadeSlotVisualiserSlot[] strip = InventoryUI.instance.GetComponentInChildren<GrenadeSlotVisualiser>().grenadeSlots;
        Assert.Equal(grenades.Take(3).Select(g => g.icon), strip.Select(slot => slot.icon.enabled ? slot.icon.sprite : null));

        // G selects the throwable slot, and the left click after 150 frames throws.
        WeaponTests.Press("G");
        Assert.Equal(Pickup.EquipSlots.ThrowableSlot, player.m_weaponHandler.CurrentWeapon);
        WeaponTests.Run("wait 150");
        WeaponTests.Press("Mouse0");
        WeaponTests.Run("wait 15");
        // The server's throw answer copies the request's first byte and the 32 bytes from offset
        // 1.
        byte[] request = WeaponTests.Sent((byte)TABGPhoton.Common.TABG_SubOpCodes.RequestThrow, 17);
        NetworkTests.ServerSends(TABGPhoton.Common.EventCode.PLAYER_ITEM_THROW, w =>
        {
            w.Write(request[0]);
            w.Write(9);
            w.Write(request, 1, 32);
            w.Write(false);
        });
        WeaponTests.Run("wait 20");

        // The thrown grenade is the item-20 copy carrying a TrejectoryCalculator; it carries the
        // whole stack of 2 and has passed z 2.
        Pickup thrown = Object.FindObjectsOfType<Pickup>().Single(p => p.name == "Grenade20(Clone)" && p.GetComponent<TrejectoryCalculator>());
        Assert.Equal(2, thrown.m_quanitity);
        Assert.True(thrown.transform.position.z > 2f);
        // Grenade slot 0 is refilled from the backpack with the three item-23 grenades, which
        // empties backpack slot 0, and the strip's first icon follows.
        Assert.Same(grenades[3], player.m_inventory.GrenadeSlots[0].Pickup);
        Assert.Same(grenades[3].icon, strip[0].icon.sprite);
        Assert.Equal(3, player.m_inventory.GrenadeSlots[0].Quantity);
        Assert.Null(player.m_inventory.ItemSlots[0].itemPrefab);
        ProgramTests.LeaveRun();
    }

    private static Pickup Blessing(int index, string name, CharacterStatMods stats)
    {
        // The blessing's effect is a Blessing_CharacterStats on its own prefab, named after the
        // blessing, with one positive "+1" description that the tooltip shows.
        Blessing_CharacterStats curse = WeaponTests.Prefab(name + "Curse", typeof(Blessing_CharacterStats)).GetComponent<Blessing_CharacterStats>();
        curse.curseName = name;
        curse.stats = stats;
        curse.statDescriptions = new[] { new CurseStatDescription { isPositive = true, amount = "+1", value = name } };
        Pickup blessing = LevelItem(index, name, Pickup.WeaponType.Blessing, typeof(BlessingPickup));
        blessing.GetComponent<BlessingPickup>().currentBlessing = curse;
        return blessing;
    }

    /// <summary>The server applies the player's blessings, by item index (-1 for an empty slot).</summary>
    private static void Blessings(params int[] items)
    {
        // The payload is the local player's index, then one int per blessing slot.
        NetworkTests.ServerSends(TABGPhoton.Common.EventCode.BLESSING, w =>
        {
            w.Write(Landfall.Network.PhotonServerHandler.instance.LocalPlayer.PlayerIndex);
            foreach (int item in items)
            {
                w.Write(item);
            }
        });
    }

    [Fact]
    public void PickedUpBlessingsFillTheBlessingSlotsAndApplyTheirStatsUntilTheyAreDraggedOut()
    {
        Pickup swift = Blessing(30, "Swift", new CharacterStatMods { movementSpeedAdd = 2f });
        Pickup healer = Blessing(31, "Healer", new CharacterStatMods { healingMultipier = 1.5f });
        Player player = WeaponTests.InMatch();
        // Swift, Healer and Healer fill the three blessing slots, and the second Swift goes to
        // backpack slot 0. The server then confirms the slots as 30, 31 and 31.
        WeaponTests.LootPack((30, 1), (31, 1), (31, 1), (30, 1));
        Blessings(30, 31, 31);

        Assert.Equal(new[] { swift, healer, healer }, player.m_inventory.BlessingSlots);
        Assert.Same(swift, player.m_inventory.ItemSlots[0].itemPrefab);
        Assert.Equal(new[] { "Swift", "Healer", "Healer" }, player.curseHandler.currentBlessings.Select(b => b.curseName));
        // The one Swift adds 2 to movement speed, while the two Healers multiply: 1.5 × 1.5 =
        // 2.25.
        Assert.Equal(2f, player.stats.movementSpeedAdd);
        Assert.Equal(2.25f, player.stats.healingMultipier, 3);

        WeaponTests.Press("Tab");
        WeaponTests.Hover(Screen().BlessingsSlots[0]);
        // The hover tooltip is expected to end with the description's "+1", four spaces and the
        // blessing name inside a white colour tag.
        Assert.Contains(Object.FindObjectsOfType<TMPro.TextMeshProUGUI>(), t => t.text.EndsWith("+1    <color=white>Swift"));
        // Dragging blessing slot 0 to backpack slot 1 takes it off. After the server reports slot
        // 0 as −1, its speed bonus and current blessing are gone.
        Drag(Screen().BlessingsSlots[0], Screen().ItemSlots.slots[1]);
        Blessings(-1, 31, 31);

        Assert.Null(player.m_inventory.BlessingSlots[0]);
        Assert.Same(swift, player.m_inventory.ItemSlots[1].itemPrefab);
        Assert.Equal(0f, player.stats.movementSpeedAdd);
        Assert.Null(player.curseHandler.currentBlessings[0]);
        ProgramTests.LeaveRun();
    }

    private static Pickup HealingItem(int index, string name, float amount, float time)
    {
        // A level item whose HealingItem component gets the given amount and time.
        Pickup item = LevelItem(index, name, Pickup.WeaponType.Instant, typeof(HealingItem));
        item.GetComponent<HealingItem>().healingAmount = amount;
        item.GetComponent<HealingItem>().healingTime = time;
        return item;
    }

    /// <summary>The server sets the local player's health, as after a hit or a heal.</summary>
    private static void Health(TABGPhoton.Common.EventCode code, float health)
    {
        byte local = Landfall.Network.PhotonServerHandler.instance.LocalPlayer.PlayerIndex;
        NetworkTests.ServerSends(code, w =>
        {
            // Damage events carry one more byte after the player's index and four more bytes after
            // the health; heal events carry only the index and the health.
            w.Write(code == TABGPhoton.Common.EventCode.PLAYER_DAMAGE ? new byte[] { local, 5 } : new[] { local });
            w.Write(health);
            if (code == TABGPhoton.Common.EventCode.PLAYER_DAMAGE)
            {
                w.Write(new byte[] { 0, 0, 0, 127 });
            }
        });
    }

    [Fact]
    public void TheBandageKeyHealsAfterTheHealingTimeAndUsesOneBandage()
    {
        HealingItem(3, "Bandage", 30f, 0.5f);
        HealingItem(4, "Medkit", 100f, 1f);
        Player player = WeaponTests.InMatch();
        WeaponTests.LootPack((3, 2));
        Health(TABGPhoton.Common.EventCode.PLAYER_DAMAGE, 50f);

        // With no medkit looted, Alpha5 starts no heal. Alpha4 starts one with a bandage and takes
        // the count from 2 to 1 at once.
        WeaponTests.Press("Alpha5");
        Assert.False(player.m_healing.isHealing);
        WeaponTests.Press("Alpha4");
        Assert.True(player.m_healing.isHealing);
        Assert.Equal(1, player.m_inventory.GetPickupTypeCountInInventory(3));
        // Thirty frames later health is still 50; only the server's heal to 80 changes it, and
        // that also ends the heal.
        WeaponTests.Run("wait 30");
        Assert.Equal(50f, player.m_playerDeath.health);
        Health(TABGPhoton.Common.EventCode.HEAL_PLAYER, 80f);

        Assert.False(player.m_healing.isHealing);
        Assert.Equal(80f, player.m_playerDeath.health, 3);
        // Exactly one HealingInvUI is not the medkit's, and its count shows the remaining bandage.
        Assert.Equal("1x", Object.FindObjectsOfType<HealingInvUI>().Single(ui => !ui.isMedkit).quantityText.text);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void AWeaponChangeDuringAMedkitHealCancelsItAndGivesTheMedkitBack()
    {
        HealingItem(4, "Medkit", 100f, 1f);
        Pickup katana = LevelItem(10, "Katana", Pickup.WeaponType.Weapon, typeof(Rigidbody), typeof(DragHandler), typeof(HoldableObject), typeof(PID), typeof(TABGWeapon), typeof(MeleeWeapon), typeof(Weapon));
        // The Katana gets a Grip child with RightHandPos.
        Child("Grip", katana.transform, typeof(RightHandPos));
        Player player = WeaponTests.InMatch();
        WeaponTests.LootPack((4, 1), (10, 1));
        Health(TABGPhoton.Common.EventCode.PLAYER_DAMAGE, 20f);
        WeaponTests.Press("Tab");

        // Right-clicking the medkit in the open backpack is expected to start the heal, close the
        // inventory and take the medkit out at once.
        WeaponTests.Hover(Screen().ItemSlots.slots[0]);
        WeaponTests.Press("Mouse1");
        Assert.True(player.m_healing.isHealing);
        Assert.False(Player.usingInterface);
        Assert.Equal(0, player.m_inventory.GetPickupTypeCountInInventory(4));
        WeaponTests.Run("wait 10");
        // Drawing the Katana 10 frames into the heal cancels it: health stays 20 and the medkit
        // comes back.
        WeaponTests.Press("Alpha1");
        WeaponTests.Run("wait 5");

        Assert.False(player.m_healing.isHealing);
        Assert.Equal(20f, player.m_playerDeath.health);
        Assert.Equal(1, player.m_inventory.GetPickupTypeCountInInventory(4));
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void WeaponsGoToTheFreeSlotThatFitsThemAndASwapDropsTheHeldWeapon()
    {
        Pickup pistol = Item(10, "Pistol", Pickup.WeaponType.Weapon);
        pistol.OneHanded = true;
        Pickup rifle = Item(11, "Rifle", Pickup.WeaponType.Weapon);
        Pickup shotgun = Item(12, "Shotgun", Pickup.WeaponType.Weapon);
        Player player = LocalPlayer();
        Frames(2);
        Inventory inventory = player.m_inventory;

        // The first pistol is expected in weapon slot 3, which is also recorded as where the last
        // pickup went.
        player.m_interactionHandler.PickUp(OnGround(pistol, Vector3.zero));
        Assert.Same(pistol, inventory.WeaponSlot03.Slot01.WeaponInSlot);
        Assert.Equal(Pickup.EquipSlots.WeaponSlot03, inventory.GetLatestPickedUpInto);
        // After the rifle and two more pistols, the rifle is expected in slot 1 and slot 2 to hold
        // a dual wield. No slot fits the shotgun, which is not one-handed.
        player.m_interactionHandler.PickUp(OnGround(rifle, Vector3.zero));
        player.m_interactionHandler.PickUp(OnGround(pistol, Vector3.zero));
        Assert.True(inventory.HasSpaceForWeapon(pistol));
        player.m_interactionHandler.PickUp(OnGround(pistol, Vector3.zero));
        Assert.Same(rifle, inventory.WeaponSlot01.Slot01.WeaponInSlot);
        Assert.True(inventory.WeaponSlot02.IsDualWield());
        Assert.False(inventory.HasSpaceForWeapon(shotgun));

        // PickUp still takes the shotgun, swapping it into slot 1. The rifle is dropped and is the
        // only Pickup left, every other ground copy having been taken.
        Assert.True(player.m_interactionHandler.PickUp(OnGround(shotgun, new Vector3(0f, 0f, 5f))));
        Frames(1);

        Assert.Same(shotgun, inventory.WeaponSlot01.Slot01.WeaponInSlot);
        Assert.Equal(Pickup.EquipSlots.WeaponSlot01, inventory.GetLatestPickedUpInto);
        Assert.Equal("Rifle(Clone)", Object.FindObjectsOfType<Pickup>().Single().name);
        Assert.Same(shotgun, Screen().WeaponSlot01.GetItemInSlot());
    }

    [Fact]
    public void AFullBackpackStillStacksMatchingItemsButLeavesOthersOnTheGround()
    {
        Pickup scope = Item(40, "Scope", Pickup.WeaponType.WeaponAttatchment);
        Pickup ammo = Item(7, "Ammo", Pickup.WeaponType.Ammo);
        Player player = LocalPlayer();
        Frames(2);
        // Ten ammo take one backpack slot, then fifteen scopes are each expected to fit.
        player.m_interactionHandler.PickUp(OnGround(ammo, Vector3.zero, 10));
        for (int i = 0; i < 15; i++)
        {
            Assert.True(player.m_interactionHandler.PickUp(OnGround(scope, Vector3.zero)));
        }

        // The next scope is expected to be refused and stay on the ground. Five more ammo still
        // stack onto the ten, giving 15.
        Pickup left = OnGround(scope, Vector3.zero);
        Assert.False(player.m_interactionHandler.PickUp(left));
        Assert.True(player.m_interactionHandler.PickUp(OnGround(ammo, Vector3.zero, 5)));
        Frames(1);

        // Unity's == reports destroyed objects as null, so this shows the refused scope still
        // exists.
        Assert.False(left == null);
        Assert.Equal(15, player.m_inventory.GetPickupTypeCountInInventory(40));
        Assert.Equal(15, player.m_inventory.HowManyExistsInInventoryOfType(7));
    }

    [Fact]
    public void CursesApplyTheirStatsShowInTheInventoryAndAreRemovedByName()
    {
        Blessing_CharacterStats slow = Add<Blessing_CharacterStats>("Slow", m_prefabs);
        slow.curseName = "Slow";
        // The expected rate of fire of 1.5 at 50 matches 1 + 50 × 0.01.
        slow.stats = new CharacterStatMods { speedMultiplier = 0.5f, fireRatePerMissingHealth = 0.01f };
        Player player = LocalPlayer();
        Frames(2);

        player.curseHandler.ApplyCurse(slow, true, true);
        Frames(2);
        Assert.Equal(0.5f, player.stats.speedMultiplier);
        Assert.Equal(1.5f, player.stats.GetRateOfFire(50f), 3);
        Assert.Single(Screen().curseUI.GetComponentsInChildren<CurseSlot>(), c => c.GetCurse().curseName == "Slow");

        // A different object with the same curseName is expected to remove the curse, along with
        // its stats and its curse slot, so curses are matched by name.
        Blessing_CharacterStats sameName = Add<Blessing_CharacterStats>("Other", m_prefabs);
        sameName.curseName = "Slow";
        player.curseHandler.RemoveCurse(sameName, true);
        Frames(2);

        Assert.Empty(player.curseHandler.currentCurses);
        Assert.Equal(1f, player.stats.speedMultiplier);
        Assert.Empty(Screen().curseUI.GetComponentsInChildren<CurseSlot>());
    }

    [Fact]
    public void LootFarFromThePlayerIsCulledUntilThePlayerComesNear()
    {
        LevelItem(7, "Ammo", Pickup.WeaponType.Ammo);
        Player player = WeaponTests.InMatch();
        WeaponTests.ChunkLoot((1, 7, 20, new Vector3(2f, 150.2f, 0f)), (2, 7, 20, new Vector3(30f, 150.2f, 0f)));
        WeaponTests.Run("wait 10");
        // FindObjectsOfType(true) also returns inactive objects, which is what culled loot is.
        Pickup near = Object.FindObjectsOfType<Pickup>(true).Single(p => p.NetworkIndex == 1);
        Pickup far = Object.FindObjectsOfType<Pickup>(true).Single(p => p.NetworkIndex == 2);

        Assert.True(near.gameObject.activeSelf);
        Assert.False(far.gameObject.activeSelf);
        // At x 25 the far loot is 5 m away and the near loot 23 m away, so the two are expected to
        // swap which is active.
        player.MovePlayer(new Vector3(25f, 151f, 0f));
        WeaponTests.Run("wait 10");
        Assert.True(far.gameObject.activeSelf);
        Assert.False(near.gameObject.activeSelf);
        ProgramTests.LeaveRun();
    }

    private LootPreset Preset(params GameObject[] items)
    {
        LootPreset preset = ScriptableObject.CreateInstance<LootPreset>();
        // Each item becomes its own drop entry holding one loot of quantity 1.
        preset.loot = items.Select(i => new LootDropWrapper { m_loot = new[] { new Loot { loot = i, quanitity = 1 } } }).ToList();
        return preset;
    }

    [Fact]
    public void BrawlRoundDecidesEachLootTagFromItsTierAndGivesTheCopiesTheSameLoot()
    {
        GameObject[] rifles = Enumerable.Range(0, 4).Select(i => Item(50 + i, "Rifle" + i, Pickup.WeaponType.Weapon).gameObject).ToArray();
        GameObject bandage = Item(3, "Bandage", Pickup.WeaponType.Instant).gameObject;
        Transform arena = new GameObject("Arena").transform;
        // Two houses hold the same four tags in the same order, under children named High, High,
        // Low and Other. The selector takes house 0 as the team set and house 1 as the solo set.
        Landfall.Network.LootTAG[][] tags = new Landfall.Network.LootTAG[2][];
        for (int house = 0; house < 2; house++)
        {
            Transform houseRoot = Child("House" + house, arena).transform;
            tags[house] = new[] { "High", "High", "Low", "Other" }.Select(tier => Add<Landfall.Network.LootTAG>("Tag", Child(tier, houseRoot).transform)).ToArray();
        }
        // Only house 0's Other tag gets a preset of its own, holding the bandage.
        tags[0][3].lootPreset = Preset(bandage);
        BrawlLootSelector selector = Make<BrawlLootSelector>();
        selector.teamLootParent = arena.GetChild(0);
        selector.soloLootParent = arena.GetChild(1);
        selector.lootPresets = new[] { new BrawlLootPreset { highLoots = Preset(rifles), lowLoots = Preset(bandage) } };
        // Seed 7 makes the selector's random choices repeatable.
        Random.InitState(7);

        selector.Init();

        // High tags are expected to take the high preset, and the Low tag to yield the bandage.
        Assert.Same(selector.lootPresets[0].highLoots, tags[0][0].lootPreset);
        Assert.Same(bandage, tags[0][2].GetLoot()[0].loot);
        for (int i = 0; i < 4; i++)
        {
            // GetLoot must return the same list on every call, and the tag in the same place in
            // the other house must return that very list, so both copies get identical loot.
            Assert.Same(tags[0][i].GetLoot(), tags[0][i].GetLoot());
            Assert.Same(tags[0][i].GetLoot(), tags[1][i].GetLoot());
        }
    }

    [Fact]
    public void LootAreaPlacesSpawnMarkersOnClearGroundAwayFromBlockedSurfaces()
    {
        // The ground's top is at y 0.5 and it spans −20..20 on x and z.
        Make<BoxCollider>("Ground").size = new Vector3(40f, 1f, 40f);
        BoxCollider blocked = Make<BoxCollider>("Blocked");
        // The blocked box on layer 21 covers x −10..0 with its top at y 1.2, over the half of the
        // area with negative x.
        blocked.gameObject.layer = 21;
        blocked.transform.position = new Vector3(-5f, 1f, 0f);
        blocked.size = new Vector3(10f, 0.4f, 40f);
        LootArea area = Make<LootArea>();
        // The area is centred 10 m above the origin, with radius 8 and 20 spawns.
        area.transform.position = new Vector3(0f, 10f, 0f);
        area.radius = 8f;
        area.spawns = 20f;
        Transform parent = new GameObject("Loot").transform;
        Random.InitState(3);

        area.Go(parent);

        LootTagPos[] markers = parent.GetComponentsInChildren<LootTagPos>();
        // Between 15 and 20 markers are expected, each renamed, standing on the ground at y 0.5
        // and on the unblocked side at x > 0.
        Assert.InRange(markers.Length, 15, 20);
        Assert.All(markers, m => Assert.Equal("AreaLoot [SPAWNED]", m.name));
        Assert.All(markers, m => Assert.Equal(0.5f, m.transform.position.y, 3));
        Assert.All(markers, m => Assert.True(m.transform.position.x > 0f));
    }

    [Fact]
    public void LootSimulatorGivesTheLootTagsBodiesThatFallUntilLStripsThem()
    {
        Landfall.Network.LootTAG tag = Make<Landfall.Network.LootTAG>("Tag");
        tag.transform.position = new Vector3(0f, 10f, 0f);
        tag.gameObject.AddComponent<MeshRenderer>();
        LootSimulator simulator = Make<LootSimulator>();
        Frames(10);

        // After ten frames the tag is expected under the simulator, scaled to 0.2 and falling.
        Assert.Same(simulator.transform, tag.transform.parent);
        Assert.Equal(Vector3.one * 0.2f, tag.transform.localScale);
        Assert.True(tag.transform.position.y < 10f);
        // L is expected to strip the body and the renderer, so the tag stays at the height
        // recorded here.
        Press(KeyCode.L);
        float y = tag.transform.position.y;
        Frames(10);

        Assert.Null(tag.GetComponent<Rigidbody>());
        Assert.Null(tag.GetComponent<Renderer>());
        Assert.Equal(y, tag.transform.position.y);
    }

    [Fact]
    public void SettleLootTurnsLootTagsIntoMarkersAndPutsALootSpotOnTheGroundUnderEach()
    {
        Make<BoxCollider>("Ground").size = new Vector3(40f, 1f, 40f);
        Landfall.Network.LootTAG low = Make<Landfall.Network.LootTAG>("Low");
        // The low tag is 3 m up at x 2 over ground whose top is at y 0.5; the high one is 30 m up
        // at x −2.
        low.transform.position = new Vector3(2f, 3f, 0f);
        Make<Landfall.Network.LootTAG>("High").transform.position = new Vector3(-2f, 30f, 0f);
        SettleLoot settle = Make<SettleLoot>();
        settle.lootSpot = Child("LootSpot", m_prefabs);

        foreach (string editorButton in new[] { "ReplaceScript", "PlaceLoot" })
        {
            // ReplaceScript and PlaceLoot are private instance methods, so they are invoked by
            // reflection, in this order.
            typeof(SettleLoot).GetMethod(editorButton, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(settle, null);
        }

        // Both tags are expected to become LootTagPos markers, with a single loot spot placed
        // under the low tag at (2, 0.6, 0), 0.1 above the ground's top.
        Assert.Empty(Object.FindObjectsOfType<Landfall.Network.LootTAG>());
        Assert.Equal(2, Object.FindObjectsOfType<LootTagPos>().Length);
        Transform spot = settle.transform.GetChild(0);
        Assert.Equal(1, settle.transform.childCount);
        Assert.Equal(new Vector3(2f, 0.6f, 0f), spot.position);
    }
}
