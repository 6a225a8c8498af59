using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Applies a player's curses and up to three blessings. Each applied curse is a copy of its prefab
/// spawned under the player, so its effect scripts run for as long as it is held; removing it
/// destroys the copy. Curses and blessings are matched by curseName, because the database hands
/// out prefabs while this keeps the spawned copies.
/// </summary>
public class CurseHandler : MonoBehaviour
{
    public List<Curse> currentCurses = new List<Curse>();

    public Curse[] currentBlessings = new Curse[3];

    private Player player;

    private GloriaHandler gloriaHandler;

    private void Awake()
    {
        player = GetComponent<Player>();
        gloriaHandler = GetComponentInChildren<GloriaHandler>();
    }

    /// <summary>
    /// A blessing goes into the given slot, or the first free slot when index is negative. visual
    /// shows the change: the blessing's halo for that slot and, for the local player, an inventory
    /// redraw. In a network match the copy's sync watchers register with the server handler under
    /// a negative index of their own, as a locally fired projectile's does.
    /// </summary>
    public void ApplyCurse(Curse curse, bool visual, bool isCurse, int index = -1)
    {
        Curse spawned = Instantiate(curse, transform);
        if (Landfall.Network.PhotonServerConnector.IsNetworkMatch)
        {
            foreach (Landfall.Network.ProjectileSyncWatcher watcher in spawned.GetComponentsInChildren<Landfall.Network.ProjectileSyncWatcher>(true))
            {
                watcher.Init(Random.Range(int.MinValue, 0), player == Player.localPlayer);
            }
        }
        if (isCurse)
        {
            currentCurses.Add(spawned);
        }
        else
        {
            if (index < 0)
            {
                index = System.Array.IndexOf(currentBlessings, null);
            }
            currentBlessings[index] = spawned;
            if (visual && gloriaHandler)
            {
                gloriaHandler.AddGloria(spawned, index);
            }
        }
        if (visual && player == Player.localPlayer)
        {
            InventoryUI.Redraw();
        }
    }

    public void RemoveCurse(Curse curse, bool visual)
    {
        Curse applied = currentCurses.Find(c => c.curseName == curse.curseName);
        if (applied)
        {
            currentCurses.Remove(applied);
            Destroy(applied.gameObject);
        }
        if (visual && player == Player.localPlayer)
        {
            InventoryUI.Redraw();
        }
    }

    /// <summary>
    /// Empties the slot and returns the blessing that was in it, or null. The copy is destroyed at
    /// the end of the frame, so the returned object can still be read until then.
    /// </summary>
    public Curse ClearBlessing(int index)
    {
        Curse blessing = currentBlessings[index];
        if (blessing)
        {
            Destroy(blessing.gameObject);
        }
        currentBlessings[index] = null;
        return blessing;
    }

    /// <summary>
    /// Empties all three slots and returns how many held a blessing.
    /// </summary>
    public int ClearBlessings(out Curse blessing1, out Curse blessing2, out Curse blessing3)
    {
        blessing1 = ClearBlessing(0);
        blessing2 = ClearBlessing(1);
        blessing3 = ClearBlessing(2);
        return (blessing1 ? 1 : 0) + (blessing2 ? 1 : 0) + (blessing3 ? 1 : 0);
    }
}
