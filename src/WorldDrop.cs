/*
 * Represents a loot drop in the world. Init fires the event that matches a rarity, with none for
 * Common. InitIndex records the drop's network index and, for the first drop only, a server
 * handler shared by all drops. ClickToOpen sends an interact request through that handler,
 * RecieveAndDoOpen fires openEvent, and GetSpawnPos returns a child position from a rarity's spawn
 * group.
 */
using Landfall.Network;
using UnityEngine;
using UnityEngine.Events;

public class WorldDrop : MonoBehaviour
{
    public GameObject rareSpawns;
    public GameObject epicSpawns;
    public GameObject legendarySpawns;

    public UnityEvent rareEvent;
    public UnityEvent epicEvent;
    public UnityEvent legendaryEvent;

    public int NetworkIndex { get; private set; }

    /// <summary>
    /// Static, so every drop uses the handler passed in the first InitIndex call; later ones are
    /// ignored.
    /// </summary>
    static PhotonServerHandler m_ServerHandler;

    public void Init(Curse.Rarity rarity)
    {
        switch (rarity)
        {
            case Curse.Rarity.Common:
                break;
            case Curse.Rarity.Rare:
                rareEvent.Invoke();
                break;
            case Curse.Rarity.Epic:
                epicEvent.Invoke();
                break;
            case Curse.Rarity.Legendary:
                legendaryEvent.Invoke();
                break;
            default:
                break;
        }
    }

    public void InitIndex(int networkIndex, PhotonServerHandler serverHandler)
    {
        NetworkIndex = networkIndex;
        if (m_ServerHandler == null)
            m_ServerHandler = serverHandler;
    }

    public void ClickToOpen()
    {
        m_ServerHandler.RequestClickInteract(this);
    }

    public void RecieveAndDoOpen()
    {
        openEvent.Invoke();
    }

    public UnityEvent openEvent;
    public Transform spawnPos;

    internal Vector3 GetSpawnPos(int rarity = 0, int spawnID = 0)
    {
        // Here rarity is a plain int, not Curse.Rarity: 1 selects epicSpawns, 2 selects
        // legendarySpawns, and any other value uses rareSpawns. spawnID must be a valid child
        // index of that group, so spawnID 3 needs at least four children.
        GameObject spawnGroup = rareSpawns;
        if (rarity== 1)
            spawnGroup = epicSpawns;
        else if (rarity == 2)
            spawnGroup = legendarySpawns;

        return spawnGroup.transform.GetChild(spawnID).transform.position;
    }
}
