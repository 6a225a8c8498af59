/*
 * Turns incoming Photon event payloads into client-side game changes: projectile sync, spell
 * drops, curses and blessings, money and scores, loot and soul drops, player effects, state, gear
 * and landing, plane and ring progress, forced spectating, gravestones, and per-player relayed
 * packages. Each handler takes the byte array stored under EventKey.CustomEventContent and reads
 * it field by field in the exact order the payload was written, so reading any field out of order
 * shifts every later value. A player index is then resolved through FindAlivePlayer,
 * FindDeadPlayer or FindPlayer, and the result goes to the player's client record and, when one
 * exists, its NetworkPlayerHandler. Dictionaries keyed by network index tie handlers together:
 * projectile watchers are re-keyed once the server assigns an index, and spell drops are
 * registered on spawn and looked up on open. KillLocalPlayer sends data the other way, as a
 * PlayerDied operation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;
using TABGPhoton.Common;
using System.IO;
using System.Text;
using System;

//this class handles all the photon events that we are interested in knowing
//eg: the ring moving, the plane moving etc

namespace Landfall.Network {
public partial class PhotonServerHandler : MonoBehaviour
{
    /// <summary>
    /// Handles one projectile sync package. It looks up the watcher by index, reads one typed
    /// value, passes it to the matching watcher method, and then calls DoStuff on the same watcher.
    /// </summary>
    IEnumerator IHandleProjectileSyncEvent(EventData data)
    {
        // Yielding before decoding means StartCoroutine returns to the event callback before any
        // of the payload is read.
        yield return new WaitForSeconds(0f);
        int index;
        using (MemoryStream stream = new MemoryStream((byte[])data.Parameters[(byte)EventKey.CustomEventContent]))
        using (BinaryReader binaryReader = new BinaryReader(stream))
        {
            // The header is the int32 watcher index followed by the one-byte final flag.
            index = binaryReader.ReadInt32();
            bool isFinalPackage = binaryReader.ReadBoolean();
            // These three bytes are skipped unread, so the type byte always comes from offset 8 (4
            // for the index, 1 for the flag, 3 skipped).
            binaryReader.ReadBytes(3);

            // A final package only retires the watcher. Nothing after the header is read, and the
            // DoStuff call at the end is not reached.
            if(isFinalPackage)
            {
                RemoveSyncWatcher(index);
                yield break;
            }

            // Packages for an index with no registered watcher are dropped here. This includes
            // packages that arrive after the final one has removed the watcher.
            if (!m_ProjectileSyncInPlay.ContainsKey(index)) yield break;

            ProjectileSyncWatcher watcher = m_ProjectileSyncInPlay[index];

            // The type byte decides how many bytes follow. For example, Int reads 4, Vector3 reads
            // 12, and RigidBodyVector3 reads 2 + 12.
            SyncProjectileDataType type = (SyncProjectileDataType) binaryReader.ReadByte();

            switch (type)
            {
                case SyncProjectileDataType.Int:
                    //read int
                    int i = binaryReader.ReadInt32();

                    watcher.DoStuffWithInt(i);

                    break;
                case SyncProjectileDataType.Byte:
                    byte b = binaryReader.ReadByte();
                    watcher.DoStuffWithByte(b);
                    break;
                case SyncProjectileDataType.ByteBool:
                    byte _b = binaryReader.ReadByte();
                    bool _bool = binaryReader.ReadBoolean();
                    watcher.DoStuffWithByteBool(_b, _bool);
                    break;
                case SyncProjectileDataType.Vector3:
                    Vector3 v = new Vector3(binaryReader.ReadSingle(), binaryReader.ReadSingle(), binaryReader.ReadSingle());
                    watcher.DoStuffWithVector3(v);
                    break;
                case SyncProjectileDataType.Vector3Vector3:
                    Vector3 v1 = new Vector3(binaryReader.ReadSingle(), binaryReader.ReadSingle(), binaryReader.ReadSingle());
                    Vector3 v2 = new Vector3(binaryReader.ReadSingle(), binaryReader.ReadSingle(), binaryReader.ReadSingle());

                    watcher.DoStuffWithTwoVector3(v1, v2);

                    break;
                case SyncProjectileDataType.Float:

                    float f = binaryReader.ReadSingle();

                    watcher.DoStuffWithFloat(f);

                    break;

                case SyncProjectileDataType.Bool:

                    // Unlike ReadBoolean, this counts only a byte equal to 1 as true. A sent value
                    // of 2 gives false here.
                    bool boolValue = binaryReader.ReadByte() == 1;
                    watcher.DoStuffWithBool(boolValue);

                    break;
                case SyncProjectileDataType.RigidBody:
                    //read where to get rigidbody from
                    byte playerIndex = binaryReader.ReadByte();
                    byte rigIndex = binaryReader.ReadByte();

                    // The rigidbody is found through a living player's network handler. If the
                    // player is dead, missing or has no handler, the watcher gets no rigidbody,
                    // but the closing DoStuff still runs.
                    TABGPlayerClient player = FindAlivePlayer(playerIndex);

                    if(player != null && player.NetworkPlayerHandler)
                    {
                        
                        Rigidbody rig = player.NetworkPlayerHandler.GetRigidBody(rigIndex);
                        watcher.DoStuffWithRig(rig);
                    }

                    break;
                case SyncProjectileDataType.RigidBodyVector3:
                    //read where to get rigidbody from
                    byte playerIndex1 = binaryReader.ReadByte();
                    byte rigIndex1 = binaryReader.ReadByte();
                    // The vector is read before the player lookup, so all of its bytes are
                    // consumed whether or not the player is found.
                    Vector3 vec = new Vector3(binaryReader.ReadSingle(), binaryReader.ReadSingle(), binaryReader.ReadSingle());

                    TABGPlayerClient player1 = FindAlivePlayer(playerIndex1);

                    if (player1 != null && player1.NetworkPlayerHandler)
                    {

                        Rigidbody rig = player1.NetworkPlayerHandler.GetRigidBody(rigIndex1);
                        watcher.DoStuffWithRigAndVector3(rig,vec);
                    }

                    break;
                default:
                    break;
            }
        }
        // This runs after the typed value is delivered, including for unknown types that fell
        // through the default branch. It runs only if the watcher is still registered under the
        // index.
        if (m_ProjectileSyncInPlay.ContainsKey(index))
            m_ProjectileSyncInPlay[index].DoStuff(true, false, true,false);
    }

    /// <summary>
    /// Public entry point for projectile sync events. Decoding runs as a coroutine hosted on this
    /// component.
    /// </summary>
    public void HandleProjectileSyncEvent(EventData data)
    {
        StartCoroutine(IHandleProjectileSyncEvent(data));
    }

    /// <summary>
    /// The payload is two int32 values: the index the client used locally for the projectile, then
    /// the index the server assigned to it.
    /// </summary>
    public void HandlePlayerFireSyncReturn(EventData data)
    {
        int localIndex;
        int recievedIndex;

        using (MemoryStream stream = new MemoryStream((byte[])data.Parameters[(byte)EventKey.CustomEventContent]))
        using (BinaryReader binaryReader = new BinaryReader(stream))
        {
            localIndex = binaryReader.ReadInt32();
            recievedIndex = binaryReader.ReadInt32();
        }

        Debug.Log("Localindex: " + localIndex + " NEw index: " + recievedIndex);

        // If no watcher exists under the local index, the server index is logged and discarded,
        // and nothing is re-keyed.
        if (!m_ProjectileSyncInPlay.ContainsKey(localIndex))
        {
            Debug.LogError("Cannot find local sync index thing, index: " + localIndex);
            return;
        }

        ProjectileSyncWatcher watcher = m_ProjectileSyncInPlay[localIndex];
        // The watcher is re-initialised with the server index and then moved to that key. Later
        // sync packages carry the server index, so without the move they would be dropped.
        // Dictionary.Add throws if the server index is already registered.
        watcher.Init(recievedIndex, true);

        m_ProjectileSyncInPlay.Remove(localIndex);
        m_ProjectileSyncInPlay.Add(recievedIndex, watcher);
    }

    /// <summary>
    /// The payload is the int32 drop index, a one-byte item count (0–255), then 12 bytes per item:
    /// unique identifier, map index and quantity. A count of 2 therefore means 4 + 1 + 24 bytes in
    /// total.
    /// </summary>
    public void HandleSpellDropOpened(EventData data)
    {
        int index, lootcount;
        List<WeaponStub> loot = new List<WeaponStub>();
        int uniqueiden, mapindex, quantity;

        using (MemoryStream stream = new MemoryStream((byte[])data.Parameters[(byte)EventKey.CustomEventContent]))
        using (BinaryReader binaryReader = new BinaryReader(stream))
        {
            index = binaryReader.ReadInt32();

            // The drop must already have been registered by SpawnSpellDrop under this index. Its
            // lookup comes before any item is read.
            WorldDrop drop = m_SpellDropsInPlay[index];

            lootcount = binaryReader.ReadByte();

            for(int i = 0; i < lootcount; i++)
            {
                uniqueiden = binaryReader.ReadInt32();
                mapindex = binaryReader.ReadInt32();
                quantity = binaryReader.ReadInt32();

                // Every item gets the same spawn position, from GetSpawnPos(0, 0) on the drop.
                loot.Add(new WeaponStub { Index = mapindex, UniqueIdentifier = uniqueiden, Quantity = quantity, SpawnPosition = drop.GetSpawnPos(0,0) });
            }
        }

        // The drop plays its opening before its items are queued for spawning.
        OpenSpellDrop(index);

        // Items are keyed by map index, not by unique identifier. Two items with map index 7 in
        // one drop would use the same key 7.
        foreach (WeaponStub w in loot)
            m_weaponsToSpawn.Add(w.Index, w);
    }
    private void OpenSpellDrop(int index)
    {
        m_SpellDropsInPlay[index].RecieveAndDoOpen();
    }

    /// <summary>
    /// The payload is an int32 index, three floats for the position and one byte for rarity: 17
    /// bytes in total.
    /// </summary>
    public void HandleSpellDrop(EventData data)
    {
        int index;
        Vector3 pos;
        Curse.Rarity rarity;

        using (MemoryStream stream = new MemoryStream((byte[])data.Parameters[(byte)EventKey.CustomEventContent]))
        using (BinaryReader binaryReader = new BinaryReader(stream))
        {
            index = binaryReader.ReadInt32();
            pos = new Vector3(binaryReader.ReadSingle(), binaryReader.ReadSingle(), binaryReader.ReadSingle());
            rarity = (Curse.Rarity)binaryReader.ReadByte();
        }

        SpawnSpellDrop(index, pos, rarity);
    }

    /// <summary>
    /// Creates the spell drop from the m_SpellDrop prefab and registers it under its network index,
    /// where HandleSpellDropOpened later finds it.
    /// </summary>
    void SpawnSpellDrop(int index, Vector3 pos, Curse.Rarity rarity)
    {

        Debug.Log("Spawning spell drop: " + index + " Pos: " + pos);

        WorldDrop spellDrop = Instantiate(m_SpellDrop, pos, Quaternion.identity).FetchComponent<WorldDrop>();
        // The index and owner are set before rarity is applied. The drop is then registered, and a
        // second spawn with the same index goes to Add again.
        spellDrop.InitIndex(index, this);
        spellDrop.Init(rarity);
        m_SpellDropsInPlay.Add(index, spellDrop);

        
    }
    /// <summary>
    /// 255 is the "no curse" marker. The player lookup runs before that check, and a player that
    /// is not found is ignored.
    /// </summary>
    void HandleAddCurse(byte cursedPlayer, byte curseID)
    {
        TABGPlayerClient towedResolver = FindAlivePlayer(cursedPlayer);

        if (towedResolver == null)
            return;

        //no curse
        if (curseID == 255) return;

        // The curse entry is looked up only after the 255 check, so the database is never queried
        // with the no-curse value.
        Curse curse = m_CurseDatabase.GetCurseDataEntry(curseID).curse;

        Debug.Log("Adding curse: " + curse.curseName + " To player: " + towedResolver.PlayerName);

        // The client record stores the curse id. The network player, when present, also gets it,
        // with an extra true flag.
        towedResolver.AddCurse(curseID);

        if (towedResolver.NetworkPlayerHandler != null)
        {
            towedResolver.NetworkPlayerHandler.AddCurse(curseID, true);
        }

        // The feed message is sent whether or not a network player handler exists.
        m_OnGlobalFeedAction?.Invoke(towedResolver.PlayerName + " RECIEVED THE CURSE OF: " + curse.curseName);
    }

    /// <summary>
    /// Mirror of HandleAddCurse. It returns without effect for a player who is not alive or for
    /// curse id 255; otherwise the curse is removed and the cleansing is announced in the feed.
    /// </summary>
    void HandleRemoveCurse(byte cleansedPlayer, byte curseToCleanse)
    {
        TABGPlayerClient towedResolver = FindAlivePlayer(cleansedPlayer);

        if (towedResolver == null)
            return;

        //no curse
        if (curseToCleanse == 255) return;

        Curse curse = m_CurseDatabase.GetCurseDataEntry(curseToCleanse).curse;

        Debug.Log("Cleansing curse: " + curse.curseName + " To player: " + towedResolver.PlayerName);

        towedResolver.RemoveCurse(curseToCleanse);

        if (towedResolver.NetworkPlayerHandler != null)
        {
            // The network player receives the resolved Curse object, while the client record gets
            // the raw id.
            towedResolver.NetworkPlayerHandler.RemoveCurse(curse);
        }

        m_OnGlobalFeedAction?.Invoke(towedResolver.PlayerName + " WAS CLEANSED OF: " + curse.curseName);
    }


    /// <summary>
    /// Replaces all three blessing slots of a living player at once. A slot value of -1 means the
    /// slot is empty.
    /// </summary>
    void HandleAddBlessing(byte blessedPlayer, int b1, int b2, int b3)
    {
        TABGPlayerClient blessedPlayerClient = FindAlivePlayer(blessedPlayer);

        if (blessedPlayerClient == null)
            return;

        //Pain but is what it is. this is the only way on the network for us to replace blessings. have to recreate the weapon on the client side much like when you drop/recieve blessings ON CLIENT

        Curse blessing = null;
        Curse second = null;
        Curse third = null;

        // Each id is a loot database entry whose prefab carries a BlessingPickup. For example, b1
        // = 12, b2 = -1, b3 = -1 resolves only the first slot and leaves second and third null.
        if (b1 != -1) blessing = m_LootDatabase.GetDataEntry(b1).prefab.GetComponent<BlessingPickup>().currentBlessing;
        if (b2 != -1) second = m_LootDatabase.GetDataEntry(b2).prefab.GetComponent<BlessingPickup>().currentBlessing;
        if (b3 != -1) third = m_LootDatabase.GetDataEntry(b3).prefab.GetComponent<BlessingPickup>().currentBlessing;

        // The client record gets the raw ids, -1 included. The network player gets the resolved
        // Curse objects, with null for empty slots.
        blessedPlayerClient.ReplaceBlessings(b1, b2, b3);

        if (blessedPlayerClient.NetworkPlayerHandler != null)
        {
            blessedPlayerClient.NetworkPlayerHandler.ReplaceBlessings(blessing, second, third);
        }
    }
        public void HandleTakeDamageEvent(EventData data)
    {
    }

    /// <summary>
    /// The payload is a one-byte count, then 5 bytes per player: a byte index and an int32 amount.
    /// A count of 2 means 11 bytes.
    /// </summary>
    public void HandleMoneyChanged(EventData data)
    {
        using (MemoryStream stream = new MemoryStream((byte[])data.Parameters[(byte)EventKey.CustomEventContent]))
        using (BinaryReader binaryReader = new BinaryReader(stream))
        {
            byte howMany = binaryReader.ReadByte();

            for(int i = 0; i < howMany; i++)
            {
                byte playerIndex = binaryReader.ReadByte();
                int newMoneyAmount = binaryReader.ReadInt32();

                // Only the entry for the local player reaches the money display. Every other entry
                // is read and logged only.
                if(playerIndex == LocalPlayer.PlayerIndex)
                {
                    GM_Money ins = GM_Money.instance;
                    // The Unity truth test skips a missing or destroyed money instance.
                    if (ins)
                        ins.MoneyChanged(newMoneyAmount);
                }

                Debug.Log("PLayer: " + playerIndex + "Money: " + newMoneyAmount);
            }
        }
    }

    /// <summary>
    /// The payload is a one-byte list count. Each list is then a one-byte length followed by that
    /// many boolean bytes.
    /// </summary>
    public void HandleScoresChanged(EventData data)
    {
        byte howMany;

        List<bool[]> scores = new List<bool[]>();

        using (MemoryStream stream = new MemoryStream((byte[])data.Parameters[(byte)EventKey.CustomEventContent]))
        using (BinaryReader binaryReader = new BinaryReader(stream))
        {
            howMany = binaryReader.ReadByte();

            for (int i = 0; i < howMany; i++)
            {
                // A list length of 0 yields an empty array, and no booleans are read for that
                // list.
                bool[] points = new bool[binaryReader.ReadByte()];

                for(int j = 0; j < points.Length; j++)
                    points[j] = binaryReader.ReadBoolean();

                scores.Add(points);
            }
        }

        // Only the first two lists reach SetPoints, and any others are ignored. With fewer than
        // two lists, indexing throws ArgumentOutOfRangeException before SetPoints is called.
        GM_PointCounter.instance?.SetPoints(scores[0], scores[1]);
    }

    /// <summary>
    /// The payload is three floats for the position, then the int32 prefab index and the int32
    /// unique id: 20 bytes in total.
    /// </summary>
    public void HandleLootDrop(EventData data)
    {
        Vector3 pos = new Vector3();
        int prefabIndex;
        int uniqueID;
        // Quantity is not sent, so every loot drop spawns a single item.
        int quantity = 1;

        using (MemoryStream stream = new MemoryStream((byte[])data.Parameters[(byte)EventKey.CustomEventContent]))
        using (BinaryReader binaryReader = new BinaryReader(stream))
        {
            pos.x = binaryReader.ReadSingle();
            pos.y = binaryReader.ReadSingle();
            pos.z = binaryReader.ReadSingle();

            prefabIndex = binaryReader.ReadInt32();
            uniqueID = binaryReader.ReadInt32();
        }

        SpawnItem(prefabIndex, uniqueID, quantity, pos);

    }

    /// <summary>
    /// The payload is the killed player's byte index, three position floats and the int32 unique
    /// id: 17 bytes. The item index is always SOUL_ITEM_INDEX.
    /// </summary>
    public void HandleSoulDrop(EventData data)
    {
        byte killedPlayer;

        int itemid  = SOUL_ITEM_INDEX;
        int quantity = 1;

        int uniqueID;
        Vector3 pos = new Vector3();
        GameObject itemGameObject;

        using (MemoryStream stream = new MemoryStream((byte[])data.Parameters[(byte)EventKey.CustomEventContent]))
        using (BinaryReader binaryReader = new BinaryReader(stream))
        {
            killedPlayer = binaryReader.ReadByte();

            pos.x = binaryReader.ReadSingle();
            pos.y = binaryReader.ReadSingle();
            pos.z = binaryReader.ReadSingle();

            uniqueID = binaryReader.ReadInt32();
        }

        TABGPlayerClient deadPlayer = FindDeadPlayer(killedPlayer);

        itemGameObject = SpawnItem(itemid, uniqueID, quantity, pos);

        // The spawned object gets its trajectory before the soul is recorded against the killed
        // player's index.
        DoTrejectoryForLootItem(itemGameObject, uniqueID);

        AddSoul(uniqueID, killedPlayer);
    }
    
	/// <summary>
	/// The payload is two bytes: the player being cleansed, then the curse id, where 255 means
	/// nothing is removed.
	/// </summary>
	public void HandleCurseCleansed(EventData data)
	{
        byte goodPerson, cursedBy;

        using (MemoryStream stream = new MemoryStream((byte[])data.Parameters[(byte)EventKey.CustomEventContent]))
        using (BinaryReader binaryReader = new BinaryReader(stream))
        {
            goodPerson = binaryReader.ReadByte();
            cursedBy = binaryReader.ReadByte();
        }

        HandleRemoveCurse(goodPerson, cursedBy);
    }

    /// <summary>
    /// The payload is one owner byte and three int32 loot ids: 13 bytes. The -1 initial values are
    /// always overwritten by the reads.
    /// </summary>
    public void HandleBlessingRecieved(EventData data)
    {
        byte owner;
        int weaponOne = -1, weaponTwo = -1, weaponThree = -1;

        using (MemoryStream stream = new MemoryStream((byte[])data.Parameters[(byte)EventKey.CustomEventContent]))
        using (BinaryReader binaryReader = new BinaryReader(stream))
        {
            owner = binaryReader.ReadByte();
            weaponOne = binaryReader.ReadInt32();
            weaponTwo = binaryReader.ReadInt32();
            weaponThree = binaryReader.ReadInt32();
        }

        HandleAddBlessing(owner, weaponOne, weaponTwo, weaponThree);
    }

    /// <summary>
    /// Only the sender index travels in the payload. The words, voice and pitch come from that
    /// player's locally held client record.
    /// </summary>
    public void HandleCatchPhrase(EventData data)
    {
        Debug.Log("Recieved catchphrase!");

        byte sentPlayer;

        using (MemoryStream stream = new MemoryStream((byte[])data.Parameters[(byte)EventKey.CustomEventContent]))
        using (BinaryReader binaryReader = new BinaryReader(stream))
        {
            sentPlayer = binaryReader.ReadByte();
        }

        TABGPlayerClient client = FindAlivePlayer(sentPlayer);

        if(client == null)
        {
            Debug.LogError(string.Format("Got catchphrase package but could not find player with index: {0}",sentPlayer));

            return;
        }

        // A player without a network handler is skipped silently, with no error logged.
        client.NetworkPlayerHandler?.HandleCatchPhrase(client.catchphraseWords, client.catchphraseVoice, client.catchphrasePitch);
    }

    /// <summary>
    /// Records which player a soul item came from. A repeated unique id is logged and ignored, so
    /// the first player recorded keeps the entry.
    /// </summary>
    void AddSoul(int index, byte player)
    {
        if (m_SoulsInPlay.ContainsKey(index))
        {
            Debug.Log("Soul: " + index + " Is Already In Play!?");
            return;
        }

        m_SoulsInPlay.Add(index, player);
    }

    /// <summary>
    /// The payload starts with the player byte and the effect byte. What follows depends on the
    /// effect: Misc adds 10 bytes, PlayerEffectVector3 adds 14, and any other effect adds a single
    /// 4-byte float.
    /// </summary>
    public void HandlePlayerEffect(EventData data)
    {
        WeaponEffect ef;
        float value = 0f;

        byte playerEffected;

        byte failSafeByte = 0;
        byte failSafeByteTwo = 0;

        float failSafeFloat = 0f;
        float failSafeFloatTwo = 0f;

        Vector3 failSafeVector3 = Vector3.zero;

        using (MemoryStream stream = new MemoryStream((byte[])data.Parameters[(byte)EventKey.CustomEventContent]))
        using (BinaryReader binaryReader = new BinaryReader(stream))
        {
            playerEffected = binaryReader.ReadByte();
            ef = (WeaponEffect) binaryReader.ReadByte();

            if (ef == WeaponEffect.Misc)
            {
                failSafeByte = binaryReader.ReadByte();
                failSafeByteTwo = binaryReader.ReadByte();
                // The first float read goes into failSafeFloatTwo. AddMiscEffect later receives
                // failSafeFloatTwo before failSafeFloat, so the two values keep their wire order.
                failSafeFloatTwo = binaryReader.ReadSingle();
                failSafeFloat = binaryReader.ReadSingle();
            }
            else if(ef == WeaponEffect.PlayerEffectVector3)
            {
                failSafeByte = binaryReader.ReadByte();
                failSafeByteTwo = binaryReader.ReadByte();
                failSafeVector3.x = binaryReader.ReadSingle();
                failSafeVector3.y = binaryReader.ReadSingle();
                failSafeVector3.z = binaryReader.ReadSingle();
            }
            else
            {
                value = binaryReader.ReadSingle();
            }
        }

        TABGPlayerClient p = FindAlivePlayer(playerEffected);

        if (p == null)
        {
            Debug.LogError("Cant find player getting effect: " + playerEffected);
            return;
        }

        NetworkPlayer net = p.NetworkPlayerHandler;

        if(net != null)
        {
            if (ef == WeaponEffect.Misc)
            {
                // The first extra byte names a second player. If that player is not alive, null is
                // passed on in its place.
                TABGPlayerClient o = FindAlivePlayer(failSafeByte);

                net.AddMiscEffect((PlayerEffectType)failSafeByteTwo, failSafeFloatTwo, failSafeFloat,o);
                return;
            }

            if (ef == WeaponEffect.PlayerEffectVector3)
            {
                TABGPlayerClient o = FindAlivePlayer(failSafeByte);

                net.AddMiscEffectVector3((PlayerEffectType)failSafeByteTwo,failSafeVector3,o);
                return;
            }

            // Ordinary effects are applied with Vector3.up as their direction.
            net.AddEffect(ef, value, Vector3.up);
        }
    }

    /// <summary>
    /// The payload is read straight from the array without a reader: byte 0 is the player index and
    /// byte 1 the new state.
    /// </summary>
    public void HandlePlayerStateChanged(EventData data)
    {
        byte[] sent = (byte[])data.Parameters[(byte)EventKey.CustomEventContent];

        byte playerIndex = sent[0];
        TABGPlayerState newState = (TABGPlayerState)sent[1];

        TABGPlayerClient p = FindAlivePlayer(playerIndex);

        if(p == null)
        {
            Debug.LogError("Cant find player with index: " + playerIndex);
            return;
        }

        // The client record is updated first. The network handler is then told to update without
        // any argument.
        p.UpdatePlayerState(newState);

        if(p.NetworkPlayerHandler != null)
        {
            p.NetworkPlayerHandler.UpdatePlayerState();
        }
    }

    /// <summary>
    /// Changes a remote player's gear. Events that arrive before initialisation are dropped.
    /// </summary>
    public void HandlePlayerGearChange(EventData data)
    {
        if (!m_Inited) return;

        byte playerIndex;

        int gearCount;
        int[] gears;

        using (MemoryStream stream = new MemoryStream((byte[])data.Parameters[(byte)EventKey.CustomEventContent]))
        using (BinaryReader binaryReader = new BinaryReader(stream))
        {
            playerIndex = binaryReader.ReadByte();

            // Gear events about the local player are ignored. The early return happens before the
            // count is read.
            if (playerIndex == LocalPlayer.PlayerIndex) return;

            //get how many gear to read off
            gearCount = binaryReader.ReadInt32();
            // The count is limited by the bytes left in the stream. For example, a 20-byte payload
            // leaves 15 bytes after the index and count, so at most 3 gears fit and a count of 4
            // is rejected.
            if (gearCount < 0 || gearCount > (stream.Length - stream.Position) / sizeof(int))
            {
                Debug.LogError("Invalid gear count: " + gearCount);
                return;
            }
            gears = new int[gearCount];
            for (int i = 0; i < gearCount; i++)
            {
                gears[i] = binaryReader.ReadInt32();
            }
        }

        TABGPlayerClient p = FindAlivePlayer(playerIndex);

        if (p == null)
        {
            Debug.LogError("Cant fin dplayer changing gear: " + playerIndex);
            return;
        }

        if(p.NetworkPlayerHandler)
            p.NetworkPlayerHandler.ChangeGear(gears);
    }

    /// <summary>
    /// The payload is the player byte and three floats giving the landing position.
    /// </summary>
    public void HandlePlayerLand(EventData data)
    {
        byte sent;

        Vector3 pos;

        using (MemoryStream stream = new MemoryStream((byte[])data.Parameters[(byte)EventKey.CustomEventContent]))
        using (BinaryReader binaryReader = new BinaryReader(stream))
        {
            sent = binaryReader.ReadByte();

            pos.x = binaryReader.ReadSingle();
            pos.y = binaryReader.ReadSingle();
            pos.z = binaryReader.ReadSingle();
        }

        TABGPlayerClient client = FindAlivePlayer(sent);

        // The landing is applied only when the player is alive and their object has a Skydiving
        // component. Otherwise the event has no effect.
        if (client != null)
        {
            GameObject obj = client.PlayerObject;
            if (obj)
            {
                Skydiving s = obj.GetComponent<Skydiving>();

                if (s)
                {
                    s.NetworkLand(pos);
                }
            }
        }
    }

    /// <summary>
    /// The payload is one float, the plane's progress. It is ignored until a plane has been
    /// spawned.
    /// </summary>
    public void HandlePlaneUpdate(EventData data)
    {
        float progress;

        using (MemoryStream stream = new MemoryStream((byte[])data.Parameters[(byte)EventKey.CustomEventContent]))
        using (BinaryReader binaryReader = new BinaryReader(stream))
        {
            progress = binaryReader.ReadSingle();
        }

        if (m_SpawnedPlane != null)
            m_SpawnedPlane.SyncProgress(progress);
    }

    /// <summary>
    /// Tells the server the local player died. The content is just that player's index.
    /// </summary>
    public void KillLocalPlayer()
    {
        // A MemoryStream over a fixed array cannot grow, so the written index must fit in this
        // single byte.
        byte[] content = new byte[1];

        using (MemoryStream stream = new MemoryStream(content))
        using (BinaryWriter writer = new BinaryWriter(stream))
        {
            writer.Write(LocalPlayer.PlayerIndex);
        }

        Dictionary<byte, object> data = new Dictionary<byte, object>
        {
            {(byte)ParameterCode.Content,content },
            {(byte)ParameterCode.GatewayType,(byte) (MessageType.Both)}
        };

        SendMessageToServer(OperationCode.PlayerDied, data, true);
    }

    /// <summary>
    /// The first byte selects the package kind: 1 sets a new ring state, 0 syncs progress, 2 starts
    /// movement. Any other value is read and ignored, and the whole event is ignored before
    /// initialisation.
    /// </summary>
    public void HandleRingUpdate(EventData data)
    {
        if (!m_Inited) return;

        byte stateOfPackage;

        using (MemoryStream stream = new MemoryStream((byte[])data.Parameters[(byte)EventKey.CustomEventContent]))
        using (BinaryReader binaryReader = new BinaryReader(stream))
        {
            stateOfPackage = binaryReader.ReadByte();

            // A new ring state is one curse byte, three centre floats and a radius float.
            if(stateOfPackage == 1)
            {
                byte recievedCurse = binaryReader.ReadByte();
                Vector3 recievedCentre = Vector3.zero;
                recievedCentre.x = binaryReader.ReadSingle();
                recievedCentre.y = binaryReader.ReadSingle();
                recievedCentre.z = binaryReader.ReadSingle();

                float rad = binaryReader.ReadSingle();

                GiveRingNewState(recievedCurse, recievedCentre, rad);

                return;
            }

            if(stateOfPackage == 0)
            {
                float progress = binaryReader.ReadSingle();
                SyncRing(progress);
            }

            // A start package carries nothing after its kind byte.
            if(stateOfPackage == 2)
            {
                m_SpawnedRing.StartMoving();
            }
        }
    }

    /// <summary>
    /// The payload is one byte, the index of the player to watch.
    /// </summary>
    public void HandleSpectatorForce(EventData data)
    {
        byte playerToSpectate;

        using (MemoryStream stream = new MemoryStream((byte[])data.Parameters[(byte)EventKey.CustomEventContent]))
        using (BinaryReader binaryReader = new BinaryReader(stream))
        {
            playerToSpectate = binaryReader.ReadByte();
        }

        //Dot strictly need -1, just need it to not be a valid player index . we use 255 as that inbvalid index
        if (playerToSpectate == 255)
        {
            Debug.Log("No player to spectate, wating!");
            EnableSpectatorScreen();
            return;
        }

        // Only living players can be watched. An index that cannot be found leaves the current
        // spectator target unchanged.
        TABGPlayerClient towatch = FindAlivePlayer(playerToSpectate);

        if(towatch == null)
        {
            Debug.LogError("Cant find player to spectate with index: " + playerToSpectate);
            return;
        }

        Debug.Log("Forcing to spectate: " + playerToSpectate);
        AssignNewSpectator(towatch);
    }

    /// <summary>
    /// The payload is a one-byte count, then per gravestone: the player byte, three position
    /// floats, the int32 text length, that many text bytes and one size byte. One entry takes 18 +
    /// n bytes.
    /// </summary>
    public void HandleGraveStoneSpawned(EventData data)
    {   
        byte playerToSpawnGraveOn;
        
        int count;

        Vector3 graveStonePos;
        int lastHitBytesLength;
        byte[] lastHitBytes;
        byte lastKilledBySize;

        TABGPlayerClient hitWho;

        using (MemoryStream stream = new MemoryStream((byte[])data.Parameters[(byte)EventKey.CustomEventContent]))
        using (BinaryReader binaryReader = new BinaryReader(stream))
        {
            count = binaryReader.ReadByte();

            for(int i = 0; i < count; i++)
            {
                playerToSpawnGraveOn = binaryReader.ReadByte();

                graveStonePos = new Vector3(binaryReader.ReadSingle(), binaryReader.ReadSingle(), binaryReader.ReadSingle());

                lastHitBytesLength = binaryReader.ReadInt32();

                // A length that is negative or longer than the remaining bytes aborts the rest of
                // the batch. Gravestones already spawned from earlier entries stay.
                if (lastHitBytesLength < 0 || lastHitBytesLength > stream.Length - stream.Position)
                {
                    Debug.LogError("Invalid gravestone text length: " + lastHitBytesLength);
                    return;
                }

                lastHitBytes = binaryReader.ReadBytes(lastHitBytesLength);

                lastKilledBySize = binaryReader.ReadByte();

                // FindPlayer is used here instead of the alive lookup, since gravestones are
                // spawned for players who died.
                hitWho = FindPlayer(playerToSpawnGraveOn);

                if(hitWho == null)
                {
                    Debug.LogError("Cant find player when spawning ghravestone: " + playerToSpawnGraveOn);
                    // An unknown player skips only its own gravestone. Its bytes were already
                    // read, so the next entry still starts at the right offset.
                    continue;
                }

                // The text is decoded as UTF-16 little-endian, so a 10-byte field gives 5
                // characters.
                SpawnGraveStone(hitWho.PlayerName, graveStonePos, Encoding.Unicode.GetString(lastHitBytes), lastKilledBySize);
            }
        }
    }

    /// <summary>
    /// Byte 0 is the sender, byte 1 the key, and the rest is the package. For example, [3, 7, a, b,
    /// c] goes to player 3 with key 7 and the bytes [a, b, c].
    /// </summary>
    public void HandleNetworkPlayerTransmittedPackage(EventData data)
    {
        byte[] content = (byte[])data.Parameters[(byte)EventKey.CustomEventContent];
        byte from = content[0];

        TABGPlayerClient player = FindAlivePlayer(from);

        if(player == null)
        {
            Debug.LogError("Cant find player!");
            return;
        }

        if(player.NetworkPlayerHandler != null)
        {
            // Exactly two bytes give an empty package, and the copy is skipped. Content shorter
            // than two bytes makes the array size negative, and creating the array throws.
            byte[] actual = new byte[content.Length - 2];
            if(actual.Length > 0)
                Array.Copy(content, 2, actual, 0, actual.Length);
            byte key = content[1];

            player.NetworkPlayerHandler.RecieveTransmittedPackage(key,actual);
        }
    }
}
}
