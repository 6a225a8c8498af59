/*
 * Mod sets behave as values: each operator returns a new object and leaves both operands
 * unchanged. The defaults are neutral (0 for Add fields and 1 for multipliers), so adding a fresh
 * instance changes nothing. Adding a set and then subtracting the same set returns the starting
 * values, provided every multiplier in it is non-zero. Health and GetRateOfFire read the combined
 * values.
 */
using System;

/// <summary>
/// Stackable character stat modifiers. Adding mods sums the Add fields and multiplies the
/// Multiplier fields; subtracting undoes exactly that, so a blessing's mods can be taken off again.
/// </summary>
[Serializable]
public class CharacterStatMods
{
    /// <summary>
    /// healthMultiplier does not scale the adds. Health is the product of the multipliers plus the
    /// sum of the adds, so sets (×1.2, +0) and (×1, +0.3) give 1.2 + 0.3 = 1.5.
    /// </summary>
    public float healthAdd;

    public float healthMultiplier = 1f;

    public float movementSpeedAdd;

    public float speedMultiplier = 1f;

    public float sizeMultiplier = 1f;

    public float selfKnockbackMultiplier = 1f;

    public float lifeStealAdd;

    public float regenerationAdd;

    public float bulletSpeedMultiplier = 1f;

    public float spreadAdd;

    public float spreadMultiplier = 1f;

    public float reloadSpeedMultiplier = 1f;

    public float magSizeMultiplier = 1f;

    public float healingMultipier = 1f;

    public float healingSpeedMultipier = 1f;

    /// <summary>
    /// Extra fire rate for each point of missing health, e.g. 0.01 fires twice as fast at 0 health.
    /// </summary>
    public float fireRatePerMissingHealth;

    /// <summary>
    /// Health scale relative to a base of 1; healthAdd 0.5 with multiplier 1 gives 1.5.
    /// </summary>
    public float Health()
    {
        return healthMultiplier + healthAdd;
    }

    /// <summary>
    /// Grows linearly from 1 at zero missing health. With fireRatePerMissingHealth 0.02 and 25
    /// missing health it gives 1 + 0.5 = 1.5, and a negative rate lowers it instead.
    /// </summary>
    public float GetRateOfFire(float missingHealth)
    {
        return 1f + fireRatePerMissingHealth * missingHealth;
    }

    /// <summary>
    /// The Add fields and fireRatePerMissingHealth are summed and every other field is multiplied,
    /// so speedMultiplier 1.2 and 1.5 give 1.8. Swapping the operands gives the same result.
    /// </summary>
    public static CharacterStatMods operator +(CharacterStatMods a, CharacterStatMods b)
    {
        return new CharacterStatMods
        {
            healthAdd = a.healthAdd + b.healthAdd,
            healthMultiplier = a.healthMultiplier * b.healthMultiplier,
            movementSpeedAdd = a.movementSpeedAdd + b.movementSpeedAdd,
            speedMultiplier = a.speedMultiplier * b.speedMultiplier,
            sizeMultiplier = a.sizeMultiplier * b.sizeMultiplier,
            selfKnockbackMultiplier = a.selfKnockbackMultiplier * b.selfKnockbackMultiplier,
            lifeStealAdd = a.lifeStealAdd + b.lifeStealAdd,
            regenerationAdd = a.regenerationAdd + b.regenerationAdd,
            bulletSpeedMultiplier = a.bulletSpeedMultiplier * b.bulletSpeedMultiplier,
            spreadAdd = a.spreadAdd + b.spreadAdd,
            spreadMultiplier = a.spreadMultiplier * b.spreadMultiplier,
            reloadSpeedMultiplier = a.reloadSpeedMultiplier * b.reloadSpeedMultiplier,
            magSizeMultiplier = a.magSizeMultiplier * b.magSizeMultiplier,
            healingMultipier = a.healingMultipier * b.healingMultipier,
            healingSpeedMultipier = a.healingSpeedMultipier * b.healingSpeedMultipier,
            fireRatePerMissingHealth = a.fireRatePerMissingHealth + b.fireRatePerMissingHealth
        };
    }

    /// <summary>
    /// Undoes +: sums are subtracted and products divided, so 1.8 / 1.5 brings speedMultiplier back
    /// to 1.2. A zero multiplier in b divides by zero and gives infinity or NaN, so sets that will
    /// be removed need non-zero multipliers.
    /// </summary>
    public static CharacterStatMods operator -(CharacterStatMods a, CharacterStatMods b)
    {
        return new CharacterStatMods
        {
            healthAdd = a.healthAdd - b.healthAdd,
            healthMultiplier = a.healthMultiplier / b.healthMultiplier,
            movementSpeedAdd = a.movementSpeedAdd - b.movementSpeedAdd,
            speedMultiplier = a.speedMultiplier / b.speedMultiplier,
            sizeMultiplier = a.sizeMultiplier / b.sizeMultiplier,
            selfKnockbackMultiplier = a.selfKnockbackMultiplier / b.selfKnockbackMultiplier,
            lifeStealAdd = a.lifeStealAdd - b.lifeStealAdd,
            regenerationAdd = a.regenerationAdd - b.regenerationAdd,
            bulletSpeedMultiplier = a.bulletSpeedMultiplier / b.bulletSpeedMultiplier,
            spreadAdd = a.spreadAdd - b.spreadAdd,
            spreadMultiplier = a.spreadMultiplier / b.spreadMultiplier,
            reloadSpeedMultiplier = a.reloadSpeedMultiplier / b.reloadSpeedMultiplier,
            magSizeMultiplier = a.magSizeMultiplier / b.magSizeMultiplier,
            healingMultipier = a.healingMultipier / b.healingMultipier,
            healingSpeedMultipier = a.healingSpeedMultipier / b.healingSpeedMultipier,
            fireRatePerMissingHealth = a.fireRatePerMissingHealth - b.fireRatePerMissingHealth
        };
    }
}
