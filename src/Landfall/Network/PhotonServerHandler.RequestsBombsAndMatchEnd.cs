/*
 * Builds and sends the local client's requests to the game server, and reacts to server results
 * for bombs, bought guns, match endings and brawl endings. Each request packs its fields with a
 * BinaryWriter into a byte buffer sized exactly for them. The buffer goes under the Data parameter
 * with a sub-operation code and is sent through SendMessageToServer as RouteToServer; the direct
 * Photon ping is the one exception. Incoming bomb and purchase events are read back in the same
 * field order and acted on only when they name the local player. Player lookups search
 * m_AlivePlayers before m_DeadPlayers, and ending a match shows the placement and leaves the room
 * two seconds later.
 */
using UnityEngine;
using ExitGames.Client.Photon;
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Photon.Realtime;
using System.Collections;
using TABGPhoton.Common;
using System.IO;
using Photon.Pun;

namespace Landfall.Network
{
    public partial class PhotonServerHandler : MonoBehaviour
    {
        #region Field

        /// <summary>
        /// These three maps are keyed by int and hold projectile watchers, world drops and a byte
        /// value per key.
        /// </summary>
        private Dictionary<int, ProjectileSyncWatcher> m_ProjectileSyncInPlay = new Dictionary<int, ProjectileSyncWatcher>();
        private Dictionary<int, WorldDrop> m_SpellDropsInPlay = new Dictionary<int, WorldDrop>();
        private Dictionary<int, byte> m_SoulsInPlay = new Dictionary<int, byte>();

        /// <summary>
        /// m_weaponsToSpawn keys WeaponStub records by int, and m_weaponsSpawnedThisFrame lists
        /// them.
        /// </summary>
        private Dictionary<int, WeaponStub> m_weaponsToSpawn = new Dictionary<int, WeaponStub>();
        private List<WeaponStub> m_weaponsSpawnedThisFrame = new List<WeaponStub>();

        /// <summary>
        /// A plain value record for a weapon: its index, unique identifier, quantity and the world
        /// position to spawn it at.
        /// </summary>
        struct WeaponStub
        {
            public int Index;
            public int UniqueIdentifier;
            public int Quantity;
            public Vector3 SpawnPosition;
        }
        #endregion

        #region Send Functions
        /// <summary>
        /// Tell the server we are requesting a plane drop
        /// </summary>
        /// <param name="forward">The forward vector for the plane</param>
        public void ClientRequestPlaneDrop(Vector3 forward)
        {
            // 13 bytes are one byte for the player index plus three 4-byte floats for the forward
            // vector. The MemoryStream wraps this fixed array, so writing more than fits throws
            // instead of growing the buffer.
            byte[] data = new byte[13];

            using (MemoryStream mStream = new MemoryStream(data))
            {
                using (BinaryWriter writer = new BinaryWriter(mStream))
                {
                    writer.Write(LocalPlayer.PlayerIndex);
                    writer.Write(forward.x);
                    writer.Write(forward.y);
                    writer.Write(forward.z);
                }
            }

            Dictionary<byte, object> sendParams = new Dictionary<byte, object> {
                                            {(byte)ParameterCode.Data, data},
                                            {(byte)ParameterCode.SubOperation, (byte)TABG_SubOpCodes.RequestPlaneDrop }
                                            };

            // SpawnPlane hands this method to the plane's Dropper as its callback, so the drop
            // request is triggered from there.
            SendMessageToServer(OperationCode.RouteToServer, sendParams, true);
        }


        /// <summary>
        /// Tell the server that the player has chose to land
        /// </summary>
        public void ClientSkydivingLand(Vector3 pos)
        {
            // Same 13-byte layout as the plane drop: the player index byte, then the landing
            // position as three floats.
            byte[] data = new byte[13];

            using (MemoryStream mStream = new MemoryStream(data))
            {
                using (BinaryWriter writer = new BinaryWriter(mStream))
                {
                    writer.Write(LocalPlayer.PlayerIndex);
                    writer.Write(pos.x);
                    writer.Write(pos.y);
                    writer.Write(pos.z);
                }
            }

            Dictionary<byte, object> sendParams = new Dictionary<byte, object> {
                                            {(byte)ParameterCode.Data, data},
                                            {(byte)ParameterCode.SubOperation, (byte)TABG_SubOpCodes.RequestSkydiveLand }
                                            };

            SendMessageToServer(OperationCode.RouteToServer, sendParams, true);
        }

        /// <summary>
        /// Request to enter/exit a seat in a car
        /// </summary>
        /// <param name="seat"></param>
        /// <param name="action"></param>
        public void ClientRequestSeat(Seat seat, SeatAction action)
        {
            // Get the vehicle reference first
            Car carRef = seat.GetComponentInParent<Car>();

            // A seat outside any Car is skipped with no log. The two checks below log errors,
            // because a car or seat the client has no record of cannot be named to the server.
            if (carRef == null)
                return;

            // Get the client side reference to this
            TABGCarClient carClient = m_Cars.Find(c => c.CarReference == carRef);

            // Check the stored reference is valid
            if (carClient == null)
            {
                Debug.LogError("Cant find carRef for seat: " + seat.NetworkIndex, seat);
                return;
            }

            // Check we can find the seat on the server
            if (carClient.FindSeat(seat.NetworkIndex) == null)
            {
                Debug.LogError("Cant Find Seat With Index: " + seat.NetworkIndex);
                return;
            }

            int index = carClient.CarIndex;

            // 10 bytes hold the four fields below. The car is sent by the client-side CarIndex
            // rather than by the Car component, and the seat by its NetworkIndex, which
            // TABGClientSeat.UpdateSeatReference keeps equal to the client record's index.
            byte[] data = new byte[10];

            using (MemoryStream mStream = new MemoryStream(data))
            {
                using (BinaryWriter writer = new BinaryWriter(mStream))
                {

                    // Write the player index
                    writer.Write(LocalPlayer.PlayerIndex);

                    // Write the car index
                    writer.Write(index);

                    // Write the seat index
                    writer.Write(seat.NetworkIndex);

                    // Write if we want to enter/exit the seat
                    writer.Write((byte)action);
                }
            }

            Dictionary<byte, object> sendParams = new Dictionary<byte, object> {
                                            {(byte)ParameterCode.Data, data},
                                            {(byte)ParameterCode.SubOperation, (byte)TABG_SubOpCodes.RequestSeat }
                                            };

            SendMessageToServer(OperationCode.RouteToServer, sendParams, true);
        }

        /// <summary>
        /// Tell the server we have thrown a talking rock
        /// </summary>
        /// <param name="pos">Position we have thrown from</param>
        /// <param name="rot">The rotation of the mouse</param>
        /// <param name="text">string text to say</param>
        public void ClientRequestTalkingRockThrow(Vector3 pos, Vector3 rot, string text)
        {
            // Encoding.Unicode is UTF-16 at two bytes per character. A 5-character text gives 10
            // bytes and a 12-byte buffer: the player index, one length byte, then the text bytes.
            text = CutToOneByteLength(text);
            byte[] enc = Encoding.Unicode.GetBytes(text);

            byte[] data = new byte[2 + enc.Length];

            using (MemoryStream mStream = new MemoryStream(data))
            {
                using (BinaryWriter writer = new BinaryWriter(mStream))
                {
                    writer.Write(LocalPlayer.PlayerIndex);
                    // The length goes out as a single byte ahead of the raw text, so the reader
                    // knows where the text ends.
                    writer.Write((byte)enc.Length);
                    writer.Write(enc);
                }
            }

            Dictionary<byte, object> sendParams = new Dictionary<byte, object> {
                                            {(byte)ParameterCode.Data, data},
                                            {(byte)ParameterCode.SubOperation, (byte)TABG_SubOpCodes.RequestThrowTalkingRock}
                                            };

            SendMessageToServer(OperationCode.RouteToServer, sendParams, true);
        }

        /// <summary>
        /// Sends a data channel request to the server
        /// </summary>
        public void ClientSendACDataChannelRequest(byte[] data)
        {
            //Create a new data buffer for the byte array sent from the client
            byte[] dataBuffer = new byte[data.Length + 4];
            // The extra 4 bytes hold the Int32 length prefix, so a 10-byte payload becomes a
            // 14-byte buffer. BinaryWriter.Write(byte[]) writes the bytes with no length of its
            // own, which is why the prefix is written separately.
            using (MemoryStream mStream = new MemoryStream(dataBuffer))
            {
                using (BinaryWriter writer = new BinaryWriter(mStream))
                {
                    //Write the length of the array so it knows how much data is appended
                    writer.Write(data.Length);
                    //Append the data that we recieved
                    writer.Write(data);
                }
            }

            //Create the data to send to the server
            Dictionary<byte, object> sendParams = new Dictionary<byte, object> {
                                            {(byte)ParameterCode.Data, dataBuffer},
                                            {(byte)ParameterCode.SubOperation, (byte)TABG_SubOpCodes.DataRequest}
                                            };

            SendMessageToServer(OperationCode.RouteToServer, sendParams, true);
        }

        /// <summary>
        /// Packs 33 bytes: the player index byte, the int index and int count, then position and
        /// rotation as six floats (1 + 4 + 4 + 24).
        /// </summary>
        public void ClientRequestThrow(int index, int count, Vector3 pos, Vector3 rot)
        {
            byte[] data = new byte[33];

            using (MemoryStream mStream = new MemoryStream(data))
            {
                using (BinaryWriter writer = new BinaryWriter(mStream))
                {
                    writer.Write(LocalPlayer.PlayerIndex);
                    writer.Write(index);
                    writer.Write(count);
                    writer.Write(pos.x);
                    writer.Write(pos.y);
                    writer.Write(pos.z);
                    writer.Write(rot.x);
                    writer.Write(rot.y);
                    writer.Write(rot.z);
                }
            }


            Dictionary<byte, object> sendParams = new Dictionary<byte, object> {
                {(byte)ParameterCode.Data, data},
                {(byte)ParameterCode.SubOperation, (byte)TABG_SubOpCodes.RequestThrow}
            };

            SendMessageToServer(OperationCode.RouteToServer, sendParams, true);
        }

        /// <summary>
        /// A drop request of 21 bytes: the player index, int index, int count and the drop position
        /// (1 + 4 + 4 + 12). Unlike a throw, it carries no rotation.
        /// </summary>
        public void ClientRequestDrop(int index, int count, Vector3 pos)
        {
            byte[] data = new byte[21];

            using (MemoryStream mStream = new MemoryStream(data))
            {
                using (BinaryWriter writer = new BinaryWriter(mStream))
                {
                    writer.Write(LocalPlayer.PlayerIndex);
                    writer.Write(index);
                    writer.Write(count);
                    writer.Write(pos.x);
                    writer.Write(pos.y);
                    writer.Write(pos.z);
                }
            }

            Dictionary<byte, object> sendParams = new Dictionary<byte, object> {
                {(byte)ParameterCode.Data, data},
                {(byte)ParameterCode.SubOperation, (byte)TABG_SubOpCodes.RequestDrop}
            };

            SendMessageToServer(OperationCode.RouteToServer, sendParams, true);
        }

        /// <summary>
        /// Request to pickup a weapon
        /// </summary>
        /// <param name="weaponPickUp"></param>
        /// <param name="slot"></param>
        public void ClientRequestPickUp(Pickup weaponPickUp, byte slot)
        {
            bool foundLocalWeapon = FindWeapon(weaponPickUp.NetworkIndex) != null;

            // 6 bytes: the player index, the pickup's 4-byte NetworkIndex and the requested slot
            // byte.
            byte[] data = new byte[6];

            using (MemoryStream mStream = new MemoryStream(data))
            {
                using (BinaryWriter writer = new BinaryWriter(mStream))
                {

                    // Write the player index
                    writer.Write(LocalPlayer.PlayerIndex);

                    // Write the weapon index
                    writer.Write(weaponPickUp.NetworkIndex);

                    // Write the slot we want to equip
                    writer.Write(slot);
                }
            }

            // Make the dictionary
            Dictionary<byte, object> sendParams = new Dictionary<byte, object> {
                {(byte)ParameterCode.Data, data},
                {(byte)ParameterCode.SubOperation, (byte)TABG_SubOpCodes.RequestPickupEquip }
            };

            SendMessageToServer(OperationCode.RouteToServer, sendParams, true);
        }

        /// <summary>
        /// Reports a new health value for an entity. A RigIndex of 255 in the wrapper means no
        /// force is sent, and a specificOwner of 255 credits the damage to the local player.
        /// </summary>
        public void DamageEntity(byte entityIndex, float newHealth, Vector3 dir, ForceWrapper wrapper, byte specificOwner, bool dontReturnToSender)
        {
            Vector3 moveDir = wrapper.Force;
            byte rigIndex = wrapper.RigIndex;
            byte forceMode = wrapper.ForceMode;
            bool hasForce = rigIndex != 255;

            byte DamageOwner = specificOwner != 255 ? specificOwner : LocalPlayer.PlayerIndex;

            int forceSize = 14;
            // 19 fixed bytes (owner, entity, 4-byte health, 12-byte direction, hasForce flag),
            // plus either 14 for the force (12-byte vector, rig byte, mode byte) or 1 for
            // dontReturnToSender. A hit with force is 33 bytes; one without is 20.
            byte[] data = new byte[19 + (hasForce ? forceSize : 1)];
            using (MemoryStream mStream = new MemoryStream(data))
            {
                using (BinaryWriter writer = new BinaryWriter(mStream))
                {
                    writer.Write(DamageOwner);
                    // Write id of the entity we want to damage
                    writer.Write(entityIndex);

                    // Write the new health of the entity
                    writer.Write(newHealth);

                    // Write the direction of the force -> used for ribbon effects
                    writer.Write(dir.x);
                    writer.Write(dir.y);
                    writer.Write(dir.z);

                    // Write the force information
                    writer.Write(hasForce);

                    if (hasForce)
                    {
                        // Write the move direction of the projectile -> used for changing rigidbody velocity
                        writer.Write(moveDir.x);
                        writer.Write(moveDir.y);
                        writer.Write(moveDir.z);

                        // Write the rigidbody index the projectile hit
                        writer.Write(rigIndex);

                        // Write the force mode of the projectile
                        writer.Write(forceMode);
                    }
                    else
                    {
                        // Without force, the last byte carries dontReturnToSender instead, so a
                        // reader must check hasForce to know which tail follows.
                        writer.Write(dontReturnToSender);
                    }
                }
            }

            // Make the dictionary
            Dictionary<byte, object> sendParams = new Dictionary<byte, object>
            {
                {(byte)ParameterCode.Data, data},
                {(byte)ParameterCode.SubOperation, (byte)TABG_SubOpCodes.DamageEntity }
            };

            SendMessageToServer(OperationCode.RouteToServer, sendParams, true);
        }

        /// <summary>
        /// Records a random token with PingHandler, then sends it as the 4 bytes BitConverter gives
        /// in machine byte order. This one goes as its own RequestPingServer operation, with no
        /// sub-operation.
        /// </summary>
        private void PingPhotonServer()
        {
            // Integer Random.Range excludes its upper bound, so the token can be any int except
            // int.MaxValue.
            int r = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
            PingHandler.AddPingMessage(r);

            byte[] data = BitConverter.GetBytes(r);
            Dictionary<byte, object> sendEventParameters = new Dictionary<byte, object>
                                                            {
                                                                {(byte)ParameterCode.Data, data}
                                                            };

            SendMessageToServer(OperationCode.RequestPingServer, sendEventParameters, true);
        }

        /// <summary>
        /// Same token scheme, but routed through RouteToServer with the RequestPingServer
        /// sub-operation instead of as a separate Photon operation.
        /// </summary>
        private void PingUnityServer()
        {
            int r = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
            PingHandler.AddPingMessage(r);

            byte[] data = BitConverter.GetBytes(r);
            Dictionary<byte, object> sendEventParameters = new Dictionary<byte, object>
                                                            {
                                                                {(byte)ParameterCode.Data, data},
                                                                {(byte)ParameterCode.SubOperation, (byte)TABG_SubOpCodes.RequestPingServer}
                                                            };

            SendMessageToServer(OperationCode.RouteToServer, sendEventParameters, true);
        }

        #endregion

        /// <summary>
        /// Calls ChangeWeaponType(int.MaxValue) on every entry of AllPlayers.
        /// </summary>
        public void ClearWeaponsOfPlayers()
        {
            TABGPlayerClient[] p = AllPlayers;
            for (int i = 0, iEnd = (p.Length); i < iEnd; i++)
            {
                p[i].ChangeWeaponType(int.MaxValue);
            }
        }

        /// <summary>
        /// Returns the player at startIndex, searching alive then dead players. If there is none,
        /// it recurses with the next index, and the byte increment wraps from 255 to 0.
        /// </summary>
        TABGPlayerClient FindNextInLinePlayer(byte startIndex)
        {
            TABGPlayerClient p = FindPlayer(startIndex);
            if (p == null)
            {
                startIndex++;
                return FindNextInLinePlayer(startIndex);
            }

            return p;
        }

        /// <summary>
        /// Sends only the StartDefuse sub-operation with an empty payload; RequestStopDefuse does
        /// the same with StopDefuse.
        /// </summary>
        public void RequestDefuse()
        {
            Dictionary<byte, object> sendParams = new Dictionary<byte, object>
            {
                {(byte) ParameterCode.Data, new byte[0] },
                {(byte) ParameterCode.SubOperation, (byte)TABG_SubOpCodes.StartDefuse }
            };

            SendMessageToServer(OperationCode.RouteToServer, sendParams, true);
        }

        public void RequestPlantBomb()
        {
            // The bomb is requested at the local player's current position. The 12 bytes are just
            // the three floats, with no player index like the other requests carry.
            Vector3 pos = LocalPlayer.PlayerPosition;

            byte[] data = new byte[12];

            using (MemoryStream mStream = new MemoryStream(data))
            {
                using (BinaryWriter writer = new BinaryWriter(mStream))
                {
                    writer.Write(pos.x);
                    writer.Write(pos.y);
                    writer.Write(pos.z);
                }
            }

            // Make the dictionary
            Dictionary<byte, object> sendParams = new Dictionary<byte, object>
            {
                {(byte) ParameterCode.Data, data },
                {(byte) ParameterCode.SubOperation, (byte)TABG_SubOpCodes.PlantBomb }
            };

            SendMessageToServer(OperationCode.RouteToServer, sendParams, true);
        }

        public void RequestStopDefuse()
        {
            Dictionary<byte, object> sendParams = new Dictionary<byte, object>
            {
                {(byte) ParameterCode.Data, new byte[0] },
                {(byte) ParameterCode.SubOperation, (byte)TABG_SubOpCodes.StopDefuse }
            };

            SendMessageToServer(OperationCode.RouteToServer, sendParams, true);
        }

        public void RequestBuyWeapon(BuyGunWrapper wrap)
        {
            // The payload is whatever BuyGunWrapper.GetData produces; this method adds only the
            // BuyWeapon sub-operation.
            byte[] data = wrap.GetData();

            Dictionary<byte, object> sendParams = new Dictionary<byte, object>
            {
                {(byte) ParameterCode.Data, data },
                {(byte) ParameterCode.SubOperation, (byte)TABG_SubOpCodes.BuyWeapon }
            };

            SendMessageToServer(OperationCode.RouteToServer, sendParams, true);
        }

        public void HandleBombStopDefuse(EventData data)
        {
            // The first payload byte is the index of the player whose defuse stopped, and only the
            // matching local player reacts.
            byte b = ((byte[])data.Parameters[(byte)ParameterCode.Data])[0];

            if (b == LocalPlayer.PlayerIndex)
            {
                LocalPlayer.NetworkPlayerHandler.StopDefuseBomb();
            }
        }

        public void HandleBombStartDefuse(EventData data)
        {
            byte b;
            float defuseTime;

            // Reads a player byte and a float defuse duration. This relies on m_PlantedBomb set by
            // HandleBombPlanted, so a start-defuse event must follow the plant event.
            using (MemoryStream mS = new MemoryStream((byte[])data.Parameters[(byte)ParameterCode.Data]))
            {
                using (BinaryReader reader = new BinaryReader(mS))
                {
                    b = reader.ReadByte();
                    defuseTime = reader.ReadSingle();
                }
            }
            if (b == LocalPlayer.PlayerIndex)
            {
                LocalPlayer.NetworkPlayerHandler.StartDefuseBomb(m_PlantedBomb.transform, defuseTime);
            }
        }

        public void HandleBombPlanted(EventData data)
        {
            byte planter;
            Vector3 pos;
            float bombTime;

            // The payload is 17 bytes: the planter byte, the position as three floats, then the
            // timer float.
            using (MemoryStream mS = new MemoryStream((byte[])data.Parameters[(byte)ParameterCode.Data]))
            {
                using (BinaryReader reader = new BinaryReader(mS))
                {
                    planter = reader.ReadByte();
                    pos = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                    bombTime = reader.ReadSingle();
                }
            }

            Debug.Log("Bomb planted by: " + planter + " Timer: " + bombTime);

            if (GM_CustomEvent.instance != null)
                GM_CustomEvent.instance.DoCustomEventWithTag("Plant");

            // The instance is kept in m_PlantedBomb so HandleBombStartDefuse can hand its
            // transform to the defusing player.
            m_PlantedBomb = Instantiate(m_BombPlantedDrop, pos, Quaternion.identity);

            // Starts the shared countdown under the BombPlant key for bombTime seconds.
            GM_Timer.instance.SetTimer(bombTime, "BombPlant");
        }

        public void HandlePlayerGunPurchase(EventData data)
        {
            int weaponID;
            int nrOfAttachments;
            int[] attachments;
            int ammoQuantity;

            byte ownerIndex;

            // Field order is the owner byte, cost float, weapon ID, an int of generic constants,
            // ammo quantity and attachment count, then one int per attachment. Cost and the
            // generic constants are read only to move past them.
            using (MemoryStream mS = new MemoryStream((byte[])data.Parameters[(byte)ParameterCode.Data]))
            {
                using (BinaryReader reader = new BinaryReader(mS))
                {
                    ownerIndex = reader.ReadByte();
                    float cost = reader.ReadSingle();
                    weaponID = reader.ReadInt32();
                    int genericConstants = reader.ReadInt32();
                    ammoQuantity = reader.ReadInt32();
                    nrOfAttachments = reader.ReadInt32();

                    // Each attachment is a 4-byte int, so the count may be at most the remaining
                    // bytes divided by 4. A 37-byte payload has a 21-byte header, leaves 16 bytes
                    // and allows up to 4 attachments. A negative or larger count returns before
                    // the array is allocated.
                    if (nrOfAttachments < 0 || nrOfAttachments > (mS.Length - mS.Position) / sizeof(int))
                    {
                        Debug.LogError("Invalid attachment count in gun purchase: " + nrOfAttachments);
                        return;
                    }

                    attachments = new int[nrOfAttachments];
                    for (int i = 0; i < nrOfAttachments; i++)
                    {
                        attachments[i] = reader.ReadInt32();
                    }
                }
            }
            Debug.Log("Handle gun purchase: " + ownerIndex + " :  " + weaponID);

            // Only the buyer equips the gun. The lambda captures the parsed values, so they are
            // still available when the delayed call runs.
            if (ownerIndex == LocalPlayer.PlayerIndex)
            {
                Action workAroundAction = () =>
                {
                    AttachWeaponToLocalPLayer(weaponID, nrOfAttachments, attachments, ammoQuantity);
                };

                // This is disgusting, but I need a way for the local player to be done with putting away the current weapon etc and be in a state where the player can do things again.
                // For now that is done by using a frame delay
                StartCoroutine(WaitFramesThen(2, workAroundAction));
            }
        }

        /// <summary>
        /// Looks up the bought weapon's prefab in m_LootDatabase and gives the local player an
        /// instantiated copy of its Pickup through the interaction handler. If the prefab is a Gun
        /// with an ammo type, the player also gets a new ammo pickup holding ammoQuantity.
        /// </summary>
        private void AttachWeaponToLocalPLayer(int weaponID, int nrOfAttachments, int[] attachments, int ammoQuantity)
        {
            Debug.Log("Callback from server buyiung gunzzz");

            GameObject workPrefab = m_LootDatabase.GetDataEntry(weaponID).prefab;

            GameObject[] attachmentPrefabs = new GameObject[nrOfAttachments];
            for (int i = 0; i < nrOfAttachments; i++)
            {
                attachmentPrefabs[i] = m_LootDatabase.GetDataEntry(attachments[i]).prefab;
            }

            // This is the worst, but because there is no function that would let the local player pick a pickup without the pickup having a gameobject to 
            // to call it with, there is no other way?!
            Player.localPlayer.m_interactionHandler.PickUp(Instantiate(workPrefab.GetComponent<Pickup>()), true, Pickup.EquipSlots.None, InteractionHandler.PickupMode.Full);

            Gun g = workPrefab.GetComponent<Gun>();
            // Unity's object truth test fails both for a missing Gun component and for an unset
            // m_ammoType, so in either case no ammo is given.
            if (g && g.m_ammoType)
            {
                GameObject ammo = Instantiate(g.m_ammoType);
                // The quantity is set on the fresh instance before pickup, so the player receives
                // the amount the server sent.
                ammo.GetComponent<Pickup>().m_quanitity = ammoQuantity;

                Player.localPlayer.m_interactionHandler.PickUp(ammo.GetComponent<Pickup>(), true, Pickup.EquipSlots.None, InteractionHandler.PickupMode.Full);
            }
        }

        /// <summary>
        /// Logs an error and returns unless the current mode is Brawl. Otherwise the end sequence
        /// runs as a coroutine and this method returns at once.
        /// </summary>
        public void BrawlEnded(byte indexOfWinner, float waitTime)
        {
            if (CurrentGameMode != GameMode.Brawl)
            {
                Debug.LogError("Trying to end brawl but the current game mode does not match?");
                return;
            }
            StartCoroutine(BrawlEndCoroutine(indexOfWinner, waitTime));
        }

        IEnumerator BrawlEndCoroutine(byte indexOfWinner, float time)
        {
            // The winning team's member list is captured before any player objects are destroyed,
            // and it is later used to fill the podium.
            List<TABGPlayerClient> winnersInTeam = GetPlayersInTeam(indexOfWinner).PlayersInTeam;
            string names = "Winners\n";
            GameObject playerObject;

            for (int i = 0; i < winnersInTeam.Count; i++)
            {
                names += winnersInTeam[i].PlayerName + "\n";
            }

            // Realtime waits ignore Time.timeScale, so the timings below hold even if game time is
            // slowed or paused.
            yield return new WaitForSecondsRealtime(time);

            if (LocalPlayer.PlayerObject != null)
            {
                Destroy(LocalPlayer.PlayerObject);
            }

            // The count is read once before the loop. The coroutine yields one frame after each
            // destroyed object, which spreads the destruction across frames.
            for (int players = m_AlivePlayers.Count, i = 0; i < players; i++)
            {
                playerObject = m_AlivePlayers[i].PlayerObject;
                if (playerObject != null)
                {
                    Destroy(playerObject);
                    yield return 0;
                }
            }


            ClientGameHandler.UIHandler.HideHUD();
            BattleCameraTAG battleCamera = FindObjectOfType<BattleCameraTAG>();
            battleCamera.Init();
            // After the wait, the scoreboard shows for 5 s with the podium filled, the camera then
            // moves to the podium for another 5 s, and finally the menu loads. A waitTime of 3
            // reaches the menu after about 13 s, plus one frame per destroyed player.
            float scoreBoardTime = 5;
            m_ShowScoreBoardForSecondsAction(scoreBoardTime);
            SpawnScoresPodium(winnersInTeam);
            yield return new WaitForSecondsRealtime(scoreBoardTime);
            battleCamera.GoToPodium();
            yield return new WaitForSecondsRealtime(scoreBoardTime);
            ReloadScene.LoadMenuSceneNow();
        }

        public void OnConnectionProblem()
        {
            m_GameHandler.ConnectionProblem();
        }

        public void OnConnectionProblemSolved()
        {
            m_GameHandler.ConnectionProblemSolved();
        }

        public void StartFlying(Vector3 start, Vector3 end)
        {
            // The local player's network handler is halted before the plane spawns.
            // KillLocalPlayerNetwork does nothing when there is no local player.
            KillLocalPlayerNetwork();

            SpawnPlane(start, end);
        }

        /// <summary>
        /// Picks the round's loot in the arena's houses, then opens only the doors whose parent
        /// BrawlSpawnHouseTag has a TeamID equal to the local player's group index. Every door
        /// found must have such a parent.
        /// </summary>
        public void OpenDoors()
        {
            FindObjectOfType<BrawlLootSelector>().Init();
            MapDoorTAG[] allDoors = FindObjectsOfType<MapDoorTAG>();
            for (int i = 0, count = allDoors.Length; i < count; i++)
            {
                MapDoorTAG door = allDoors[i];
                if (door.GetComponentInParent<BrawlSpawnHouseTag>().TeamID == LocalPlayer.GroupIndex)
                {
                    door.OpenDoor();
                }
            }
        }

        private void SpawnScoresPodium(List<TABGPlayerClient> players)
        {
            ScorePodiumHandler podium = FindObjectOfType<ScorePodiumHandler>();
            podium.Populate(players);
        }

        private void KillLocalPlayerNetwork()
        {
            if (LocalPlayer != null)
            {
                // Shut the Network of the LocalPlayer's GameObject
                LocalPlayer.NetworkPlayerHandler.HaltNetwork();
            }
        }

        private void SpawnPlane(Vector3 start, Vector3 end)
        {
            // The spawned plane's Dropper receives ClientRequestPlaneDrop as its callback, which
            // is how plane drop requests reach the server.
            GameObject plane = Instantiate(m_Plane);
            m_SpawnedPlane = plane.GetComponent<Dropper>();

            m_SpawnedPlane.ClientInit(start, end, ClientRequestPlaneDrop);
        }

        /// <summary>
        /// Records the placement in ResultsStats before showing it; the winner index defaults to
        /// 255 when none is given.
        /// </summary>
        private void GivePlacement(byte placement, byte indexOfWinner = 255)
        {
            ResultsStats.GameEnded(placement);
            ShowPlacement(placement, indexOfWinner);
        }

        public void EndGame(byte indexOfWinner)
        {
            PhotonServerConnector.RetrieveStats = true;
            GameEnded = true;

            // indexOfWinner is compared with the group index, so every member of the winning group
            // gets placement 1, while any other outcome shows placement 2.
            if (indexOfWinner == LocalPlayer.GroupIndex)
            {
                Debug.Log("Local Player won!");

                // Show are won and the index of the winner has now been set
                GivePlacement(1, indexOfWinner);

                // Destroy this components
                if (LocalPlayer.NetworkPlayerHandler != null)
                {
                    Destroy(LocalPlayer.NetworkPlayerHandler);
                }
            }
            else
            {
                // In Brawl, a locked-out screen that is active is destroyed and its static flag
                // cleared.
                if (CurrentGameMode == GameMode.Brawl && UILockedOutScreen.IS_ACTIVE)
                {
                    UILockedOutScreen activeScreen = FindObjectOfType<UILockedOutScreen>();
                    if (activeScreen)
                        Destroy(activeScreen.gameObject);

                    UILockedOutScreen.IS_ACTIVE = false;
                }

                // Show we lost and the group index of the person who did win
                GivePlacement(2, indexOfWinner);
            }
        }

        private void LeaveRoom()
        {
            // The result of OpLeaveRoom is only logged, and Disconnect runs either way.
            bool result = m_Client.OpLeaveRoom();
            m_Client.Disconnect();
            Debug.Log("Leaving Room: Result " + result);
        }

        public void ShowDownEvent(string v)
        {
            // Passes the text to m_OnKillAction with -1 as its second argument.
            m_OnKillAction(v, -1);
        }

        private void ShowPlacement(byte placement, byte indexOfWinner = 255)
        {
            if (m_OnShowPlacementAction != null)
            {
                m_OnShowPlacementAction(placement, indexOfWinner);
            }

            // Set to true so the client handler knows to not disconnect, but stay in the scene
            DidSelfLeave = true;

            // Resets the session data
            PhotonServerConnector.LastRoom = string.Empty;
            PhotonServerConnector.LastGameServerError = string.Empty;
            PhotonServerConnector.RetrieveStats = true;

            // The room is left 2 seconds after the placement is shown, and LeaveRoom also
            // disconnects the client.
            StartCoroutine(WaitThen(2.0f, LeaveRoom));
        }

        public void Disconnect(bool selfDisconnect = false)
        {

            // Unlike ShowPlacement, this leaves at once and loads the menu. selfDisconnect
            // defaults to false, which clears DidSelfLeave.
            DidSelfLeave = selfDisconnect;

            // Leave Room
            LeaveRoom();

            // Load menu scene
            ReloadScene.LoadMenuSceneNow();
        }

        /// <summary>
        /// The reference player is the spectated player while spectating, otherwise the local
        /// player, and the list comes from FindGroup including dead members. With
        /// includeLocalPlayer false, the reference player is removed. With it true and hard false,
        /// the reference player is removed only when it is the sole member, so a solo player gets
        /// an empty array while a group of three gets all three. With hard true, it is always kept.
        /// </summary>
        public TABGPlayerClient[] GetTeamMates(bool includeLocalPlayer, bool hard = false)
        {
            TABGPlayerClient p;
            byte groupIndex;
            if (IsSpectating)
            {
                p = m_SpectatingPlayer;
                groupIndex = m_SpectatingPlayer.GroupIndex;
            }
            else
            {
                groupIndex = LocalPlayer.GroupIndex;
                p = LocalPlayer;
            }

            // Get all players in this local player's group
            List<TABGPlayerClient> ret = FindGroup(groupIndex, true);

            if (!includeLocalPlayer)
            {
                if (ret.Contains(p))
                {
                    ret.Remove(p);
                }
            }
            else if (!hard)
            {
                if (ret.Contains(p) && ret.Count <= 1)
                {
                    ret.Remove(p);
                }
            }

            return ret.ToArray();
        }

        private NetworkGun FindWeapon(int index)
        {
            // Returns the first weapon in m_Weapons whose GunIndex matches, or null.
            return m_Weapons.Find(w => w.GunIndex == index);
        }

        private TABGPlayerClient FindPlayer(byte index)
        {
            // Alive players are searched first, so an index present in both lists resolves to the
            // alive entry.
            TABGPlayerClient p = FindAlivePlayer(index);
            if (p == null)
            {
                p = FindDeadPlayer(index);
            }
            return p;
        }


        private TABGPlayerClient FindAlivePlayer(byte index)
        {
            return m_AlivePlayers.Find(p => p.PlayerIndex == index);
        }

        private TABGPlayerClient FindDeadPlayer(byte index)
        {
            return m_DeadPlayers.Find(p => p.PlayerIndex == index);
        }

        private List<TABGPlayerClient> FindGroup(byte groupIndex, bool includeDead)
        {
            // Alive members come first, and dead ones are appended after them when includeDead is
            // set. FindAll returns a new list, so callers such as GetTeamMates can remove entries
            // without touching the player lists.
            List<TABGPlayerClient> alive = m_AlivePlayers.FindAll(p => p.GroupIndex == groupIndex);
            List<TABGPlayerClient> dead = m_DeadPlayers.FindAll(p => p.GroupIndex == groupIndex);

            if (includeDead)
            {
                alive.AddRange(dead);
            }

            return alive;
        }

        #region Events

        /// <summary>
        /// Called when the application quits
        /// </summary>
        private void OnApplicationQuit()
        {
            // Quitting and destruction shut the peer down the same way, disconnecting and then
            // stopping its thread. Nothing happens if no client was created.
            if (m_Client == null)
                return;

            m_Client.loadBalancingPeer.Disconnect();
            m_Client.loadBalancingPeer.StopThread();
        }

        /// <summary>
        /// Called when this GameObject is destroyed
        /// </summary>
        private void OnDestroy()
        {
            if (m_Client == null)
                return;

            m_Client.loadBalancingPeer.Disconnect();
            m_Client.loadBalancingPeer.StopThread();
        }
        #endregion
    }
}
