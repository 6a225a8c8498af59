/*
 * Tracks one player's equipment and backpack and decides where each picked-up item goes: weapons
 * to the three weapon slots, blessings to blessing slots, grenades to grenade slots, and
 * everything else or any overflow to sixteen backpack stacks. Initialize must run before anything
 * else, because it creates the item slots and weapon slots that every other method reads. Item
 * prefabs are looked up in LootDatabase by m_itemIndex before being stored, so stacks are matched
 * by item index rather than by the world object picked up. Displaced weapons are handed to the
 * player's interaction handler through DropItem, and loaded ammo is refunded to the backpack
 * whenever a weapon leaves a sub-slot. Changes are shown through InventoryUI redraws and FMOD
 * one-shots, and the sounds play only when Player.usingInterface is set and the local player has
 * control.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Landfall.Network;
using Landfall.TABG.UI;
using UnityEngine;

[Serializable]
public class Inventory
{
    /// <summary>
    /// Holds up to two weapons and one scope, muzzle and utility attachment, which are shared by
    /// both weapons. Slot02 is only filled while Slot01 holds a one-handed weapon and the slot is
    /// not limited to one-handed use.
    /// </summary>
    [Serializable]
    public class WeaponSlot
    {
        /// <summary>
        /// One hand's weapon together with its loaded ammo, fire mode and spawned scene object.
        /// </summary>
        [Serializable]
        public class SubWeaponSlot
        {
            public enum WeaponSlotMode
            {
                Empty,
                Onehanded,
                TwoHanded
            }

            public Pickup WeaponInSlot;

            public GameObject SpawnedWeapon;

            /// <summary>
            /// Rounds loaded in this weapon; EquipWeapon returns them to the backpack as the
            /// weapon's ammo type before the slot changes.
            /// </summary>
            public int ammo;

            /// <summary>
            /// 2, 1 and 0 are checked against hasFullAuto, hasBurst and hasSingleFire in
            /// TrySetFiremode.
            /// </summary>
            public int firemode;

            /// <summary>
            /// Parent slot, used to reach the sibling sub-slot and, through it, the owning
            /// inventory.
            /// </summary>
            private WeaponSlot slot;

            public WeaponSlotMode weaponSlotMode;

            public SubWeaponSlot(WeaponSlot weaponSlot)
            {
                this.slot = weaponSlot;
            }

            /// <summary>
            /// Each call plays the equip sound, including the inner calls made while shifting
            /// weapons between sub-slots.
            /// </summary>
            public void EquipWeapon(Pickup p)
            {
                if (Player.usingInterface && Player.localPlayer.GetComponent<HasControl>().hasControl)
                {
                    FMODUnity.RuntimeManager.PlayOneShot("{e6a66342-18ef-420d-88a7-57add413e329}");
                }

                // Equipping into Slot02 while Slot01 is empty goes to Slot01 instead, so Slot02 is
                // never filled while Slot01 is empty.
                if (slot.Slot02 == this && slot.IsEmpty)
                {
                    this.slot.Slot01.EquipWeapon(p);
                }
                else if (p == null && this.slot.Slot01 == this && this.slot.Slot02.WeaponInSlot != null)
                {
                    this.EquipWeapon(this.slot.Slot02.WeaponInSlot);
                    this.slot.Slot02.EquipWeapon(null);
                }
                else
                {
                    // Before the old weapon is replaced, its loaded rounds go back to the backpack
                    // as the gun's ammo-type pickup.
                    if (this.WeaponInSlot != null)
                    {
                        Gun gun = this.WeaponInSlot.Gun;
                        if (gun && gun.m_ammoType)
                        {
                            this.slot.inventory.AddItem(gun.m_ammoType.GetComponent<Pickup>(), this.ammo);
                        }
                    }

                    this.ammo = 0;
                    this.WeaponInSlot = p;
                    // Asks for mode 2 so that a new weapon starts in the highest mode the gun
                    // supports.
                    this.TrySetFiremode(2);
                    // Any non-null weapon is recorded as TwoHanded here, whether or not the pickup
                    // is one-handed.
                    this.weaponSlotMode = ((p == null) ? WeaponSlotMode.Empty : WeaponSlotMode.TwoHanded);
                }
            }

            /// <summary>
            /// Steps a requested mode down until the gun supports it, and wraps from an unsupported
            /// 0 back to the top. Example: asking for 2 on a gun with burst only goes 2→1, and 1 is
            /// kept. Asking for 0 on that gun fails single fire, restarts at 2, and drops to 1. A
            /// gun with no mode flags ends at 0. With no weapon or no Gun, the value is stored as
            /// given.
            /// </summary>
            public void TrySetFiremode(int firemode)
            {
                if (this.WeaponInSlot != null)
                {
                    Gun gun = this.WeaponInSlot.Gun;
                    if (gun)
                    {
                        if (firemode == 2 && !gun.hasFullAuto)
                        {
                            firemode--;
                        }

                        if (firemode == 1 && !gun.hasBurst)
                        {
                            firemode--;
                        }

                        if (firemode == 0 && !gun.hasSingleFire)
                        {
                            firemode = 2;
                            if (firemode == 2 && !gun.hasFullAuto)
                            {
                                firemode--;
                            }

                            if (firemode == 1 && !gun.hasBurst)
                            {
                                firemode--;
                            }
                        }
                    }
                }

                this.firemode = firemode;
            }

            /// <summary>
            /// True when the weapon's gun uses ammo whose pickup has this item index.
            /// </summary>
            public bool IsUsingAmmoType(int m_itemIndex)
            {
                if (this.WeaponInSlot)
                {
                    Gun gun = this.WeaponInSlot.Gun;
                    if (gun && gun.m_ammoType && m_itemIndex == gun.m_ammoType.GetComponent<Pickup>().m_itemIndex)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        private Pickup.EquipSlots equipSlot;

        /// <summary>
        /// Back-reference used to refund ammo through AddItem and to drop displaced weapons through
        /// DropItem.
        /// </summary>
        private Inventory inventory;

        /// <summary>
        /// Set only through SetupOneHanded; it limits the slot to a single one-handed weapon and
        /// forbids a second.
        /// </summary>
        private bool oneHanded;

        public SubWeaponSlot Slot01;

        public SubWeaponSlot Slot02;

        public Pickup ScopeAttatchment;

        public Pickup MuzzleAttatchment;

        public Pickup UtlityAttatchment;

        public WeaponSlot(Pickup.EquipSlots equipSlot, Inventory inventory)
        {
            this.equipSlot = equipSlot;
            this.inventory = inventory;
            this.Slot01 = new SubWeaponSlot(this);
            this.Slot02 = new SubWeaponSlot(this);
        }

        /// <summary>
        /// Clears the chosen attachment and returns it as a Stack of 1. If the slot was already
        /// empty, the Stack's Pickup is null.
        /// </summary>
        public Stack RemoveAttatchment(AttatchmentType attatchmentType)
        {
            Pickup pickup = null;
            switch (attatchmentType)
            {
                case AttatchmentType.Scope:
                    pickup = this.ScopeAttatchment;
                    this.ScopeAttatchment = null;
                    break;
                case AttatchmentType.Muzzle:
                    pickup = this.MuzzleAttatchment;
                    this.MuzzleAttatchment = null;
                    break;
                case AttatchmentType.Utlity:
                    pickup = this.UtlityAttatchment;
                    this.UtlityAttatchment = null;
                    break;
            }

            return new Stack(pickup, 1);
        }

        /// <summary>
        /// The list is filled in Slot01-then-Slot02 order before the EquipWeapon(null) calls change
        /// either slot.
        /// </summary>
        public Pickup[] RemoveAll()
        {
            List<Pickup> list = new List<Pickup>();
            if (this.Slot01.WeaponInSlot != null)
            {
                list.Add(this.Slot01.WeaponInSlot);
            }

            if (this.Slot02.WeaponInSlot != null)
            {
                list.Add(this.Slot02.WeaponInSlot);
            }

            this.Slot02.EquipWeapon(null);
            this.Slot01.EquipWeapon(null);
            return list.ToArray();
        }

        public bool IsDualWield()
        {
            return (bool)Slot01.WeaponInSlot && (bool)Slot02.WeaponInSlot;
        }

        /// <summary>
        /// Replaces any attachment already in that slot. The old reference is not returned.
        /// </summary>
        internal void AddAttatchment(Stack item, AttatchmentType attatchmentType)
        {
            switch (attatchmentType)
            {
                case AttatchmentType.Scope:
                    this.ScopeAttatchment = item.Pickup;
                    break;
                case AttatchmentType.Muzzle:
                    this.MuzzleAttatchment = item.Pickup;
                    break;
                case AttatchmentType.Utlity:
                    this.UtlityAttatchment = item.Pickup;
                    break;
            }

            if (Player.usingInterface && Player.localPlayer.GetComponent<HasControl>().hasControl)
            {
                FMODUnity.RuntimeManager.PlayOneShot("{73ebc988-49e8-426f-9b38-28f8bebfeec5}");
            }
        }

        /// <summary>
        /// An empty slot accepts any weapon unless it is one-handed-only, and then it accepts only
        /// one-handed weapons. A filled slot has room only for a second one-handed weapon beside a
        /// one-handed Slot01, with Slot02 free, in a slot that allows two.
        /// </summary>
        public bool HasSpaceForWeapon(Pickup p)
        {
            if (Slot01.WeaponInSlot == null)
            {
                return !oneHanded || p.OneHanded;
            }

            if (!oneHanded && Slot02.WeaponInSlot == null && Slot01.WeaponInSlot.OneHanded && p.OneHanded)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A one-handed weapon in a two-weapon slot fills Slot01 first. Next to a one-handed Slot01
        /// it goes into Slot02 and drops any weapon already there, and next to a two-handed Slot01
        /// it drops and replaces it. Any other weapon, or null, drops the weapons in both halves and
        /// takes Slot01 alone.
        /// </summary>
        public void EquipWeapon(Pickup p)
        {
            if (p && p.OneHanded && !oneHanded)
            {
                if (this.Slot01.WeaponInSlot == null)
                {
                    this.Slot01.EquipWeapon(p);
                }
                else if (Slot01.WeaponInSlot.OneHanded)
                {
                    if (Slot02.WeaponInSlot != null)
                    {
                        inventory.DropItem(new Stack(this.Slot02.WeaponInSlot, 1));
                    }

                    this.Slot02.EquipWeapon(p);
                }
                else
                {
                    // DropItem only tells the interaction handler to spawn the drop. The weapon
                    // stays referenced until the EquipWeapon call below overwrites it and refunds
                    // its ammo.
                    inventory.DropItem(new Stack(this.Slot01.WeaponInSlot, 1));
                    this.Slot01.EquipWeapon(p);
                }
            }
            else
            {
                if (this.Slot01.WeaponInSlot != null)
                {
                    inventory.DropItem(new Stack(this.Slot01.WeaponInSlot, 1));
                }

                if (this.Slot02.WeaponInSlot != null)
                {
                    inventory.DropItem(new Stack(this.Slot02.WeaponInSlot, 1));
                }

                // Slot02 is cleared before Slot01 is assigned. Clearing Slot01 while Slot02 still
                // held a weapon would pull that weapon into Slot01.
                this.Slot02.EquipWeapon(null);
                this.Slot01.EquipWeapon(p);
            }

            // Records which slot was equipped last; GetLatestPickedUpInto exposes it.
            inventory.latestEquipedInto = this.equipSlot;
        }

        public bool IsEmpty => this.Slot01.WeaponInSlot == null;

        /// <summary>
        /// Destroys the spawned scene objects and nulls the references, so a repeated call does
        /// nothing.
        /// </summary>
        public void DestorySpawnedWeapons()
        {
            if (this.Slot01.SpawnedWeapon != null)
            {
                UnityEngine.Object.Destroy(this.Slot01.SpawnedWeapon);
                this.Slot01.SpawnedWeapon = null;
            }

            if (this.Slot02.SpawnedWeapon != null)
            {
                UnityEngine.Object.Destroy(this.Slot02.SpawnedWeapon);
                this.Slot02.SpawnedWeapon = null;
            }
        }

        internal Pickup[] GetAllAttatchments()
        {
            List<Pickup> list = new List<Pickup>();
            if (this.ScopeAttatchment)
            {
                list.Add(this.ScopeAttatchment);
            }

            if (this.MuzzleAttatchment)
            {
                list.Add(this.MuzzleAttatchment);
            }

            if (this.UtlityAttatchment)
            {
                list.Add(this.UtlityAttatchment);
            }

            return list.ToArray();
        }

        /// <summary>
        /// Reads the WeaponAttatchment component's slot through
        /// InventoryUtility.ConvertAttatchSlot. Any other type returns false.
        /// </summary>
        public bool HasSpaceForAttatchment(Pickup p)
        {
            switch (InventoryUtility.ConvertAttatchSlot(p.GetComponent<WeaponAttatchment>().m_attatchSlot))
            {
                case AttatchmentType.Scope:
                    return this.ScopeAttatchment == null;
                case AttatchmentType.Muzzle:
                    return this.MuzzleAttatchment == null;
                case AttatchmentType.Utlity:
                    return this.UtlityAttatchment == null;
                default:
                    return false;
            }
        }

        /// <summary>
        /// true selects Slot01, false selects Slot02.
        /// </summary>
        public int GetWeaponFireMode(bool slot01)
        {
            if (slot01)
            {
                return Slot01.firemode;
            }

            return Slot02.firemode;
        }

        public bool IsUsingAmmoType(int m_itemIndex)
        {
            if (Slot01.IsUsingAmmoType(m_itemIndex))
            {
                return true;
            }

            if (Slot02.IsUsingAmmoType(m_itemIndex))
            {
                return true;
            }

            return false;
        }

        public void SetupOneHanded()
        {
            oneHanded = true;
        }
    }

    /// <summary>
    /// One backpack stack. A null itemPrefab marks the slot as free, and this is what the pickup
    /// searches look for.
    /// </summary>
    [Serializable]
    public class ItemSlot
    {
        public Pickup itemPrefab;

        public int quantity;

        /// <summary>
        /// Returns the same fixed value for every stack. With ordinary counts this exceeds the
        /// amount being added, so the first matching stack absorbs the whole pickup.
        /// </summary>
        public int EmptySpaceInStack()
        {
            return 999999;
        }

        public void Empty()
        {
            this.itemPrefab = null;
            this.quantity = 0;
        }

        /// <summary>
        /// The quantity may go below zero before Empty resets it. For example, 5 minus 7 gives -2,
        /// and the slot is emptied.
        /// </summary>
        internal void RemoveFrom(int quantity)
        {
            this.quantity -= quantity;
            if (this.quantity <= 0)
            {
                Empty();
            }
        }
    }

    /// <summary>
    /// Value type: Remove and quantity changes affect only the variable or array element they are
    /// called on, not copies.
    /// </summary>
    public struct Stack
    {
        public Pickup Pickup;

        public int Quantity;

        public Stack(ItemSlot slot)
        {
            this.Pickup = slot.itemPrefab;
            this.Quantity = slot.quantity;
        }

        public Stack(Pickup pickup, int quantity)
        {
            this.Pickup = pickup;
            this.Quantity = quantity;
        }

        /// <summary>
        /// Clamps the amount to between 1 and Quantity. Example: with 10 held, Remove(15) takes 10,
        /// leaves Quantity 0 and Pickup null, and returns a Stack of 10.
        /// </summary>
        public Stack Remove(int quanitity)
        {
            Pickup result = this.Pickup;
            quanitity = Mathf.Clamp(quanitity, 1, this.Quantity);
            this.Quantity -= quanitity;
            if (this.Quantity <= 0)
            {
                this.Pickup = null;
            }

            return new Stack(result, quanitity);
        }
    }

    private Player player;

    /// <summary>
    /// A null entry is a free blessing slot. Array positions are passed as blessing indexes to
    /// CurseHandler in UpdateBlessings.
    /// </summary>
    public Pickup[] BlessingSlots = new Pickup[3];

    /// <summary>
    /// The entries are null until Initialize fills them with empty ItemSlots.
    /// </summary>
    public ItemSlot[] ItemSlots = new ItemSlot[16];

    public WeaponSlot WeaponSlot01;

    public WeaponSlot WeaponSlot02;

    public WeaponSlot WeaponSlot03;

    /// <summary>
    /// Default entries have a null Pickup, which marks the grenade slot as free.
    /// </summary>
    public Stack[] GrenadeSlots = new Stack[3];

    /// <summary>
    /// Used directly as an index into GrenadeSlots, with no bounds check here.
    /// </summary>
    public int CurrentlySelectedGrenadeSlot = 0;

    private Pickup.EquipSlots latestEquipedInto = Pickup.EquipSlots.WeaponSlot01;

    /// <summary>
    /// WeaponSlot03 is the slot limited to one-handed weapons; the other two accept a second
    /// one-handed weapon.
    /// </summary>
    public void Initialize(Player player)
    {
        for (int i = 0; i < ItemSlots.Length; i++)
        {
            ItemSlots[i] = new ItemSlot();
        }

        this.player = player;
        WeaponSlot01 = new WeaponSlot(Pickup.EquipSlots.WeaponSlot01, this);
        WeaponSlot02 = new WeaponSlot(Pickup.EquipSlots.WeaponSlot02, this);
        WeaponSlot03 = new WeaponSlot(Pickup.EquipSlots.WeaponSlot03, this);
        WeaponSlot03.SetupOneHanded();
    }

    /// <summary>
    /// Sums the quantities of all backpack stacks that carry the soul item index.
    /// </summary>
    public int GetCountOfSoulsInInventory()
    {
        ItemSlot[] itemSlotsWithType = GetItemSlotsWithType(PhotonServerHandler.SOUL_ITEM_INDEX);
        int num = 0;
        for (int i = 0; i < itemSlotsWithType.Length; i++)
        {
            num += itemSlotsWithType[i].quantity;
        }

        return num;
    }

    /// <summary>
    /// Looks for the bomb's item index in the backpack stacks only.
    /// </summary>
    public bool HasBombInInventory()
    {
        return GetPickupTypeCountInInventory(PhotonServerHandler.BOMB_ITEM_INDEX) > 0;
    }

    public int GetPickupTypeCountInInventory(int type)
    {
        ItemSlot[] itemSlotsWithType = GetItemSlotsWithType(type);
        int num = 0;
        for (int i = 0; i < itemSlotsWithType.Length; i++)
        {
            num += itemSlotsWithType[i].quantity;
        }

        return num;
    }

    /// <summary>
    /// Any other slot value returns null. Callers such as GetWeaponFireMode and GetAllAttatchments
    /// dereference the result without checking it.
    /// </summary>
    public WeaponSlot GetWeaponSlot(Pickup.EquipSlots slot)
    {
        switch (slot)
        {
            case Pickup.EquipSlots.WeaponSlot01:
                return WeaponSlot01;
            case Pickup.EquipSlots.WeaponSlot02:
                return WeaponSlot02;
            case Pickup.EquipSlots.WeaponSlot03:
                return WeaponSlot03;
            default:
                return null;
        }
    }

    public Stack GetGrenadeInSelectedSlot()
    {
        return this.GrenadeSlots[this.CurrentlySelectedGrenadeSlot];
    }

    /// <summary>
    /// Only the throwable slot is handled, and it reports the selected grenade stack's pickup.
    /// </summary>
    public Pickup GetEquipmentInSlot(Pickup.EquipSlots slot)
    {
        if (slot == Pickup.EquipSlots.ThrowableSlot)
        {
            return GetGrenadeInSelectedSlot().Pickup;
        }

        return null;
    }

    /// <summary>
    /// Overwrites the slot outright and does not merge with what was there.
    /// </summary>
    public void PlaceItemIntoSlot(int slotID, Stack item)
    {
        ItemSlot itemSlot = ItemSlots[slotID];
        itemSlot.itemPrefab = item.Pickup;
        itemSlot.quantity = item.Quantity;
        if (Player.usingInterface && Player.localPlayer.GetComponent<HasControl>().hasControl)
        {
            FMODUnity.RuntimeManager.PlayOneShot("{fed56343-9c48-45b5-9fae-8320ae9919a9}");
        }
    }

    /// <summary>
    /// Adds to the count only; the slot's item is not checked.
    /// </summary>
    public void AddQuantity(int slotID, int toAdd)
    {
        ItemSlots[slotID].quantity += toAdd;
    }

    /// <summary>
    /// The returned Stack carries the requested quantity, taken with the prefab captured before
    /// RemoveFrom can empty the slot.
    /// </summary>
    public Stack RemoveItemFromSlot(int slotID, int quantity)
    {
        ItemSlot itemSlot = ItemSlots[slotID];
        Pickup itemPrefab = itemSlot.itemPrefab;
        itemSlot.RemoveFrom(quantity);
        return new Stack(itemPrefab, quantity);
    }

    /// <summary>
    /// Moves the whole first backpack stack of any grenade type, in slot order, into the given
    /// grenade slot. If no grenade is found, the grenade slot is left as it was.
    /// </summary>
    public void PutFirstAvailableGrenadeIntoSlot(int grenadeSlot)
    {
        for (int i = 0; i < ItemSlots.Length; i++)
        {
            if (!(ItemSlots[i].itemPrefab == null) && ItemSlots[i].itemPrefab.weaponType == Pickup.WeaponType.Grenade)
            {
                GrenadeSlots[grenadeSlot] = new Stack(ItemSlots[i]);
                ItemSlots[i].Empty();
                break;
            }
        }
    }

    /// <summary>
    /// For the throwable slot, the first grenade slot with a matching index loses the count and
    /// reports the full count as removed. If that slot runs out, it is refilled from the backpack.
    /// Otherwise, backpack stacks of that index are drained in slot order, and the return value is
    /// how many were actually removed.
    /// </summary>
    public int RemoveItem(int index, int count, Pickup.EquipSlots equipSlot = Pickup.EquipSlots.None)
    {
        if (equipSlot == Pickup.EquipSlots.ThrowableSlot)
        {
            for (int i = 0; i < GrenadeSlots.Length; i++)
            {
                if (GrenadeSlots[i].Pickup && GrenadeSlots[i].Pickup.m_itemIndex == index)
                {
                    Debug.Log(string.Format("Removing item from throw slot, count: {0}", count));
                    GrenadeSlots[i].Quantity -= count;
                    if (GrenadeSlots[i].Quantity <= 0)
                    {
                        this.GrenadeSlots[i] = default(Stack);
                        PutFirstAvailableGrenadeIntoSlot(i);
                    }

                    return count;
                }
            }

            Debug.LogError("REMOVING FROM THROW SLOT. ITEM MISS-MATCH OR NOT FOUND, TRYING TO REMOVE FROM INVENTORY INSTEAD");
        }

        // Example: stacks of 3 and 5, remove 6. The first stack is emptied and 3 remain to remove,
        // then the second drops to 2, and 6 is returned. With only 4 held in total, 4 is returned.
        int num = count;
        ItemSlot[] itemSlotsWithType = GetItemSlotsWithType(index);
        for (int j = 0; j < itemSlotsWithType.Length; j++)
        {
            if (num == 0)
            {
                break;
            }

            ItemSlot itemSlot = itemSlotsWithType[j];
            int num2 = itemSlot.quantity;
            if (num2 > num)
            {
                itemSlot.quantity -= num;
                num = 0;
            }
            else
            {
                num -= num2;
                itemSlot.quantity = 0;
                itemSlot.itemPrefab = null;
            }
        }

        return count - num;
    }

    /// <summary>
    /// The requested mode may be adjusted by TrySetFiremode to one the gun supports.
    /// </summary>
    public void SetWeaponFireMode(Pickup.EquipSlots equipSlot, int firemode, bool isMainWeapon = true)
    {
        WeaponSlot weaponSlot = GetWeaponSlot(equipSlot);
        if (isMainWeapon)
        {
            weaponSlot.Slot01.TrySetFiremode(firemode);
        }
        else
        {
            weaponSlot.Slot02.TrySetFiremode(firemode);
        }
    }

    /// <summary>
    /// The boolean result of PickupToBackpack is discarded. The UI redraw happens only for the
    /// local player.
    /// </summary>
    public void AddItem(Pickup objectToPickUp, int quanitity)
    {
        this.PickupToBackpack(objectToPickUp, quanitity);
        if (this.player == Player.localPlayer)
        {
            InventoryUI.Redraw();
        }
    }

    public int HowManyExistsInInventoryOfType(int itemIndex)
    {
        int num = 0;
        ItemSlot[] itemSlotsWithType = GetItemSlotsWithType(itemIndex);
        for (int i = 0; i < itemSlotsWithType.Length; i++)
        {
            num += itemSlotsWithType[i].quantity;
        }

        return num;
    }

    /// <summary>
    /// An unknown slot is skipped silently, yet the UI is still redrawn.
    /// </summary>
    public void SetWeaponAmmo(Pickup.EquipSlots weaponSlot, bool slot01, int bullets)
    {
        WeaponSlot weaponSlot2 = GetWeaponSlot(weaponSlot);
        if (slot01)
        {
            if (weaponSlot2 != null && weaponSlot2.Slot01 != null)
            {
                weaponSlot2.Slot01.ammo = bullets;
            }
        }
        else if (weaponSlot2 != null && weaponSlot2.Slot02 != null)
        {
            weaponSlot2.Slot02.ammo = bullets;
        }

        InventoryUI.Redraw();
    }

    /// <summary>
    /// Returns 0 for an unknown slot.
    /// </summary>
    public int GetWeaponAmmo(Pickup.EquipSlots slot, bool isMainWeapon = true)
    {
        WeaponSlot weaponSlot = GetWeaponSlot(slot);
        if (isMainWeapon)
        {
            if (weaponSlot != null && weaponSlot.Slot01 != null)
            {
                return weaponSlot.Slot01.ammo;
            }
        }
        else if (weaponSlot != null && weaponSlot.Slot02 != null)
        {
            return weaponSlot.Slot02.ammo;
        }

        return 0;
    }

    public int GetWeaponFireMode(Pickup.EquipSlots slot, bool isMainWeapon = true)
    {
        return GetWeaponSlot(slot).GetWeaponFireMode(isMainWeapon);
    }

    /// <summary>
    /// Totals the grenades held in the backpack by item index; GrenadeSlots are not counted.
    /// Example: stacks of 2 and 3 of the same index give one Stack of 5 with the first stack's
    /// prefab.
    /// </summary>
    public Stack[] GetAllGrenadesInSlots()
    {
        Dictionary<int, Stack> dictionary = new Dictionary<int, Stack>();
        for (int i = 0; i < ItemSlots.Length; i++)
        {
            if (ItemSlots[i].itemPrefab != null && ItemSlots[i].itemPrefab.weaponType == Pickup.WeaponType.Grenade)
            {
                if (!dictionary.ContainsKey(ItemSlots[i].itemPrefab.m_itemIndex))
                {
                    dictionary.Add(ItemSlots[i].itemPrefab.m_itemIndex, new Stack(ItemSlots[i]));
                }
                else
                {
                    // Stack is a struct, so the modified copy must be written back into the
                    // dictionary.
                    Stack value = dictionary[ItemSlots[i].itemPrefab.m_itemIndex];
                    value.Quantity += ItemSlots[i].quantity;
                    dictionary[ItemSlots[i].itemPrefab.m_itemIndex] = value;
                }
            }
        }

        return dictionary.Values.ToArray();
    }

    public ItemSlot[] GetItemSlotsWithType(int index)
    {
        List<ItemSlot> list = new List<ItemSlot>();
        for (int i = 0; i < ItemSlots.Length; i++)
        {
            if (ItemSlots[i].itemPrefab != null && ItemSlots[i].itemPrefab.m_itemIndex == index)
            {
                list.Add(ItemSlots[i]);
            }
        }

        return list.ToArray();
    }

    /// <summary>
    /// Uses the same routing as PickupItem, but checks only. A weapon is always accepted because a
    /// full set of slots leads to a swap rather than a refusal.
    /// </summary>
    public bool CanPickUp(Pickup p)
    {
        switch (p.weaponType)
        {
            case Pickup.WeaponType.Weapon:
                return true;
            case Pickup.WeaponType.Blessing:
                return CanPickupBlessing();
            case Pickup.WeaponType.Grenade:
                return CanPickupGrenade();
            default:
                return CanPickupToBackpack();
        }

        bool CanPickupGrenade()
        {
            PickupDataEntry dataEntry = LootDatabase.Instance.GetDataEntry(p.m_itemIndex);
            for (int i = 0; i < this.GrenadeSlots.Length; i++)
            {
                if (this.GrenadeSlots[i].Pickup == null)
                {
                    return true;
                }

                if (this.GrenadeSlots[i].Pickup.m_itemIndex == p.m_itemIndex)
                {
                    return true;
                }
            }

            return CanPickupToBackpack();
        }

        bool CanPickupBlessing()
        {
            PickupDataEntry dataEntry = LootDatabase.Instance.GetDataEntry(p.m_itemIndex);
            for (int i = 0; i < BlessingSlots.Length; i++)
            {
                if (BlessingSlots[i] == null)
                {
                    return true;
                }
            }

            return CanPickupToBackpack();
        }

        // Follows the same rules as PickupToBackpack: a matching stackable stack with enough room
        // counts, otherwise any free slot does.
        bool CanPickupToBackpack()
        {
            PickupDataEntry dataEntry = LootDatabase.Instance.GetDataEntry(p.m_itemIndex);
            int num = p.m_quanitity;
            if (InventoryUtility.IsStackable(p))
            {
                ItemSlot[] itemSlotsWithType = GetItemSlotsWithType(p.m_itemIndex);
                if (itemSlotsWithType.Length != 0)
                {
                    for (int i = 0; i < itemSlotsWithType.Length; i++)
                    {
                        int num2 = itemSlotsWithType[i].EmptySpaceInStack();
                        if (num2 > num)
                        {
                            return true;
                        }

                        num -= num2;
                    }
                }
            }

            for (int j = 0; j < ItemSlots.Length; j++)
            {
                if (ItemSlots[j].itemPrefab == null)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// The weapon branch redraws inside PickupWeapon and always reports success. Attachments are
    /// stored in the backpack like ordinary items.
    /// </summary>
    public bool PickupItem(Pickup p)
    {
        switch (p.weaponType)
        {
            case Pickup.WeaponType.Weapon:
                PickupWeapon(p);
                return true;
            case Pickup.WeaponType.Blessing:
            {
                bool result = PickupBlessing(p);
                InventoryUI.Redraw();
                return result;
            }
            case Pickup.WeaponType.Grenade:
            {
                bool result2 = PickupGrenade(p);
                InventoryUI.Redraw();
                return result2;
            }
            case Pickup.WeaponType.WeaponAttatchment:
            {
                bool result3 = this.PickupToBackpack(p, p.m_quanitity);
                InventoryUI.Redraw();
                return result3;
            }
            default:
            {
                bool result4 = this.PickupToBackpack(p, p.m_quanitity);
                InventoryUI.Redraw();
                return result4;
            }
        }
    }

    /// <summary>
    /// Grenade slots are scanned in index order, and the first one that is empty or holds the same
    /// item index takes the whole pickup. When all three hold other grenade types, the pickup goes
    /// to the backpack.
    /// </summary>
    private bool PickupGrenade(Pickup p)
    {
        Pickup pickup = LootDatabase.Instance.GetDataEntry(p.m_itemIndex).pickup;
        for (int i = 0; i < this.GrenadeSlots.Length; i++)
        {
            if (this.GrenadeSlots[i].Pickup == null)
            {
                this.GrenadeSlots[i] = new Stack(pickup, p.m_quanitity);
                InventoryUI.Redraw();
                return true;
            }

            if (this.GrenadeSlots[i].Pickup.m_itemIndex == p.m_itemIndex)
            {
                this.GrenadeSlots[i].Quantity += p.m_quanitity;
                return true;
            }
        }

        return PickupToBackpack(p, p.m_quanitity);
    }

    /// <summary>
    /// Weapons are refused outright. A stackable item merges into the first stack of its index.
    /// Otherwise the remaining count starts a new stack in the first free slot, and false means the
    /// backpack had no room.
    /// </summary>
    public bool PickupToBackpack(Pickup p, int count)
    {
        if (p.weaponType == Pickup.WeaponType.Weapon)
        {
            return false;
        }

        Pickup pickup = LootDatabase.Instance.GetDataEntry(p.m_itemIndex).pickup;
        int num = count;
        if (InventoryUtility.IsStackable(p))
        {
            ItemSlot[] itemSlotsWithType = GetItemSlotsWithType(p.m_itemIndex);
            if (itemSlotsWithType.Length != 0)
            {
                for (int i = 0; i < itemSlotsWithType.Length; i++)
                {
                    int num2 = itemSlotsWithType[i].EmptySpaceInStack();
                    if (num2 > num)
                    {
                        itemSlotsWithType[i].quantity += num;
                        return true;
                    }

                    itemSlotsWithType[i].quantity += num2;
                    // The amount that did not fit carries over to the next stack, or to a new slot
                    // after the loop.
                    num -= num2;
                }
            }
        }

        for (int j = 0; j < ItemSlots.Length; j++)
        {
            if (ItemSlots[j].itemPrefab == null)
            {
                this.ItemSlots[j].itemPrefab = pickup;
                this.ItemSlots[j].quantity = num;
                if (this.player == Player.localPlayer)
                {
                    InventoryUI.OnItemPickedupIntoSlot(j);
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The UI is told about the blessing before the free-slot check, so this also happens when the
    /// blessing overflows into the backpack.
    /// </summary>
    private bool PickupBlessing(Pickup p)
    {
        Pickup pickup = LootDatabase.Instance.GetDataEntry(p.m_itemIndex).pickup;
        if (this.player == Player.localPlayer)
        {
            InventoryUI.instance.OnBlessingPickedup(pickup);
        }

        for (int i = 0; i < BlessingSlots.Length; i++)
        {
            if (BlessingSlots[i] == null)
            {
                BlessingSlots[i] = pickup;
                // Applies the new set of blessings right away, through the server in network
                // matches or through CurseHandler offline.
                UpdateBlessings();
                return true;
            }
        }

        return this.PickupToBackpack(p, p.m_quanitity);
    }

    public Pickup[] GetAllAttatchments(Pickup.EquipSlots slot)
    {
        WeaponSlot weaponSlot = GetWeaponSlot(slot);
        return weaponSlot.GetAllAttatchments();
    }

    /// <summary>
    /// Tries to place the weapon in order: free room in WeaponSlot03, then WeaponSlot01, then
    /// WeaponSlot02. After that it replaces in the currently held slot, where WeaponSlot03 counts
    /// only for one-handed weapons, and finally falls back to WeaponSlot01. Any weapons displaced
    /// are dropped by WeaponSlot.EquipWeapon.
    /// </summary>
    private void PickupWeapon(Pickup p)
    {
        p = LootDatabase.Instance.GetDataEntry(p.m_itemIndex).pickup;
        if (WeaponSlot03.HasSpaceForWeapon(p))
        {
            WeaponSlot03.EquipWeapon(p);
        }
        else if (WeaponSlot01.HasSpaceForWeapon(p))
        {
            Debug.Log(this.player.gameObject.name + " is picking up a weapon of type " + p.itemName + " into slot01 because it has space for it");
            WeaponSlot01.EquipWeapon(p);
        }
        else if (WeaponSlot02.HasSpaceForWeapon(p))
        {
            Debug.Log(this.player.gameObject.name + " is picking up a weapon of type " + p.itemName + " into slot02 because it has space for it");
            WeaponSlot02.EquipWeapon(p);
        }
        else if (this.player.m_weaponHandler.CurrentWeapon == Pickup.EquipSlots.WeaponSlot01)
        {
            Debug.Log(this.player.gameObject.name + " is picking up a weapon of type " + p.itemName + " into slot01 because it's the one selected and one neds to be swapped");
            this.WeaponSlot01.EquipWeapon(p);
        }
        else if (this.player.m_weaponHandler.CurrentWeapon == Pickup.EquipSlots.WeaponSlot02)
        {
            Debug.Log(this.player.gameObject.name + " is picking up a weapon of type " + p.itemName + " into slot02 because it's the one selected and one neds to be swapped");
            WeaponSlot02.EquipWeapon(p);
        }
        else if (this.player.m_weaponHandler.CurrentWeapon == Pickup.EquipSlots.WeaponSlot03 && p.OneHanded)
        {
            Debug.Log(this.player.gameObject.name + " is picking up a weapon of type " + p.itemName + " into slot02 because it's the one selected and one neds to be swapped");
            WeaponSlot03.EquipWeapon(p);
        }
        else
        {
            Debug.Log(this.player.gameObject.name + " is picking up a weapon of type " + p.itemName + " into slot01 because no slot is selected");
            this.WeaponSlot01.EquipWeapon(p);
        }

        InventoryUI.Redraw();
    }

    /// <summary>
    /// Uses the same order as the first three checks in PickupWeapon. A false result means a pickup
    /// would swap out a weapon.
    /// </summary>
    public bool HasSpaceForWeapon(Pickup p)
    {
        p = LootDatabase.Instance.GetDataEntry(p.m_itemIndex).pickup;
        if (this.WeaponSlot03.HasSpaceForWeapon(p))
        {
            return true;
        }

        if (this.WeaponSlot01.HasSpaceForWeapon(p))
        {
            return true;
        }

        if (this.WeaponSlot02.HasSpaceForWeapon(p))
        {
            return true;
        }

        return false;
    }

    public Pickup.EquipSlots GetLatestPickedUpInto => latestEquipedInto;

    /// <summary>
    /// Returns the live array, so writes through it change the inventory's blessing slots.
    /// </summary>
    public Pickup[] GetBlessings()
    {
        return BlessingSlots;
    }

    /// <summary>
    /// Only asks the interaction handler to drop the item by index and quantity. Removing it from
    /// slots is left to the caller.
    /// </summary>
    public void DropItem(Stack stack)
    {
        this.player.m_interactionHandler.Drop(stack.Pickup.m_itemIndex, stack.Quantity, false);
        if (player == Player.localPlayer)
        {
            InventoryUI.Redraw();
        }

        if (Player.usingInterface && Player.localPlayer.GetComponent<HasControl>().hasControl)
        {
            FMODUnity.RuntimeManager.PlayOneShot("{dc2d7258-9f1f-477e-9d50-66d8c2256167}");
        }
    }

    /// <summary>
    /// Swaps only the three attachment references between WeaponSlot01 and WeaponSlot02. Weapons,
    /// ammo and WeaponSlot03 are unchanged.
    /// </summary>
    public void FlipAttatchments()
    {
        Pickup muzzleAttatchment = WeaponSlot01.MuzzleAttatchment;
        Pickup scopeAttatchment = WeaponSlot01.ScopeAttatchment;
        Pickup utlityAttatchment = WeaponSlot01.UtlityAttatchment;
        WeaponSlot01.MuzzleAttatchment = WeaponSlot02.MuzzleAttatchment;
        WeaponSlot01.ScopeAttatchment = WeaponSlot02.ScopeAttatchment;
        WeaponSlot01.UtlityAttatchment = WeaponSlot02.UtlityAttatchment;
        WeaponSlot02.MuzzleAttatchment = muzzleAttatchment;
        WeaponSlot02.ScopeAttatchment = scopeAttatchment;
        WeaponSlot02.UtlityAttatchment = utlityAttatchment;
    }

    /// <summary>
    /// Only runs for the local player. Offline, every index is cleared and reapplied. When the
    /// cleared curse has the same name as the blessing in that slot, equipedLocal is false and the
    /// UI equip notice is skipped. Empty slots are only cleared.
    /// </summary>
    public void UpdateBlessings()
    {
        if (player == Player.localPlayer)
        {
            if (PhotonServerConnector.IsNetworkMatch)
            {
                Player.localPlayer.GetComponent<Landfall.Network.NetworkPlayer>().ClientRequestChangeBlessings();
            }
            else
            {
                CurseHandler component = player.GetComponent<CurseHandler>();
                for (int i = 0; i < BlessingSlots.Length; i++)
                {
                    if (BlessingSlots[i] != null)
                    {
                        Curse currentBlessing = BlessingSlots[i].GetComponent<BlessingPickup>().currentBlessing;
                        Curse curse = component.ClearBlessing(i);
                        bool equipedLocal = true;
                        if (curse && curse.curseName == currentBlessing.curseName)
                        {
                            equipedLocal = false;
                        }

                        if (equipedLocal)
                        {
                            InventoryUI.instance.OnBlessingEquiped(BlessingSlots[i]);
                        }

                        component.ApplyCurse(currentBlessing, equipedLocal, false, i);
                    }
                    else
                    {
                        component.ClearBlessing(i);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The soul item index always counts as in use. Otherwise, both sub-slots of all three weapon
    /// slots are checked.
    /// </summary>
    public bool IsUsingAmmoType(int m_itemIndex)
    {
        if (m_itemIndex == PhotonServerHandler.SOUL_ITEM_INDEX)
        {
            return true;
        }

        if (WeaponSlot01.IsUsingAmmoType(m_itemIndex))
        {
            return true;
        }

        if (WeaponSlot02.IsUsingAmmoType(m_itemIndex))
        {
            return true;
        }

        if (WeaponSlot03.IsUsingAmmoType(m_itemIndex))
        {
            return true;
        }

        return false;
    }
}
