/*
 * Client-side Photon messaging for a match: it seats the local player in a car mid-game, picks and
 * switches spectating targets, and encodes gameplay requests as byte payloads. Almost every sender
 * sizes a fixed byte array, writes fields into it through a BinaryWriter over a MemoryStream
 * wrapping that array, and passes a dictionary with a SubOperationCode (RpcCode) and Data to
 * SendMessageToServer under RpcSendMessageToOthers. Spectating is split in two:
 * SearchForNewSpectator and RequestNewSpectator only ask the server, while AssignNewSpectator
 * swaps camera state and fires m_OnSpectatorChangedAction. Requests that cost souls spend them
 * through CheckIfHasSoul before anything is sent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Client = TABGPhoton.Common.OperationCode;
using Random = UnityEngine.Random;

namespace Landfall.Network
{
    public partial class PhotonServerHandler : MonoBehaviour
    {
        /// <summary>
        /// Seats the local player in a car that is already in play: finds the car by CarIndex in
        /// m_Cars, rebuilds its visual if needed, finds the seat, hands driving to the local player
        /// for a driver seat, and then seats the networked player object with the GetIn action at
        /// the car's main rig pose.
        /// </summary>
        private void HandleLocalPlayerInsideCarMidGame(int carID, int seatID)
        {
            Debug.Log("Handling localplayer inside car in midgame: " + carID + " : " + seatID);

            var playerInstance = LocalPlayer;
            //Get Car Reference
            var tabgCar = m_Cars.Find(new Predicate<TABGCarClient>(c => { return c.CarIndex == carID; }));
            // An unknown car index is logged and the seating is dropped.
            if (tabgCar == null)
            {
                Debug.LogError("Cannot find car with index: " + carID);
                return;
            }
            // CarReference is dereferenced below for LocalDrive and mainRig, so a car without a
            // visual is respawned before the seat lookup.
            if (tabgCar.CarReference == null)
            {
                Debug.LogError("Seat Accept but Car Is Null, Respawning Car...");
                RespawnVisualCar(tabgCar);
            }
            TABGClientSeat seat = tabgCar.FindSeat(seatID);
            // A missing local player is only logged here; the seat check still runs, and the
            // seating steps below are skipped by the null check further down.
            if (playerInstance == null)
            {
                Debug.LogError("Cannot find local Player: ");
            }

            // A missing seat is logged and the seating is dropped.
            if (seat == null)
            {
                Debug.LogError("Cannot find Seat with index: " + seatID);
                return;
            }

            if (playerInstance != null)
            {
                if (playerInstance == LocalPlayer && seat.DriverSeat)
                {
                    tabgCar.CarReference.LocalDrive();
                }

                // Driving state is updated for every seat, with DriverSeat false for passengers,
                // so a passenger seat also resets it.
                playerInstance.UpdateDrivingState(seat.DriverSeat, tabgCar);

                //Get networked Player Object
                var playerObject = playerInstance.NetworkPlayerHandler;
                if (playerObject != null)
                {
                    // The sit animation is placed at the car's current main rig position and
                    // rotation rather than at the seat transform.
                    playerObject.Sit(seat.SeatReference, SeatAction.GetIn, tabgCar.CarReference.mainRig.position, tabgCar.CarReference.mainRig.rotation);
                }
                else
                {
                    Debug.LogError("Cant find NetworkPlayer that wants to sit!!!");
                }
            }
        }

        /// <summary>
        /// Looks the cycle component up on every call; with no DayAndNightCycle in the scene the
        /// null-conditional call makes this a no-op.
        /// </summary>
        public void UpdateTimeOfDay(float time)
        {
            DayAndNightCycle dayAndNightCycle = FindObjectOfType<DayAndNightCycle>();
            dayAndNightCycle?.SyncTimeOfDay(time);
        }

        /// <summary>
        /// Single exit point for every sender here: the opcode is narrowed to a byte and the
        /// reliable flag selects reliable or unreliable delivery on the load-balancing peer.
        /// </summary>
        private void SendMessageToServer(Client operationCode, Dictionary<byte, object> parameters, bool reliable)
        {
            m_Client.loadBalancingPeer.OpCustom((byte)operationCode, parameters, reliable);
        }

        #region ENGINE CHANGES

        /// <summary>
        /// Payload is [transmitter ID byte][package bytes]; for example a 10-byte package gives an
        /// 11-byte array, and an empty package sends just the ID byte.
        /// </summary>
        public void SendNetworkPlayerTransmitterPackage(byte transmitterID, byte[] package)
        {

            // The MemoryStream wraps this fixed array and cannot grow, so the size must match the
            // bytes written or the write throws.
            byte[] data = new byte[1 + package.Length];

            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(transmitterID);

                if (package.Length != 0)
                {
                    writer.Write(package);
                }

            }

            var parameters = new Dictionary<byte, object>
            {
                { (byte) ServerParameter.SubOperationCode, (byte) RpcCode.NetworkPlayerTransmitters},
                { (byte) ServerParameter.Data,  data },
            };

            SendMessageToServer(Client.RpcSendMessageToOthers, parameters, true);
        }

        /// <summary>
        /// Sends only the sub-operation code with an empty Data array; receivers get no content
        /// beyond the code itself.
        /// </summary>
        public void SendCatchPhrase()
        {
            var parameters = new Dictionary<byte, object>
            {
                { (byte) ServerParameter.SubOperationCode, (byte) RpcCode.SendMessageToOthers },
                { (byte) ServerParameter.Data,  new byte[0]},
            };
            SendMessageToServer(Client.RpcSendMessageToOthers, parameters, true);
        }

        /// <summary>
        /// The integer overload of Random.Range excludes its upper bound, so this yields 0 or 1
        /// with equal chance, and the result is sent with difficulty 0.
        /// </summary>
        private void RandomizeBossResult()
        {
            bool win = Random.Range(0, 2) == 1;
            SendBossResultToServer(win, 0);
        }

        /// <summary>
        /// Two-byte payload: the bool is written as one byte (1 for a win, 0 otherwise), followed
        /// by the difficulty byte.
        /// </summary>
        public void SendBossResultToServer(bool win, byte diff)
        {

            byte[] data = new byte[2];

            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(win);
                writer.Write(diff);
            }

            var parameters = new Dictionary<byte, object>
            {
                { (byte) ServerParameter.SubOperationCode, (byte) RpcCode.SendBossResult},
                { (byte) ServerParameter.Data,  data},
            };

            SendMessageToServer(Client.RpcSendMessageToOthers, parameters, true);
        }


        /// <summary>
        /// Chooses the next player to spectate and asks the server for it; Additive steps forward
        /// through the list and otherwise steps back, and findAll widens the list from the local
        /// player's group to every alive player.
        /// </summary>
        private void SearchForNewSpectator(bool Additive, bool findAll = false)
        {
            TABGPlayerClient playerToSpectate = null;

            List<TABGPlayerClient> searchList = null;

            // With findAll the live m_AlivePlayers list is used directly, while FindAll below
            // builds a new filtered list.
            if (findAll)
            {
                searchList = m_AlivePlayers;
            }
            else
            {
                searchList = m_AlivePlayers.FindAll(p => p.GroupIndex == LocalPlayer.GroupIndex);
            }

            // With no current target, the first non-dead player in the search list is taken,
            // falling back to any non-dead alive player outside the group.
            if (m_SpectatingPlayer == null)
            {

                playerToSpectate = searchList.Find(p => !p.IsDead);
                if (playerToSpectate == null)
                {
                    playerToSpectate = m_AlivePlayers.Find(p => !p.IsDead);
                }
                RequestNewSpectator(playerToSpectate);
                Debug.Log($"Has No Spectator: Found One, PLayer: {playerToSpectate.PlayerIndex} : {playerToSpectate.PlayerName}");
                return;
            }

            // Locates the current target by PlayerIndex; if it is not in the list, index ends
            // equal to searchList.Count.
            int index = 0;
            foreach (var player in searchList)
            {
                if (player.PlayerIndex == m_SpectatingPlayer.PlayerIndex) break;
                index++;
            }

            // Steps and wraps around both ends: with 3 players and the current at index 2, forward
            // gives 3 which wraps to 0, and back from index 0 gives -1 which wraps to 2. A current
            // target missing from the list (index 3) moves forward to 0 or back to 2.
            index = Additive ? index + 1 : index - 1;

            if (index >= searchList.Count)
            {
                index = 0;
            }

            if (index < 0)
            {
                index = searchList.Count - 1;
            }

            playerToSpectate = searchList[index];
            RequestNewSpectator(playerToSpectate);


        }

        /// <summary>
        /// Builds a new list on every call by filtering m_DeadPlayers to the local player's
        /// GroupIndex.
        /// </summary>
        public List<TABGPlayerClient> GetDeadTeamMates()
        {
            return m_DeadPlayers.FindAll(p => p.GroupIndex == LocalPlayer.GroupIndex);
        }

        /// <summary>
        /// Builds the full teammate list just to test whether it is non-empty.
        /// </summary>
        public bool HasDeadTeamMates()
        {
            return GetDeadTeamMates().Count > 0;
        }

        /// <summary>
        /// Both checks and spends: when the inventory holds at least cost souls it removes cost of
        /// them and returns true, so each request must call it exactly once and only right before
        /// sending. Souls are taken locally before the server sees the request.
        /// </summary>
        private bool CheckIfHasSoul(int cost = 1)
        {
            if(Player.localPlayer.m_inventory.GetCountOfSoulsInInventory() < cost)
            {
                return false;
            }

            Player.localPlayer.m_inventory.RemoveItem(SOUL_ITEM_INDEX, cost, Pickup.EquipSlots.None);
            Debug.Log("HAS SOUL!");
            return true;
        }

        /// <summary>
        /// Payload is a 4-byte syncIndex, then the removed, everyone, includeSelf and isStatic
        /// flags as one byte each (8 bytes), then the additional data. For example 3 extra bytes
        /// give an 11-byte array.
        /// </summary>
        public void ClientRequestProjectileSyncEvent(int syncIndex, bool removed, byte[] additionalData, bool everyone, bool includeSelf, bool isStatic)
        {
            //preset additionalData for easier reading later
            var fixedData = additionalData == null ? new byte[0] : additionalData;

            //write data as bytes
            var data = new byte[8 + fixedData.Length];

            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(syncIndex);//4 b
                writer.Write(removed);//1 b
                writer.Write(everyone);
                writer.Write(includeSelf);
                writer.Write(isStatic);
                writer.Write(fixedData);
            }

            var parameters = new Dictionary<byte, object>
            {
                { (byte) ServerParameter.SubOperationCode, (byte) RpcCode.ProjectileSyncEvent },
                { (byte) ServerParameter.Data, data},
            };

            SendMessageToServer(Client.RpcSendMessageToOthers, parameters, true);
        }

        /// <summary>
        /// Spends cost souls (3 by default), then sends [local player index, curse index]; nothing
        /// is sent if there are too few souls.
        /// </summary>
        public void ClientRequestCleanseCurse(Curse curse, int cost = 3)
        {
            if (!CheckIfHasSoul(cost)) {
                return;
            }

            // The database index is narrowed to a byte, so indices above 255 wrap around.
            byte curseIndex = (byte)m_CurseDatabase.GetCurseIndex(curse);

            byte[] data = new byte[] { LocalPlayer.PlayerIndex, curseIndex };

            var parameters = new Dictionary<byte, object>
            {
                { (byte)ServerParameter.SubOperationCode, (byte)RpcCode.RequestWithToSoulExchange },
                { (byte)ServerParameter.Data,  data},
            };

            SendMessageToServer(Client.RpcSendMessageToOthers, parameters, true);

            Debug.Log("Requesting to summon blessing: " + LocalPlayer.PlayerIndex);
        }

        /// <summary>
        /// Thirteen-byte payload: the local player's index byte followed by the three blessing
        /// values as 4-byte ints.
        /// </summary>
        public void ClientRequestChangeBlessings(int b1, int b2, int b3)
        {
            byte[] data = new byte[1 + 4 * 3];

            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(LocalPlayer.PlayerIndex);
                writer.Write(b1);
                writer.Write(b2);
                writer.Write(b3);
            }

            var parameters = new Dictionary<byte, object>
            {
                { (byte)ServerParameter.SubOperationCode, (byte)RpcCode.RequestChangeBlessing },
                { (byte)ServerParameter.Data,  data},
            };

            SendMessageToServer(Client.RpcSendMessageToOthers, parameters, true);
        }

        /// <summary>
        /// Spends cost souls, then sends [local player index, slot, blessing index] under the same
        /// RequestChangeBlessing code as ClientRequestChangeBlessings; the two payloads differ only
        /// in size, 3 bytes here versus 13 there.
        /// </summary>
        public void ClientRequestSummonBlessing(int slotIndex, Curse blessing, int cost = 1)
        {
            if (!CheckIfHasSoul(cost)) {
                return;
            }

            byte blessingIndex = (byte)m_CurseDatabase.GetBlessingIndex(blessing);

            // slotIndex is narrowed to a byte, so values above 255 wrap around.
            byte[] data = new byte[] {LocalPlayer.PlayerIndex, (byte) slotIndex,  blessingIndex };

            var parameters = new Dictionary<byte, object>
            {
                { (byte)ServerParameter.SubOperationCode, (byte)RpcCode.RequestChangeBlessing },
                { (byte)ServerParameter.Data,  data},
            };

            SendMessageToServer(Client.RpcSendMessageToOthers, parameters, true);

            Debug.Log("Requesting to summon blessing: " + LocalPlayer.PlayerIndex);
        }

        /// <summary>
        /// Revives a teammate for cost souls; with no teammate given, the first dead player in the
        /// local group is chosen.
        /// </summary>
        public void ClientRequestRespawnTeamMate(TABGPlayerClient deadTeamMate = null, int cost = 1)
        {
            // The teammate check comes first, so a call with no dead teammates keeps its soul.
            if (!HasDeadTeamMates())
            {
                Debug.LogError("Cant find dead teammate with group Index: ");
                return;
            }

            if (!CheckIfHasSoul(cost))
            {
                return;
            }

            // A teammate passed in by the caller is not checked against the dead teammate list.
            if(deadTeamMate == null) deadTeamMate = GetDeadTeamMates()[0];

            // Five bytes: a 4-byte int that is always 0 here, then the teammate's player index
            // byte.
            byte[] data = new byte[4 + 1];

            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write((int)0);
                writer.Write(deadTeamMate.PlayerIndex);
            }

            var parameters = new Dictionary<byte, object>
            {
                { (byte)ServerParameter.SubOperationCode, (byte)RpcCode.RequestResurrection },
                { (byte)ServerParameter.Data,  data},
            };

            SendMessageToServer(Client.RpcSendMessageToOthers, parameters, true);

            Debug.Log("Requesting to revive dead Teammate: " + deadTeamMate.PlayerName);
        }

        /// <summary>
        /// Sends [local player index byte][4-byte network index of the drop] under the TrapMessage
        /// code, five bytes in all.
        /// </summary>
        public void RequestClickInteract(WorldDrop drop)
        {
            int networkIndex = drop.NetworkIndex;

            byte[] data = new byte[5];

            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(LocalPlayer.PlayerIndex);
                writer.Write(networkIndex);
            }

            var parameters = new Dictionary<byte, object>
            {
                { (byte) ServerParameter.SubOperationCode, (byte) RpcCode.TrapMessage },
                { (byte) ServerParameter.Data,  data},
            };

            SendMessageToServer(Client.RpcSendMessageToOthers, parameters, true);
        }


        /// <summary>
        /// Five bytes: the index byte first, then the new health as a 4-byte float.
        /// </summary>
        public void RequestNewHealthState(float newHealth, byte index)
        {

            byte[] data = new byte[1 + 4];

            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(index);
                writer.Write(newHealth);
            }

            var parameters = new Dictionary<byte, object>
            {
                { (byte) ServerParameter.SubOperationCode, (byte) RpcCode.RequestNewHealth },
                { (byte) ServerParameter.Data,  data},
            };

            SendMessageToServer(Client.RpcSendMessageToOthers, parameters, true);
        }

        /// <summary>
        /// Only asks the server for the switch with a one-byte player index; local camera state
        /// changes later in AssignNewSpectator.
        /// </summary>
        private void RequestNewSpectator(TABGPlayerClient playerToSpectate)
        {
            Debug.Log("Requesting for new Spectator..." + playerToSpectate.PlayerIndex);

            byte[] data = new byte[] { playerToSpectate.PlayerIndex };

            var parameters = new Dictionary<byte, object>
            {
                {(byte) ServerParameter.SubOperationCode, (byte) RpcCode.RequestSpectate},
                {(byte) ServerParameter.Data,  data},
            };

            SendMessageToServer(Client.RpcSendMessageToOthers, parameters, true);

        }

        /// <summary>
        /// Stops the current target's spectating when it has a handler, clears the field, and fires
        /// m_OnSpectatorChangedAction even when nothing was being spectated.
        /// </summary>
        private void RemoveOldSpectator()
        {
            if (m_SpectatingPlayer != null)
            {
                Debug.Log("Switching spec, disabling camera");
                // The Unity object bool conversion is false for a missing handler and also for one
                // that has been destroyed.
                if (m_SpectatingPlayer.NetworkPlayerHandler)
                {
                    m_SpectatingPlayer.NetworkPlayerHandler.StopSpectating();
                }

            }
            m_SpectatingPlayer = null;

            m_OnSpectatorChangedAction?.Invoke();
        }

        /// <summary>
        /// A lookup that finds no alive player passes null on, which leaves the spectator screen
        /// shown with no target.
        /// </summary>
        private void AssignNewSpectator(byte index)
        {
            var player = FindAlivePlayer(index);
            AssignNewSpectator(player);
        }
        
        /// <summary>
        /// Order matters: the spectator screen is hidden and the old target cleared before the new
        /// one is set, and m_OnSpectatorChangedAction therefore fires twice when a new target is
        /// assigned, once in RemoveOldSpectator and once at the end.
        /// </summary>
        private void AssignNewSpectator(TABGPlayerClient foundPlayerToSpectate)
        {
            DisableSpectatorScreen();
            RemoveOldSpectator();

            if (foundPlayerToSpectate == null)
            {
                EnableSpectatorScreen();
                return;
            }

            //Maybe player reference was not set because the object wasnt instantiated yet
            if (foundPlayerToSpectate.PlayerObject == null)
            {
                RespawnPlayer(foundPlayerToSpectate, foundPlayerToSpectate.Health, foundPlayerToSpectate.PlayerPosition, foundPlayerToSpectate.PlayerIndex, 0);
            }

            m_SpectatingPlayer = foundPlayerToSpectate;
            m_SpectatingPlayer.NetworkPlayerHandler.StartSpectating();

            // Sets the static spectating reference that other code reads through
            // Player.spectatingPlayer.
            Player.spectatingPlayer = m_SpectatingPlayer.PlayerObject.GetComponent<Player>();
            AssignAllStreamers assignAllStreamers = FindObjectOfType<AssignAllStreamers>();
            if (assignAllStreamers)
            {
                assignAllStreamers.AssignToStreamer(m_SpectatingPlayer.PlayerHip);
            }

            m_OnSpectatorChangedAction?.Invoke();
        }

        /// <summary>
        /// Will only be received when we're inside the car (passanger)
        /// </summary>
        /// <param name="lookRotation"></param>
        public void SendPassangerUpdate(Vector2 lookRotation, bool ads)
        {
            // Ten bytes: player index, look x and y as 4-byte floats, and the aim flag as one
            // byte; sent unreliably.
            byte[] data = new byte[1 + (2 * 4) + 1];

            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(LocalPlayer.PlayerIndex);
                writer.Write(lookRotation.x);
                writer.Write(lookRotation.y);
                writer.Write(ads);
            }

            var parameters = new Dictionary<byte, object>
            {
                { (byte) ServerParameter.SubOperationCode, (byte) RpcCode.RequestPassiveUpdate},
                { (byte) ServerParameter.Data,  data},
            };

            SendMessageToServer(Client.RpcSendMessageToOthers, parameters, false);
        }

        /// <summary>
        /// Twelve bytes: victim, the EffectType.Num tag, sender index, effect ID, then amount and
        /// duration as floats. All three effect senders use the ProcEffect code, and byte 1 is
        /// where this method and ClientDoMiscEffectVector3 put their EffectType tag.
        /// </summary>
        public void ClientDoMiscEffect(byte victim, byte effectID, float amount, float duration)
        {
            byte[] data = new byte[1 + 1 + 1 + 1 + 4 + 4];

            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(victim);
                writer.Write((byte)EffectType.Num);
                writer.Write(LocalPlayer.PlayerIndex);
                writer.Write(effectID);
                writer.Write(amount);
                writer.Write(duration);
            }

            var parameters = new Dictionary<byte, object>
            {
                { (byte) ServerParameter.SubOperationCode, (byte) RpcCode.ProcEffect},
                { (byte) ServerParameter.Data,  data},
            };

            SendMessageToServer(Client.RpcSendMessageToOthers, parameters, true);
        }

        /// <summary>
        /// Sixteen bytes: victim, the EffectType.Vector3 tag, sender index, effect ID, then the
        /// vector's x, y and z as floats.
        /// </summary>
        public void ClientDoMiscEffectVector3(byte victim, byte effectID, Vector3 vector3)
        {
            byte[] data = new byte[1 + 1 + 1 + 1 + 4 + 4 + 4];

            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(victim);
                writer.Write((byte)EffectType.Vector3);
                writer.Write(LocalPlayer.PlayerIndex);
                writer.Write(effectID);
                writer.Write(vector3.x);
                writer.Write(vector3.y);
                writer.Write(vector3.z);
            }

            var parameters = new Dictionary<byte, object>
            {
                { (byte) ServerParameter.SubOperationCode, (byte) RpcCode.ProcEffect},
                { (byte) ServerParameter.Data,  data},
            };

            SendMessageToServer(Client.RpcSendMessageToOthers, parameters, true);
        }

        /// <summary>
        /// Six bytes: victim, the WeaponEffect value in the same second-byte position used for
        /// EffectType tags, then the range multiplier as a float.
        /// </summary>
        public void ClientDoEffect(byte victim, WeaponEffect w, float rangeMultiplier)
        {

            byte[] data = new byte[1 + 1 + 4];

            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(victim);
                writer.Write((byte)w);
                writer.Write(rangeMultiplier);
            }

            var parameters = new Dictionary<byte, object>
            {
                { (byte) ServerParameter.SubOperationCode, (byte) RpcCode.ProcEffect},
                { (byte) ServerParameter.Data,  data},
            };

            SendMessageToServer(Client.RpcSendMessageToOthers, parameters, true);
        }

        /// <summary>
        /// Adds the Transcended flag to the local state with a bitwise OR, applies it locally, then
        /// broadcasts the full state; flags already set are kept.
        /// </summary>
        public void TranscendToGod()
        {
            var state = LocalPlayer.PlayerState;
            state |= TABGPlayerState.Transcended;
            LocalPlayer.UpdatePlayerState(state);

            SendLocalPlayerState();
        }

        /// <summary>
        /// Same pattern as TranscendToGod but with the Buff flag.
        /// </summary>
        public void RipShitUp()
        {
            var state = LocalPlayer.PlayerState;
            state |= TABGPlayerState.Buff;
            LocalPlayer.UpdatePlayerState(state);

            SendLocalPlayerState();
        }

        /// <summary>
        /// Two bytes: the player index and the state flags; the byte cast keeps only the low 8 bits
        /// of the state value.
        /// </summary>
        private void SendLocalPlayerState()
        {
            var state = LocalPlayer.PlayerState;
            //write data as bytes
            byte[] data = new byte[] { LocalPlayer.PlayerIndex, (byte)state };

            var parameters = new Dictionary<byte, object>
            {
                { (byte) ServerParameter.SubOperationCode, (byte) RpcCode.SendPlayerStateToServer},
                { (byte) ServerParameter.Data, data},
            };

            SendMessageToServer(Client.RpcSendMessageToOthers, parameters, true);
        }

        /// <summary>
        /// Cuts a text to the 127 UTF-16 characters that a one-byte length prefix can count,
        /// without splitting a surrogate pair.
        /// </summary>
        private static string CutToOneByteLength(string text)
        {
            // byte.MaxValue / 2 is 127 in integer division. A 200-char text is cut to 127 chars,
            // or to 126 when char 126 is a high surrogate, so the pair stays whole; 127 chars
            // encode to 254 bytes, which fits a one-byte count.
            if (text.Length > byte.MaxValue / 2)
                text = text.Substring(0, char.IsHighSurrogate(text[byte.MaxValue / 2 - 1]) ? byte.MaxValue / 2 - 1 : byte.MaxValue / 2);
            return text;
        }

        public void SendChatMessage(string text)
        {

            // UTF-16, two bytes per char for most text. The length is sent as a single byte, so
            // texts are cut to 127 characters.
            text = CutToOneByteLength(text);
            // Encoding.Unicode is little-endian UTF-16, so "hi" becomes 4 bytes and the payload
            // [player index][4]["hi" bytes] is 6 bytes long.
            byte[] textBytes = System.Text.Encoding.Unicode.GetBytes(text);
            //write data as bytes
            byte[] data = new byte[2 + textBytes.Length];

            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(LocalPlayer.PlayerIndex);
                writer.Write((byte)textBytes.Length);
                writer.Write(textBytes);

            }

            var parameters = new Dictionary<byte, object>
            {
                { (byte) ServerParameter.SubOperationCode, (byte) RpcCode.SendChatMessage},
                { (byte) ServerParameter.Data,  data},
            };

            SendMessageToServer(Client.RpcSendMessageToOthers, parameters, true);
        }


        /// <summary>
        /// Four bytes: the revive state, local player index, local group index and the friend's
        /// index. Start, Stop and Finished share this layout and differ only in the first byte; a
        /// wider field would overflow the fixed array and throw.
        /// </summary>
        public void StartReviving(byte friendIndex)
        {
            ReviveState state = ReviveState.Start;

            //write data as bytes
            byte[] data = new byte[4];

            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write((byte)state);
                writer.Write(LocalPlayer.PlayerIndex);
                writer.Write(LocalPlayer.GroupIndex);
                writer.Write(friendIndex);
            }

            var parameters = new Dictionary<byte, object>
            {
                { (byte) ServerParameter.SubOperationCode, (byte) RpcCode.SendRevivingState },
                { (byte) ServerParameter.Data,  data},
            };

            SendMessageToServer(Client.RpcSendMessageToOthers, parameters, true);
        }

        /// <summary>
        /// Same four-byte layout as StartReviving, with the Stop state in the first byte.
        /// </summary>
        public void StopReviving(byte friendIndex)
        {
            Debug.Log("Client Stopped Reviving teammate: " + friendIndex);
            ReviveState state = ReviveState.Stop; //write data as bytes
            byte[] data = new byte[4];

            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write((byte)state);
                writer.Write(LocalPlayer.PlayerIndex);
                writer.Write(LocalPlayer.GroupIndex);
                writer.Write(friendIndex);
            }

            var parameters = new Dictionary<byte, object>
            {
                { (byte) ServerParameter.SubOperationCode, (byte) RpcCode.SendRevivingState },
                { (byte) ServerParameter.Data,  data},
            };

            SendMessageToServer(Client.RpcSendMessageToOthers, parameters, true);
        }

        /// <summary>
        /// Same four-byte layout as StartReviving, with the Finished state in the first byte.
        /// </summary>
        public void FinishedReviving(byte friendIndex)
        {
            ReviveState state = ReviveState.Finished; //write data as bytes
            byte[] data = new byte[4];

            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write((byte)state);
                writer.Write(LocalPlayer.PlayerIndex);
                writer.Write(LocalPlayer.GroupIndex);
                writer.Write(friendIndex);
            }
 

            var parameters = new Dictionary<byte, object>
            {
                { (byte) ServerParameter.SubOperationCode, (byte) RpcCode.SendRevivingState },
                { (byte) ServerParameter.Data,  data},
            };

            SendMessageToServer(Client.RpcSendMessageToOthers, parameters, true);
        }

        /// <summary>
        /// Ten bytes, with the part index placed before the car index: player index, part index
        /// byte, 4-byte car index, 4-byte new health.
        /// </summary>
        public void ClientDamageCar(int carIndex, byte carPartIndex, float newHealth)
        {
            //write data as bytes
            byte[] data = new byte[1 + 1 + 4 + 4];

            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(LocalPlayer.PlayerIndex);
                writer.Write(carPartIndex);
                writer.Write(carIndex);
                writer.Write(newHealth);
            }

            var parameters = new Dictionary<byte, object>
            {
                { (byte) ServerParameter.SubOperationCode, (byte) RpcCode.RequestCarDamage },
                { (byte) ServerParameter.Data,  data},
            };

            SendMessageToServer(Client.RpcSendMessageToOthers, parameters, true);
        }

        /// <summary>
        /// Twenty-seven bytes under the RequestPing code: player index, the Request action byte,
        /// position and normal as three floats each, then the marker type byte.
        /// </summary>
        public void ClientAddMarker(Vector3 position, Vector3 normal,
            MarkerType t = MarkerType.Marker)
        {
            //write data as bytes
            byte b = (byte)MarkerAction.Request;
            byte[] data = new byte[1 + 1 + (3 * 4) + (3 * 4) + 1];

            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(LocalPlayer.PlayerIndex);
                writer.Write(b);
                writer.Write(position.x);
                writer.Write(position.y);
                writer.Write(position.z);
                writer.Write(normal.x);
                writer.Write(normal.y);
                writer.Write(normal.z);
                writer.Write((byte) t);
            }

            var parameters = new Dictionary<byte, object>
            {
                { (byte) ServerParameter.SubOperationCode, (byte) RpcCode.RequestPing },
                { (byte) ServerParameter.Data,  data},
            };

            SendMessageToServer(Client.RpcSendMessageToOthers, parameters, true);
        }
        /// <summary>
        /// Two bytes under the same RequestPing code as ClientAddMarker; only the action byte,
        /// Remove here, separates the two messages.
        /// </summary>
        public void ClientRemoveMarker()
        {
            //write data as bytes
            byte b = (byte)MarkerAction.Remove;
            byte[] data = new byte[1 + 1];

            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(LocalPlayer.PlayerIndex);
                writer.Write(b);
            }

            var parameters = new Dictionary<byte, object>
            {
                { (byte) ServerParameter.SubOperationCode, (byte) RpcCode.RequestPing },
                { (byte) ServerParameter.Data,  data},
            };

            SendMessageToServer(Client.RpcSendMessageToOthers, parameters, true);
        }


        /// <summary>
        /// Sends temporary position where the car is moving to
        /// </summary>
        /// <param name="carPos"></param>
        /// <param name="carRot"></param>
        /// <param name="carIndex"></param>
        public void SendCarTempUpdate(Vector3 carPos, Quaternion carRot, int carIndex)
        {
            // The array is sized from the compressed rotation's actual length, so its size follows
            // whatever the helper returns. The layout is player index, position floats, compressed
            // rotation, then the 4-byte car index, sent unreliably.
            byte[] rotColumn = NetworkOptimizationHelper.OptimizeQuaternion(carRot);
            //write data as bytes
            byte[] data = new byte[1 + 3 * 4 + rotColumn.Length + 4];

            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(LocalPlayer.PlayerIndex);
                writer.Write(carPos.x);
                writer.Write(carPos.y);
                writer.Write(carPos.z);
                writer.Write(rotColumn);
                writer.Write(carIndex);

            }

            var parameters = new Dictionary<byte, object>
            {
                { (byte) ServerParameter.SubOperationCode, (byte) RpcCode.ReceiveCarUpdateTemp },
                { (byte) ServerParameter.Data,  data},
            };

            SendMessageToServer(Client.RpcSendMessageToOthers, parameters,false);
        }


        /// <summary>
        /// Unlike SendCarTempUpdate this payload carries no car index: player index, position
        /// floats, compressed rotation, compressed input direction and a state byte, sent
        /// unreliably.
        /// </summary>
        public void SendCarUpdate(Vector3 carPos, Quaternion carRot,  Vector3 carInput, CarDrivingState state)
        {
           
          
                byte[] rotColumn = NetworkOptimizationHelper.OptimizeQuaternion(carRot);
                byte[] direction = NetworkOptimizationHelper.OptimizeDirection(carInput);

                //write data as bytes
                byte[] data = new byte[1 + 3 * 4 + rotColumn.Length + direction.Length + 1];

                using (MemoryStream stream = new MemoryStream(data))
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    writer.Write(LocalPlayer.PlayerIndex);
                    writer.Write(carPos.x);
                    writer.Write(carPos.y);
                    writer.Write(carPos.z);
                    writer.Write(rotColumn);
                    writer.Write(direction);
                    writer.Write((byte)state);
                }

                var parameters = new Dictionary<byte, object>
                {
                    { (byte) ServerParameter.SubOperationCode, (byte) RpcCode.ReceiveCarUpdate },
                    { (byte) ServerParameter.Data,  data},
                };

                SendMessageToServer(Client.RpcSendMessageToOthers, parameters, false);
        }

        public void ClientChangedWeapon(short w1, short w2, short w3, short w4, short w5,
            short throwable, byte slotFlag, short[] allAttachments)
        {
            //write data as bytes
            byte attachmentCount = (byte)(allAttachments.Length);
            // Fifteen fixed bytes plus two per attachment; for example 3 attachments give 21
            // bytes. The throwable is written last, after the attachment list, even though it
            // comes before slotFlag in the parameters.
            byte[] data = new byte[1 + 1 + 2 + 2 + 2 + 2 + 2 + 2 + 1 + 2 * attachmentCount];

            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(LocalPlayer.PlayerIndex);
                writer.Write(slotFlag);
                writer.Write(w1);
                writer.Write(w2);
                writer.Write(w3);
                writer.Write(w4);
                writer.Write(w5);
                writer.Write(attachmentCount);

                for (int i = 0; i < attachmentCount; i++)
                {
                    writer.Write(allAttachments[i]);
                }

                writer.Write(throwable);
                
            }

            var parameters = new Dictionary<byte, object>
            {
                { (byte) ServerParameter.SubOperationCode, (byte) RpcCode.SendEquippedItem },
                { (byte) ServerParameter.Data,  data},
            };

            SendMessageToServer(Client.RpcSendMessageToOthers, parameters, true);
        }

        /// <summary>
        /// Six fixed bytes (player index, mode, 4-byte ammo type) plus any extra data; null extra
        /// data is treated as empty.
        /// </summary>
        public void SendPlayerFireUpdate(FiringMode mode, int ammoType, byte[] extraData = null)
        {
            if (extraData == null) extraData = new byte[0];

            //write data as bytes
            byte[] data = new byte[1 + 1 + 4 + extraData.Length];

            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(LocalPlayer.PlayerIndex);
                writer.Write((byte)mode);
                writer.Write(ammoType);
                if(extraData.Length != 0) writer.Write(extraData);
            }

            var parameters = new Dictionary<byte, object>
            {
                { (byte) ServerParameter.SubOperationCode, (byte) RpcCode.PlayerFiringLogic },
                { (byte) ServerParameter.Data,  data},
            };

            SendMessageToServer(Client.RpcSendMessageToOthers, parameters, true);
        }

        

        /// <summary>
        /// Twenty-three fixed bytes plus the compressed direction: player index, three position
        /// floats, two rotation floats, the aim flag, the direction bytes and the movement flags,
        /// sent unreliably.
        /// </summary>
        public void SendPlayerUpdate(Vector3 pos, Vector2 rot, Vector3 movementDir, byte movementFlags, bool ads)
        {
            byte[] dir = NetworkOptimizationHelper.OptimizeDirection(movementDir);

            //write data as bytes
            byte[] data = new byte[1 + 3 * 4 + 4 + 4 + 1 + dir.Length + 1];

            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(LocalPlayer.PlayerIndex);
                writer.Write(pos.x);
                writer.Write(pos.y);
                writer.Write(pos.z);
                writer.Write(rot.x);
                writer.Write(rot.y);
                writer.Write(ads);
                writer.Write(dir);
                writer.Write(movementFlags);
            }

            var parameters = new Dictionary<byte, object>
            {
                { (byte) ServerParameter.SubOperationCode, (byte) RpcCode.ReceivePlayerUpdate },
                { (byte) ServerParameter.Data,  data},
            };

            SendMessageToServer(Client.RpcSendMessageToOthers, parameters, false);
        }

        /// <summary>
        /// Five bytes plus four per item: player index, a 4-byte count, then each gear value as an
        /// int; an empty array sends just the first five bytes.
        /// </summary>
        public void ClientChangeGear(int[] gear)
        {
            int gearCount = gear.Length;
            byte[] data = new byte[(gearCount * 4) + 4 + 1];

            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(LocalPlayer.PlayerIndex);
                writer.Write(gearCount);
                for (int i = 0; i < gearCount; i++)
                {
                    writer.Write(gear[i]);
                }
            }

            var parameters = new Dictionary<byte, object>
            {
                { (byte) ServerParameter.SubOperationCode, (byte) RpcCode.SendNewGear },
                { (byte) ServerParameter.Data,  data},
            };


            SendMessageToServer(Client.RpcSendMessageToOthers, parameters, true);
        }

        /// <summary>
        /// Five bytes: player index, then the heal item index as a 4-byte int; the dictionary is
        /// keyed, so the order of its entries does not matter.
        /// </summary>
        public void ClientRequestHeal(int healItemIndex)
        {
            Debug.Log("Requesting healing...");
            byte[] data = new byte[1 + 4];

            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(LocalPlayer.PlayerIndex);
                writer.Write(healItemIndex);
            }

            var parameters = new Dictionary<byte, object>
            {
                { (byte) ServerParameter.Data,  data},
                { (byte) ServerParameter.SubOperationCode, (byte) RpcCode.SendHealthPickup },
            };

            SendMessageToServer(Client.RpcSendMessageToOthers, parameters, true);
        }
        #endregion
    }
}
