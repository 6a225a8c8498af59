public static class InventoryUtility
{
    /// <summary>
    /// Weapons, blessings and attachments take one backpack slot each; every other item stacks by
    /// item index.
    /// </summary>
    public static bool IsStackable(Pickup p)
    {
        switch (p.weaponType)
        {
            case Pickup.WeaponType.Weapon:
            case Pickup.WeaponType.Blessing:
            case Pickup.WeaponType.WeaponAttatchment:
                return false;
            default:
                return true;
        }
    }

    /// <summary>
    /// Barrel attachments go to the muzzle slot and laser sights to the utility slot; every scope
    /// strength shares the scope slot.
    /// </summary>
    public static AttatchmentType ConvertAttatchSlot(TABGWeapon.AttatchSlot attatchSlot)
    {
        switch (attatchSlot)
        {
            case TABGWeapon.AttatchSlot.BarrelAttatchment:
                return AttatchmentType.Muzzle;
            case TABGWeapon.AttatchSlot.LaserSight:
                return AttatchmentType.Utlity;
            default:
                return AttatchmentType.Scope;
        }
    }
}
