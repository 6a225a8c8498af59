using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;

using System.Linq;
using Rewired;
using Crest;
using FMODUnity;
using I2.Loc;
using ExitGames.Client.Photon;

using Random = UnityEngine.Random;
using ExitGames.Client.Photon.LoadBalancing;
using Shapes;
using BitStream = Photon.Chat.Utilities.BitStream;

namespace Landfall.Network
{
    /// <summary>
    /// This class handles all events sent from the server and appropriatly responds accordingly.
    /// </summary>
    public partial class PhotonServerHandler : MonoBehaviour
    {
        public void HandlePlayerHealthChange(EventData data)
        {
            byte index;
            float health;

            using (MemoryStream m = new MemoryStream((byte[])data.Parameters[(byte)17]))
            {
                using (BinaryReader reader = new BinaryReader(m))
                {
                    index = reader.ReadByte();
                    health = reader.ReadSingle();
                }
            }

            // A player missing from the alive list is still updated if they are the local player.
            // Other unknown indices are ignored.
            TABGPlayerClient player = FindAlivePlayer(index);
            if (player == null)
            {
                if (index != LocalPlayer.PlayerIndex)
                    return;
                player = LocalPlayer;
            }

            // Dead players keep their health, so a late update cannot change a dead player.
            if (player.IsDead)
                return;

            player.UpdateHealth(health);

            NetworkPlayer networkPlayer = player.NetworkPlayerHandler;
            if (networkPlayer != null)
                networkPlayer.HealthChanged();
        }

        //Handles a player/bot getting healed
        public void HandlePlayerHealed(EventData data)
        {
            //The index of the healed player
            byte index;
            //They new health of the player
            float health;
            using (MemoryStream m = new MemoryStream((byte[])data.Parameters[0x11]))
            {
                using (BinaryReader reader = new BinaryReader(m))
                {
                    index = reader.ReadByte();
                    health = reader.ReadSingle();
                }
            }

            //Find the player and return if they dont exist
            TABGPlayerClient player = FindAlivePlayer(index);
            // Same rule as the health change handler: the local player is the fallback and dead
            // players are skipped.
            if (player == null)
            {
                if (index != LocalPlayer.PlayerIndex)
                    return;
                player = LocalPlayer;
            }

            if (player.IsDead)
                return;

            //Update their health locally
            player.UpdateHealth(health);

            //Call network heal event for the healing player
            var networkPlayer = player.NetworkPlayerHandler;
            if (networkPlayer != null)
                networkPlayer.WasHealed();
        }

        //Handles an item being thrown
        public void HandleItemDrop(EventData data)
        {
            //The item index may be a weapon or equipable index
            int itemIndex, lootID, seed;
            Vector3 position;

            using (MemoryStream m = new MemoryStream((byte[])data.Parameters[0x11]))
            {
                using (BinaryReader reader = new BinaryReader(m))
                {
                    lootID = reader.ReadInt32();
                    itemIndex = reader.ReadInt32();
                    seed = reader.ReadInt32();

                    position.x = reader.ReadSingle();
                    position.y = reader.ReadSingle();
                    position.z = reader.ReadSingle();
                }
            }
            // A dropped item gets a trajectory calculator with no forward or up force, so it only
            // falls and settles, and only while a local player exists to supply the throwing mask.
            GameObject item = SpawnItem(itemIndex, lootID, seed, position);

            //Add trejectory calculator if local player is allive and the loot item was spawned correctly.
            if (Player.localPlayer != null && item != null)
            {
                var tc = item.AddComponent<TrejectoryCalculator>();
                tc.forwardForce = 0;
                tc.upForce = 0;
                tc.mask = Player.localPlayer.m_interactionHandler.m_throwingMask;
            }
        }

        //Handles a chat message being thrown
        public void HandleChatMessageThrow(EventData data)
        {
            byte index;
            Vector3 origin;
            Vector2 eulers;
            byte length;
            string words;

            //Get all the stuffz from sendla
            using (MemoryStream mStream = new MemoryStream((byte[])data.Parameters[0x11]))
            {
                using (BinaryReader bReader = new BinaryReader(mStream))
                {
                    index = bReader.ReadByte();

                    origin.x = bReader.ReadSingle();
                    origin.y = bReader.ReadSingle();
                    origin.z = bReader.ReadSingle();

                    eulers.x = bReader.ReadSingle();
                    eulers.y = bReader.ReadSingle();

                    // The length is a byte count, not a character count. The text is UTF-16, so a
                    // 255-byte limit holds at most 127 characters.
                    length = bReader.ReadByte();
                    words = System.Text.Encoding.Unicode.GetString(bReader.ReadBytes(length));
                }
            }

            //Find guy that said the messgage
            TABGPlayerClient sendingPlayer = FindAlivePlayer(index);
            if (sendingPlayer == null)
            {
                Debug.LogError("Cant find thrower: " + index.ToString());
                return;
            }

            if (sendingPlayer.NetworkPlayerHandler != null)
            {
                // Falls back to the standard parrot key when the sender has no parrot equipped.
                string parrotName = sendingPlayer.GetEquipable(EquipableType.Parrot, PlayfabKeys.STANDARD_PARROT);
                sendingPlayer.NetworkPlayerHandler.ThrowChatMessage(origin, eulers, words, parrotName);
            }
        }

        //Handles a client thrown item, this could be throwing a weapon or throwing some other type of pickup (consumable, shield, etc)
        public void HandleItemThrow(EventData data)
        {
            //The index of the player throwing the item
            byte index;
            //The index of the item being thrown, this could be th e index of the weapon itself or the entire item itslef
            int lootIndex, itemIndex, gunID;
            //Starting pos and velocity
            Vector3 origin, velocity;
            //Craziness?
            bool craziness;
            using (MemoryStream mStream = new MemoryStream((byte[])data.Parameters[0x11]))
            {
                using (BinaryReader bReader = new BinaryReader(mStream))
                {
                    index = bReader.ReadByte();

                    //Read the meta data (loot id and gun id)
                    gunID = bReader.ReadInt32();
                    lootIndex = bReader.ReadInt32();
                    itemIndex = bReader.ReadInt32();

                    origin.x = bReader.ReadSingle();
                    origin.y = bReader.ReadSingle();
                    origin.z = bReader.ReadSingle();

                    velocity.x = bReader.ReadSingle();
                    velocity.y = bReader.ReadSingle();
                    velocity.z = bReader.ReadSingle();

                    craziness = bReader.ReadBoolean();
                }
            }

            //Find player and make sure they exist
            TABGPlayerClient player = FindAlivePlayer(index);
            if (player == null)
            {
                Debug.LogError("Cant find thrower: " + index.ToString());
                return;
            }

            //Do the same as the server (spawn a pickup and throw it)
            if (player.NetworkPlayerHandler != null)
            {
                //Destroy weapon if already exists
                NetworkGun duplicateWeapon = FindWeapon(gunID);
                // Any tracked weapon that already has this gun id is removed and its pickup
                // destroyed first, so only the thrown copy remains under that id.
                while (duplicateWeapon != null)
                {
                    Debug.Log("Duplicate Weapon " + gunID);
                    m_Weapons.Remove(duplicateWeapon);
                    if (duplicateWeapon.PickUpGun)
                    {
                        Destroy(duplicateWeapon.PickUpGun.gameObject);
                    }

                    duplicateWeapon = FindWeapon(gunID);
                }

                Pickup thrownItem = player.NetworkPlayerHandler.ThrowItem(lootIndex, gunID, itemIndex, origin, velocity, craziness);
                // The thrown object is tracked so a later loot-removed event can find and destroy
                // it by gun id.
                NetworkGun gunObject = new NetworkGun(thrownItem, gunID, lootIndex);
                m_Weapons.Add(gunObject);
            }
        }

        //Handles a players death loot being dropped
        public void HandlePlayerDeathLoot(EventData data)
        {
            //The position of the player death
            Vector3 origin;

            using (MemoryStream mStream = new MemoryStream((byte[])data.Parameters[0x11]))
            {
                using (BinaryReader bReader = new BinaryReader(mStream))
                {
                    // The item count comes before the death position, and every item drops from
                    // that same origin.
                    ushort count = bReader.ReadUInt16();

                    origin.x = bReader.ReadSingle();
                    origin.y = bReader.ReadSingle();
                    origin.z = bReader.ReadSingle();

                    // Each item is 12 bytes, so 3 items take 36 bytes after the 14-byte header of
                    // count and origin.
                    for (int i = 0; i < count; i++)
                    {
                        //The loot ID the confirmed seed
                        int ID, seed;
                        //The loot ID of the loot item, its index in the database of weapons
                        int weaponIndex;

                        //Read the required meta data for handling the item
                        seed = bReader.ReadInt32();
                        ID = bReader.ReadInt32();
                        weaponIndex = bReader.ReadInt32();

                        //Spawn the item
                        GameObject spawnedItem = SpawnWeapon(ID, seed, weaponIndex, origin);

                        //Add trejectory Calculator so its bounces and stuff
                        if (Player.localPlayer != null && spawnedItem != null)
                        {
                            DoTrejectoryForLootItem(spawnedItem, seed);
                        }
                    }
                }
            }

        }

        private void DoTrejectoryForLootItem(GameObject lootItem, int seed)
        {
            //Add trejectory calculator and give it some random force
            var tc = lootItem.AddComponent<TrejectoryCalculator>();
            // Seeding Unity's shared Random with the server seed gives every client the same
            // rotation and forward force, 0 to 5, for the same item. It also resets the sequence
            // for any later Random use.
            Random.InitState(seed);
            lootItem.transform.rotation = Random.rotation;
            tc.forwardForce = Random.Range(0, 5f);
            tc.upForce = 0;
            tc.mask = Player.localPlayer.m_interactionHandler.m_throwingMask;
        }

        //Handles spawning in a new weapon ;, This is just a standard loot item spawn (drop)
        public void HandleWeaponSpawn(EventData data)
        {
            //The position of the item
            Vector3 origin;
            using (MemoryStream m = new MemoryStream((byte[])data.Parameters[0x11]))
            {
                using (BinaryReader bReader = new BinaryReader(m))
                {
                    bReader.ReadInt32(); //Loot ID of drop
                    bReader.ReadInt32(); //Index of drop
                    origin.x = bReader.ReadSingle();
                    origin.y = bReader.ReadSingle();
                    origin.z = bReader.ReadSingle();
                }
            }
        }

        //Handles a players death with UFO boss Luka
        public void HandlePlayerRespawnFromBoss(EventData data)
        {
            //Get players bytes for new pos and rotation
            byte[] respawnData = (byte[])data.Parameters[0x11];

            //Change player rotation if this is the local player;
            //When players are picked up by lluka, they dont look like theyre still falling, this attempt to fix that.
            if (respawnData[1] == LocalPlayer.PlayerIndex)
            {
                // Offset 7 is where the first entry's position starts: 1 count byte + 1 index + 1
                // colour + 4 health bytes. X, y and z take bytes 7 to 18 and the rotation bytes 19
                // to 22.
                int index = 7;
                int floatSize = 4;

                BossFightHandler bfh = FindObjectOfType<BossFightHandler>();
                Vector3 pos = bfh.GetCurrentPlayerPosition();

                float randomRotation = 0;
                float x = pos.x;
                float y = pos.y;
                float z = pos.z;

                // The local player's position is replaced by the boss handler's current player
                // position and the rotation by 0. The bytes are written straight into the received
                // array.
                Array.Copy(BitConverter.GetBytes(x), 0, respawnData, index, floatSize);
                Array.Copy(BitConverter.GetBytes(y), 0, respawnData, index + floatSize, floatSize);
                Array.Copy(BitConverter.GetBytes(z), 0, respawnData, index + floatSize * 2, floatSize);
                Array.Copy(BitConverter.GetBytes(randomRotation), 0, respawnData, index + floatSize * 3, floatSize);

                bfh.DestroyPlayer();
                FindObjectOfType<BossParent>().DisableBoss();
                // The changed array is stored back in the event, so HandlePlayerRespawn parses the
                // patched values.
                data.Parameters[0x11] = respawnData;
                // For the local player the respawn runs through WaitThen with 0 instead of
                // immediately. It happens after DestroyPlayer and DisableBoss have been called.
                StartCoroutine(WaitThen(0, () =>
                {
                    HandlePlayerRespawn(data);
                }));
            }
            else
            {
                HandlePlayerRespawn(data);
            }

            // Three seconds after the respawn, the player from the first entry starts a skydive
            // with zero launch velocity, whether or not they are the local player.
            Action handleLlukaSkydive = () =>
            {
                GameObject player = FindPlayer(respawnData[1]).PlayerObject;
                if (player != null)
                    player.GetComponent<Skydiving>().NetworkLaunch(Vector3.zero);
            };

            StartCoroutine(WaitThen(3, handleLlukaSkydive));
        }

        //Handles all players respawning after some conflict (mini game, challenge, deception result, etc)
        public void HandlePlayerRespawn(EventData data)
        {
            //The amount of players this event contains
            byte amount;
            // Each respawn entry is 1 index + 1 colour + 4 health + 12 position + 4 rotation + 1
            // curse = 23 bytes, after a one-byte player count.
            using (MemoryStream m = new MemoryStream((byte[])data.Parameters[0x11]))
            {
                using (BinaryReader bReader = new BinaryReader(m))
                {
                    amount = bReader.ReadByte();
                    for (int i = 0; i < amount; i++)
                    {
                        //Player info relating to this respawn
                        byte index, colourIndex;
                        float health, rot;
                        Vector3 position;
                        byte curseValue;

                        //Read the above infoz from sendla
                        index = bReader.ReadByte();
                        colourIndex = bReader.ReadByte();
                        health = bReader.ReadSingle();

                        position.x = bReader.ReadSingle();
                        position.y = bReader.ReadSingle();
                        position.z = bReader.ReadSingle();

                        rot = bReader.ReadSingle();

                        curseValue = bReader.ReadByte();

                        RespawnClient(index, colourIndex, health, position, rot);
                        // The curse is applied after the respawn so it goes to the newly created
                        // player state.
                        HandleAddCurse(index, curseValue);
                    }
                }
            }

            //Invoke the players updated action
            if (m_OnPlayersUpdatedAction != null)
                m_OnPlayersUpdatedAction();
        }

        //Respawns a client by the given recieved params
        private void RespawnClient(byte index, byte newIndex, float health, Vector3 pos, float rot)
        {
            Debug.Log("Respawning Player: " + index.ToString() + " New INdex: " + newIndex.ToString() + " Health: " + health.ToString() + " Pos: " + pos.ToString());
            TABGPlayerClient player;
            //If this is the local player, call respawn local player with the params which can technically be invalid (-1 index)
            if (index == LocalPlayer.PlayerIndex)
            {
                player = LocalPlayer;

                RespawnLocalPlayer(health, pos, newIndex, rot);
            }
            else
            {
                //Find dead player first, if this person is not dead, find the alive player.
                player = FindDeadPlayer(index);
                if (player == null)
                {
                    player = FindAlivePlayer(index);
                    if (player == null)
                    {
                        Debug.LogError("Cant find PLayer with index: " + index.ToString() + " Cannot respawn...");
                        return;
                    }
                }

                //Tell player they should respawn and should change indexes (gruopings etc to newIndex)
                player.Respawn();
                RespawnPlayer(player, health, pos, newIndex, rot);
                // Teammate listeners fire only when the respawned player ends up in the local
                // player's group.
                if (player.GroupIndex == LocalPlayer.GroupIndex)
                {
                    if (m_OnTeamMatesUpdatedAction != null)
                        m_OnTeamMatesUpdatedAction();
                }
            }

            //Make sure the player is not dead and is in the alive list
            m_DeadPlayers.Remove(player);
            if (!m_AlivePlayers.Contains(player))
                m_AlivePlayers.Add(player);

        }

        //Respawn the LocalPlayer (this has a few differences than spawning them in, mainly mesh and gear differences)
        private void RespawnLocalPlayer(float health, Vector3 pos, byte newIndex, float rot)
        {
            Debug.Log("Respawning Local PLayer!");

            // Check if any spectator exists.
            RemoveOldSpectator();


            //Release control and destroy the old player object.
            if (LocalPlayer.NetworkPlayerHandler != null)
            {
                // Control is released before the old object is destroyed so the handler does not
                // keep driving a destroyed body.
                LocalPlayer.NetworkPlayerHandler.LoseControl();
                Destroy(LocalPlayer.PlayerObject);
            }

            if (LocalPlayer.PlayerObject != null)
            {
                //Make sure old clothing particles are cleaned up
                Destroy(LocalPlayer.PlayerObject);
            }

            //Respawn player and update values
            LocalPlayer.Respawn();
            LocalPlayer.UpdateIndex(newIndex);
            LocalPlayer.UpdateHealth(health);

            //Instantiate the local player gameobject
            m_SpawnedPlayer = Instantiate(m_PlayerObject, pos, Quaternion.Euler(new Vector3(0, rot, 0)));
            m_SpawnedPlayer.name = "(LOCAL)" + newIndex + " : " + PhotonServerConnector.PlayerName;
            LocalPlayer.UpdateObject(m_SpawnedPlayer);

            //Let them control the new player object
            LocalPlayer.NetworkPlayerHandler.GetControl(this, true, LocalPlayer);

            PlayerMaterialSwapper materialSwapper = m_SpawnedPlayer.GetComponent<PlayerMaterialSwapper>();

            //If this is deception, player should be coloured by the local index sent from server
            if (CurrentGameMode == GameMode.Deception)
                materialSwapper.SetMaterial(m_MaterialDatabase.GetDeceptionMaterial(LocalPlayer.ColourIndex));

            //Attach all gear sent from client's playfab to the character
            CharacterGearHandler gHandler = m_SpawnedPlayer.GetComponent<CharacterGearHandler>();
            if (gHandler == null)
            {
                Debug.LogError("No GearHandler can be found on player: " + PhotonServerConnector.PlayerName, m_SpawnedPlayer);
                // Without a gear handler the method returns before the object is activated, so the
                // player stays inactive.
                return;
            }
            gHandler.RemoveAllGear();
            gHandler.AttachGear(LocalPlayer.GearData);

            //Enable the player game object
            m_SpawnedPlayer.SetActive(true);

            //Assign local body particle systems
            AssignAllStreamers streamers = FindObjectOfType<AssignAllStreamers>();
            if (streamers)
                streamers.SetStreamerTransform(LocalPlayer.PlayerHip);
        }

        //Respawn a player
        private void RespawnPlayer(TABGPlayerClient player, float health, Vector3 pos, byte newIndex, float rot = 0)
        {
            // Any exception is logged and swallowed, so one bad player does not stop the rest of a
            // respawn batch or update packet.
            try
            {
                //Destory old player if it still exists
                if (player.PlayerObject != null)
                {
                    //Make sure old particles are killed.
                    Destroy(player.PlayerObject);
                }

                //Update new index
                player.UpdateIndex(newIndex);
                player.UpdateHealth(health);


                //Instantiate the new player object
                GameObject instantiatedPlayer = Instantiate(m_PlayerObject, pos, Quaternion.Euler(new Vector3(0, rot, 0)));
                player.UpdateObject(instantiatedPlayer);
                instantiatedPlayer.name = player.PlayerName + " : " + player.PlayerIndex;
                player.NetworkPlayerHandler.GetControl(this, false, player);

                //If not friendly, switch materials to enemy mat.
                if (player.GroupIndex != LocalPlayer.GroupIndex)
                {
                    //Get mats
                    PlayerMaterialSwapper materialSwapper = instantiatedPlayer.GetComponent<PlayerMaterialSwapper>();

                    if (CurrentGameMode == GameMode.Deception)
                    {
                        materialSwapper.SetMaterial(m_MaterialDatabase.GetDeceptionMaterial(player.ColourIndex));
                    }
                    else
                    {
                        materialSwapper.SetMaterial(m_enemyMaterial);
                    }

                    //Make player not friendly
                    instantiatedPlayer.GetComponent<Player>().isFriendly = false;
                }

                //Make sure all old attachments (gear/hats/necklaces) are removed
                CharacterGearHandler gHandler = instantiatedPlayer.GetComponent<CharacterGearHandler>();
                if (gHandler == null)
                {
                    Debug.LogError("No GearHandler can be found on player: " + player.PlayerName, instantiatedPlayer);
                    return;
                }
                gHandler.RemoveAllGear();
                gHandler.AttachGear(player.GearData);

                player.NetworkPlayerHandler.UpdatePlayerState();
                //Enable the object
                instantiatedPlayer.SetActive(true);

                //If the player has a weapon gun of data, spawn it in and tell hte player script what gun they are so it handles them correctly.
                if (player.WeaponType != int.MaxValue)
                {
                    if (m_LootDatabase.HasDataEntry(player.WeaponType))
                    {
                        GameObject weapon = Instantiate(m_LootDatabase.GetDataEntry(player.WeaponType).prefab);
                        // The held weapon is picked up with a delay of 2 so the new body is set up
                        // before it grabs the weapon.
                        instantiatedPlayer.GetComponent<InteractionHandler>().NetworkPickUpWIthDelay(2, weapon.GetComponent<Pickup>());
                    }
                }

                if (m_OnPlayerSpawnedAction != null)
                    m_OnPlayerSpawnedAction(player);
            }
            catch (Exception e)
            {
                Debug.LogError("Error while respawning player: " + e.ToString());
            }
        }

        //Handles a loot item being removed from the map
        public void HandleLootRemovedFromMap(EventData data)
        {
            int gunID;
            using (MemoryStream m = new MemoryStream((byte[])data.Parameters[0x11]))
            {
                using (BinaryReader bReader = new BinaryReader(m))
                {
                    gunID = bReader.ReadInt32();
                }
            }

            //If the gun id is int.max, that means all weapons are suppose to be destroyed
            if (gunID == int.MaxValue)
            {
                //Remove and destroy all weapons
                for (int i = m_Weapons.Count - 1; i >= 0; i--)
                {
                    NetworkGun gun = m_Weapons[i];
                    if (gun != null)
                    {
                        if (gun.PickUpGun)
                            Destroy(gun.PickUpGun.gameObject);
                        if (m_Weapons.Contains(gun))
                            m_Weapons.Remove(gun);
                    }
                }

                m_Weapons = new List<NetworkGun>();
                return;
            }

            //Find the gun and destroy and remove hte weapon
            NetworkGun weaponToRemove = FindWeapon(gunID);
            if(weaponToRemove != null)
            {
                if (weaponToRemove.PickUpGun)
                    Destroy(weaponToRemove.PickUpGun.gameObject);
                if (m_Weapons.Contains(weaponToRemove))
                    m_Weapons.Remove(weaponToRemove);
            }
           
        }

        
        //Handles a player being told to reg health
        public void HandlePlayerReg(EventData data)
        {
            // Only the first byte is used, the index of the player starting health regeneration.
            byte index = ((byte[])data.Parameters[0x11])[0];

            TABGPlayerClient TABGPlayer = FindAlivePlayer(index);
            if (TABGPlayer == null)
            {
                Debug.LogError("Cant find player that is regging health");
                return;
            }

            // Only alive players can start regenerating.
            TABGPlayer.NetworkPlayerHandler.StartRegHealth();
        }

        //Handles a player telling us they are firing or scoping
        public void HandlePlayerFire(EventData data)
        {
            // Fire events that arrive before the handler is initialised are ignored.
            if (!m_Inited)
                return;


            //The index of the player firing
            byte index;
            //The firing mode of the player (are they shooting, scoping , etc & what fields are contained)
            FiringMode state;

            Vector3 pos = default(Vector3);
            Quaternion rot = default(Quaternion);

            BulletEffectType bulletEffectType = BulletEffectType.Nothing;

            // int.MaxValue is left in place when the shot carries no random state to sync.
            int expectedRandomState = int.MaxValue;

            byte[] buffer = (byte[])data.Parameters[0x11];

            using (MemoryStream m = new MemoryStream(buffer))
            {
                using (BinaryReader bReader = new BinaryReader(m))
                {
                    index = bReader.ReadByte();
                    state = (FiringMode)bReader.ReadByte();
                    // This int is read only to advance the stream and its value is not used.
                    bReader.ReadInt32();

                    if ((state & FiringMode.ContainsDirection) == FiringMode.ContainsDirection)
                    {
                        pos.x = bReader.ReadSingle();
                        pos.y = bReader.ReadSingle();
                        pos.z = bReader.ReadSingle();

                        byte optimizeLevel = bReader.ReadByte();
                        if (optimizeLevel >= 4)
                            rot = NetworkOptimizationHelper.ConstructQuaternion(optimizeLevel);
                        else
                            rot = NetworkOptimizationHelper.ConstructQuaternion(optimizeLevel, bReader.ReadBytes(6));
                    }

                    if ((state & FiringMode.WantsToBeSynced) == FiringMode.WantsToBeSynced)
                    {
                        expectedRandomState = bReader.ReadInt32();
                    }

                    if ((state & FiringMode.UseBulletEffect) == FiringMode.UseBulletEffect)
                    {
                        bulletEffectType = (BulletEffectType)bReader.ReadByte();
                    }
                }
            }

            TABGPlayerClient player = FindAlivePlayer(index);
            if (player == null)
            {
                return;
            }

            if (player.NetworkPlayerHandler != null)
            {
                // Without a direction, only the bullet effect is passed on.
                ShootDirectionWrapper wrapper = new ShootDirectionWrapper(bulletEffectType);
                if ((state & FiringMode.ContainsDirection) == FiringMode.ContainsDirection)
                {
                    wrapper = new ShootDirectionWrapper(pos, rot, expectedRandomState, bulletEffectType);
                }
                player.NetworkPlayerHandler.UpdateFireState(state, wrapper);
            }
        }

        //Enqueues a player update so it is handled by the update queue
        public void EnquePlayerUpdate(EventData data)
        {
            // Updates are only queued here and applied later by the update queue, not on receipt.
            m_UpdateHandlerQueue.Enque(data);
        }

        /// <summary>
        /// Applies one batched movement packet: a byte count of player entries, each with an id, a
        /// flags byte and a driving-state byte, followed by a byte count of temporary car entries.
        /// Each entry's fields are read before any player lookup, so the stream stays aligned even
        /// when a player is unknown or local.
        /// </summary>
        private void HandlePlayerUpdate(EventData data)
        {
            //The container flags that determines what fields are removed
            PacketContainerFlags flags;
            bool hasPos = true, hasRot = true, hasDirection = true;

            bool hasCarPos = true, hasCarRot = true, hasCarInput = true;
            float timestamp = (float)data.Parameters[byte.MaxValue];

            // Packets whose server timestamp is older than the last applied one are dropped whole.
            // This keeps a late packet from pulling players back to old positions.
            if (timestamp < m_LastTimeStamp)
            {
                Debug.LogError("Old TImestamp, throwingf!");
                return;
            }

            byte count;
            byte id;

            //The player values used in the packet
            bool aimDownSightState = false;

            Vector3 pos = new Vector3(0, 0, 0);
            Vector2 rot = new Vector2(0, 0);
            Vector3 direction = new Vector3(0, 0, 0);

            byte movementType;

            //Car values used in the packet
            DrivingState drivingState;
            Vector3 carpos = Vector3.zero;
            Quaternion carRot = Quaternion.identity;
            Vector3 carInput = Vector3.zero;
            CarDrivingState carState = CarDrivingState.None;

            //Invoke ping update event for the SettingsManager
            if (m_OnPingChangedAction != null && m_Client != null && m_Client.loadBalancingPeer != null)
                m_OnPingChangedAction(m_Client.loadBalancingPeer.RoundTripTime);

            using (MemoryStream mStream = new MemoryStream((byte[])data.Parameters[0x11]))
            {
                using (BinaryReader bReader = new BinaryReader(mStream))
                {
                    //Read count of player updates in the packet
                    count = bReader.ReadByte();

                    for (int i = 0; i < count; i++)
                    {
                        id = bReader.ReadByte();
                        flags = (PacketContainerFlags)bReader.ReadByte();

                        //Did the packet contain a POSITION
                        hasPos = flags.HasFlag(PacketContainerFlags.PlayerPosition) || flags == PacketContainerFlags.All;
                        //Did the packet contain a ROTATION
                        hasRot = flags.HasFlag(PacketContainerFlags.PlayerRotation) || flags == PacketContainerFlags.All;
                        //Did the packet contain a direction? ( aiming dir)
                        hasDirection = flags.HasFlag(PacketContainerFlags.PlayerDirection) || flags == PacketContainerFlags.All;

                        //Did the packet contain a CAR position? - when not in driving state and not falling this *should* be false.
                        hasCarPos = flags.HasFlag(PacketContainerFlags.CarPosition) || flags == PacketContainerFlags.All;
                        //Did the packet contain a CAR rotation? - when not in driving state and not falling this *should* be false
                        hasCarRot = flags.HasFlag(PacketContainerFlags.CarRotation) || flags == PacketContainerFlags.All;
                        //Did the packet contain a CAR input? - when not driving this *should* be false
                        hasCarInput = flags.HasFlag(PacketContainerFlags.CarInput) || flags == PacketContainerFlags.All;

                        drivingState = (DrivingState)bReader.ReadByte();

                        //If theyre in the driving state we should update the cars instead of their character
                        if ((drivingState & DrivingState.Driving) == DrivingState.Driving)
                        {
                            //Read the absolute car pos if it exists
                            if (hasCarPos)
                            {
                                carpos.x = bReader.ReadSingle();
                                carpos.y = bReader.ReadSingle();
                                carpos.z = bReader.ReadSingle();
                            }

                            //Read absolute car rotation if it exists
                            if (hasCarRot)
                            {
                                // Rotation encoding: a level of 4 or more builds the quaternion
                                // from the level byte alone, and a lower level is followed by 6
                                // more bytes. The same rule applies to shots and to temporary
                                // cars.
                                byte optimizeLevel = bReader.ReadByte();
                                if (optimizeLevel >= 4)
                                    carRot = NetworkOptimizationHelper.ConstructQuaternion(optimizeLevel);
                                else
                                    carRot = NetworkOptimizationHelper.ConstructQuaternion(optimizeLevel, bReader.ReadBytes(6));

                            }


                            //Read 3 bytes and construct a unit vector from such bytes if we have a car input
                            if (hasCarInput)
                            {
                                // Car input comes in as three bytes that form a direction vector,
                                // not three floats.
                                carInput = NetworkOptimizationHelper.ConstructDirection(bReader.ReadBytes(3));
                            }

                            //Player rotation is always sent, players rotation when driving just does not number orientate they car.
                            if (hasRot)
                            {
                                //Reaad player rotation as normal
                                rot.x = bReader.ReadSingle();
                                rot.y = bReader.ReadSingle();
                            }

                            //Read the car driving state that mainly tells us if the driver is on the ground (idle will tell them they are in the air)
                            carState = (CarDrivingState)bReader.ReadByte();

                            TABGPlayerClient player = FindAlivePlayer(id);
                            if (player != null && player != LocalPlayer)
                            {
                                TABGCarClient playerCar = player.CurrentCar;
                                if (playerCar == null)
                                {
                                    //This shoud not happen, if a player is driving they should be seated and seating command should run before this..
                                    if (player.GroupIndex != LocalPlayer.GroupIndex)
                                        Debug.LogError("Got CarUpdate but players TABG Car is null, did not seatCommand RUN!??");
                                }
                                else
                                {
                                    //Update players rotation since they are driving
                                    if (hasRot)
                                    {
                                        player.UpdateRotation(rot);
                                    }

                                    //Update their car
                                    Car car = playerCar.CarReference;
                                    if (car == null)
                                    {
                                        //Again this should not happen
                                        if (player.GroupIndex != LocalPlayer.GroupIndex)
                                            Debug.LogError("Got CarUpdate but players car is null!");

                                        //If they are driving but there car is null, just update their position instead.
                                        if (hasCarPos)
                                            player.UpdatePosition(carpos);
                                    }
                                    else
                                    {
                                        //If packet sent from server contains CarPos
                                        if (!hasCarPos)
                                            carpos = car.recievedPosition;
                                        //If packet contained carRot
                                        if (!hasCarRot)
                                            carRot = car.recievedRotation;
                                        //If packet contained inputs
                                        if (!hasCarInput)
                                            carInput = car.input.inputDirection;

                                        //Do a networked update of the car
                                        car.NetworkUpdate(carpos, carRot, carInput, carState);
                                    }
                                }
                            }
                        }
                        else
                        {
                            //This should be pretty self explanatory
                            if (hasPos)
                            {
                                pos.x = bReader.ReadSingle();
                                pos.y = bReader.ReadSingle();
                                pos.z = bReader.ReadSingle();
                            }


                            // A Slow entry carries only a y rotation after the optional position.
                            // It has no direction, aim bool or movement byte, so it is handled and
                            // skipped here.
                            if (drivingState != DrivingState.Slow)
                            {
                                if (hasDirection)
                                {
                                    rot.x = bReader.ReadSingle();
                                    rot.y = bReader.ReadSingle();
                                }

                                //Read this bool
                                aimDownSightState = bReader.ReadBoolean();

                                //This is the aiming position
                                if (hasDirection)
                                {
                                    direction = NetworkOptimizationHelper.ConstructDirection(bReader.ReadBytes(3));
                                }

                                //1 byte containing movement state, jumping bool, is shooting bool, if rolling bool.
                                movementType = bReader.ReadByte();
                            }
                            else
                            {
                                //If player is slow we send quite a diff packet, they only send their y rotation
                                TABGPlayerClient character = FindAlivePlayer(id);
                                float rotation = bReader.ReadSingle();
                                // The rotation float is read before this check so the stream stays
                                // aligned when the entry is skipped.
                                if (character == null || id == LocalPlayer.PlayerIndex)
                                    continue;

                                // Only yaw is replaced, and pitch keeps the player's current
                                // value. The position is the one read above, or the previous
                                // entry's value if this entry had none.
                                rot = character.PlayerRotation;
                                rot.y = rotation;

                                character.UpdatePosition(pos);
                                character.UpdateRotation(rot);

                                continue;
                            }


                            //At this point we are reading player only updated values (non vehicle ones)

                            TABGPlayerClient player = FindAlivePlayer(id);
                            if (player != null && player != LocalPlayer)
                            {
                                // A remote player with no scene object gets one at the received
                                // position, moved down by 0.9387 units, keeping their current
                                // health and index.
                                if (player.PlayerObject == null)
                                {
                                    RespawnPlayer(player, player.Health, pos + Vector3.up * -0.9387f, player.PlayerIndex);
                                }

                                //Check if the player isnt hiding in a car
                                if ((drivingState & DrivingState.None) == 0)
                                {
                                    if (hasPos)
                                        player.UpdatePosition(pos);
                                    if (hasDirection)
                                        player.UpdateMovementDirection(direction);
                                    player.UpdateMovementType(movementType);
                                }

                                player.UpdateRotation(rot);
                                //Make character do their up or down animations
                                player.ChangeAimDownSightState(aimDownSightState);

                                NetworkPlayer instantiatedPlayerHandler = player.NetworkPlayerHandler;
                                // Bit 7 of the movement byte marks a jump for this update.
                                if (instantiatedPlayerHandler != null && movementType.IsBitSet(7))
                                {
                                    instantiatedPlayerHandler.NetworkJump();
                                }
                            }
                        }

                    }

                    // The timestamp is stored only after every player entry has been applied, so a
                    // packet that throws partway through does not advance it.
                    m_LastTimeStamp = timestamp;


                    // Temporary cars follow all player entries in the same buffer. Each has an int
                    // index, three position floats and an encoded rotation, and no input, so the
                    // input is passed as zero.
                    byte carCount = bReader.ReadByte();
                    //Update external temporary cars
                    for (int i = 0; i < carCount; i++)
                    {
                        int carIndex = bReader.ReadInt32();
                        carpos.x = bReader.ReadSingle();
                        carpos.y = bReader.ReadSingle();
                        carpos.z = bReader.ReadSingle();


                        byte optimizeLevel = bReader.ReadByte();
                        if (optimizeLevel >= 4)
                            carRot = NetworkOptimizationHelper.ConstructQuaternion(optimizeLevel);
                        else
                            carRot = NetworkOptimizationHelper.ConstructQuaternion(optimizeLevel, bReader.ReadBytes(6));

                        TABGCarClient foundCarClient = m_Cars.Find(c => c.CarIndex == carIndex);
                        Car foundCar = foundCarClient != null ? foundCarClient.CarReference : null;
                        if (foundCar == null)
                        {
                            // An unknown car index is logged and skipped. Its bytes have already
                            // been read, so later entries still parse.
                            Debug.LogError("Recieving temporary car update but cannot find car: " + carIndex);
                            continue;
                        }
                        foundCar.NetworkUpdate(carpos, carRot, Vector3.zero, CarDrivingState.None);
                    }
                }
            }
        }
    }
}
