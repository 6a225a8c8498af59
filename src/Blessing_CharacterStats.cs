using UnityEngine;

/// <summary>
/// A blessing or curse that changes the character's stats: the mods are added when it starts
/// under a player and taken off again when it is destroyed.
/// </summary>
public class Blessing_CharacterStats : Curse
{
    public CharacterStatMods stats;

    private Player player;

    private bool statsAreOn;

    private void Awake()
    {
        player = GetComponentInParent<Player>();
    }

    private void Start()
    {
        if (player)
        {
            player.ChangeStats(stats, true);
            statsAreOn = true;
        }
    }

    private void OnDestroy()
    {
        if (player && statsAreOn)
        {
            player.ChangeStats(stats, false);
        }
        statsAreOn = false;
    }
}
