using UnityEngine;

/// <summary>
/// A blessing or curse. CurseHandler spawns a copy under the player, so the effect scripts beside
/// it find the player and the curse with GetComponentInParent. Rarity values are sent over the
/// network as bytes.
/// </summary>
public class Curse : MonoBehaviour
{
    public enum Rarity : byte
    {
        Common,
        Rare,
        Epic,
        Legendary
    }

    public string curseName;

    public Rarity rarity;

    public CurseStatDescription[] statDescriptions = new CurseStatDescription[0];
}
