/*
 * Decodes binary server events and applies them to the client's shared player, team, car, weapon
 * and marker state. Most handlers read parameter 17 of the EventData with a BinaryReader in a
 * fixed field order, so each read sequence must match the order the server writes. Players are
 * looked up through FindAlivePlayer or FindPlayer, often with LocalPlayer matched by index as a
 * fallback. Handlers then move players between m_AlivePlayers and m_DeadPlayers, invoke UI
 * callbacks such as m_OnKillAction and m_OnKillFeedAction, and record kills and deaths in
 * ResultsStats. A weapon pickup takes its object from m_Weapons when the gun is tracked and
 * otherwise instantiates a temporary one from m_LootDatabase.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ExitGames.Client.Photon;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Landfall.Network
{
	public partial class PhotonServerHandler : MonoBehaviour
	{
		//Events
		public void HandlePlayerDead(EventData data)
		{
			// The payload is read in this order: dead index, killer index, spectate target index,
			// a length-prefixed UTF-16 username, a 32-bit weapon type and a ring-death flag. The
			// local player's own death drives the death messages and the spectating setup. Every
			// death then updates the player lists, kill feed, kill counts and Brawl team scores.
			byte playerIndex;
			byte killerPlayerIndex;
			byte spectatingIndex;
			string username;
			int weaponType;
			bool ringDeath;
			byte[] bytes = (byte[])data.Parameters[17];
			using (MemoryStream memoryStream = new MemoryStream(bytes))
			{
				using (BinaryReader binaryReader = new BinaryReader(memoryStream))
				{
                    playerIndex = binaryReader.ReadByte();
                    killerPlayerIndex = binaryReader.ReadByte();
                    spectatingIndex = binaryReader.ReadByte();
                    byte usernameLength = binaryReader.ReadByte();
                    // The length byte counts bytes, not characters. Encoding.Unicode uses two
                    // bytes per character, so a name such as Bob arrives with length 6, and at
                    // most 127 characters fit.
                    username = Encoding.Unicode.GetString(binaryReader.ReadBytes(usernameLength));
                    weaponType = binaryReader.ReadInt32();
                    ringDeath = binaryReader.ReadBoolean();
               }
			}
            // The dead player is looked up only among the living, so a repeated event for someone
            // already dead yields null and skips the list updates below. The killer may be alive
            // or dead.
            TABGPlayerClient playerDead = FindAlivePlayer(playerIndex);
            TABGPlayerClient playerKiller = FindPlayer(killerPlayerIndex);
            // IsSpectating is sampled before this death is applied. The kill credit further down
            // therefore goes to the spectated player only if the local player was already
            // spectating when the event arrived.
            bool spectating = this.IsSpectating;
            if (playerIndex == LocalPlayer.PlayerIndex)
            {
                if (ringDeath)
                {
                    Debug.Log("Got Ring Death from Server!");
                }
                else
                {
                    // With no known killer the name falls back to "Player", and the death is
                    // recorded with no SteamID or gear data.
                    string killerName = ((playerKiller != null) ? playerKiller.PlayerName : "Player");
                    if (playerKiller != null)
                    {
                        if (playerKiller.PlayerIndex == LocalPlayer.PlayerIndex)
                        {
                            this.m_OnKillAction("<color=red> YOU COMMITTED SUICIDE </color>", -1);
                        }
                        else if (playerKiller.GroupIndex == LocalPlayer.GroupIndex)
                        {
                            this.m_OnKillAction("<color=red> YOU WERE TEAM KILLED BY </color>" + killerName, -1);
                        }
                        else
                        {
                            this.m_OnKillAction("YOU WERE KILLED BY " + killerName, -1);
                        }
                        ResultsStats.AddDeath(new ResultsStats.KillInformation(killerName, playerKiller.SteamID, playerKiller.GearData, weaponType));
                    }
                    else
                    {
                        this.m_OnKillAction("YOU WERE KILLED BY " + killerName, -1);
                        ResultsStats.AddDeath(new ResultsStats.KillInformation(killerName, null, null, weaponType));
                    }
                }
                // A value of 255 leaves spectating untouched. A value of 254 schedules, after 6
                // seconds, destruction of the local player object and enabling of the BossParent
                // found in the scene. Any other value is a player index: it becomes
                // m_SpectatingPlayer at once, and AssignNewSpectator runs after 4 seconds.
                if (spectatingIndex != byte.MaxValue)
                {
                    if (spectatingIndex == byte.MaxValue - 1)
                    {
                        System.Action onUnlocked = delegate()
                        {
                            Object.Destroy(LocalPlayer.PlayerObject);
                            Object.FindObjectOfType<BossParent>().EnableBoss();
                        };
                        base.StartCoroutine(this.WaitThen(6f, onUnlocked));
                    }
                    else
                    {
                        this.m_SpectatingPlayer = this.FindAlivePlayer(spectatingIndex);
                        System.Action onUnlocked2 = delegate()
                        {
                            this.AssignNewSpectator(spectatingIndex);
                        };
                        base.StartCoroutine(this.WaitThen(4f, onUnlocked2));
                        Debug.LogError("Local player died but is assigned a spectator: " + spectatingIndex.ToString());
                    }
                }
            }
            // Each step of the death (Kill, Die on the network handler, and the move from
            // m_AlivePlayers to m_DeadPlayers) is guarded, so the dead list holds each player at
            // most once.
            if (playerDead != null)
            {
                playerDead.Kill();
                if (playerDead.NetworkPlayerHandler != null)
                {
                    playerDead.NetworkPlayerHandler.Die();
                }
                if (this.m_AlivePlayers.Contains(playerDead))
                {
                    this.m_AlivePlayers.Remove(playerDead);
                }
                if (!this.m_DeadPlayers.Contains(playerDead))
                {
                    this.m_DeadPlayers.Add(playerDead);
                }
            }
            // Both killer and victim may be null when passed to the kill feed.
            if (this.m_OnKillFeedAction != null)
            {
                this.m_OnKillFeedAction(playerKiller, playerDead, weaponType);
            }
            if (this.m_OnPlayersUpdatedAction != null)
            {
                this.m_OnPlayersUpdatedAction();
            }
            // A killer index of 255 gets no kill handling. Kills are judged against the spectated
            // player while spectating, so the watched player's kills are counted and announced.
            if (killerPlayerIndex != byte.MaxValue)
            {
                TABGPlayerClient tabgplayerClient = this.LocalPlayer;
                if (spectating)
                {
                    tabgplayerClient = this.m_SpectatingPlayer;
                }
                if (killerPlayerIndex == tabgplayerClient.PlayerIndex)
                {
                    // A death of the local player itself never earns a kill, even when the killer
                    // index matches.
                    if (playerIndex != this.LocalPlayer.PlayerIndex)
                    {
                        // A victim not found among the living still counts as a kill, credited
                        // under the username from the payload.
                        if (playerDead == null)
                        {
                            tabgplayerClient.AddKill();
                            ResultsStats.AddKill(new ResultsStats.KillInformation(username, null, null, weaponType));
                            this.m_OnKillAction("YOU KILLED " + username, (int)tabgplayerClient.NumberOfKills);
                        }
                        else if (playerDead.GroupIndex != this.LocalPlayer.GroupIndex)
                        {
                            ResultsStats.AddKill(new ResultsStats.KillInformation(username, playerDead.SteamID, playerDead.GearData, weaponType));
                            tabgplayerClient.AddKill();
                            this.m_OnKillAction("YOU KILLED " + username, (int)tabgplayerClient.NumberOfKills);
                        }
                        else
                        {
                            // A teammate kill only shows a message with the current kill count; it
                            // adds no kill and no stats entry.
                            this.m_OnKillAction("YOU TEAMKILLED " + username, (int)tabgplayerClient.NumberOfKills);
                        }
                    }
                }
                else if (playerKiller != null && playerDead != null && playerDead.GroupIndex != playerKiller.GroupIndex)
                {
                    playerKiller.AddKill();
                }
            }

            // In Brawl this branch needs the dead player to be found; a same-team death or one
            // with no player killer costs the team a point but gives no team a kill.
            if (CurrentGameMode == GameMode.Brawl && playerDead != null)
            {
                if (playerKiller == null || playerKiller.GroupIndex == playerDead.GroupIndex)
                {
                    this.m_TeamsAlive.GetTeamWithIndex(playerDead.GroupIndex).AddDeath();
                }
                else
                {
                    // For example, a group 2 player killing a group 1 player adds a death to team
                    // 1 and a kill to team 2.
                    this.m_TeamsAlive.GetTeamWithIndex(playerDead.GroupIndex).AddDeath();
                    this.m_TeamsAlive.GetTeamWithIndex(playerKiller.GroupIndex).AddKill();
                }
            }
            // The team score callback fires for every death, whether or not the mode is Brawl.
            if (this.m_OnTeamScoresChangedAction != null)
            {
                this.m_OnTeamScoresChangedAction();
            }
		}

		//Events
		public void HandleTeamDead(EventData data)
		{
			// The payload is a team index, a final standing, then a count byte followed by that
			// many pairs of player index and killer index. Credit is given only for players of
			// other teams killed by the local player. It uses the local player's current
			// WeaponType, since the payload carries no weapon.
			byte teamIndex;
			byte standing;
			byte[] bytes = (byte[])data.Parameters[17];
			using (MemoryStream memoryStream = new MemoryStream(bytes))
			{
				using (BinaryReader binaryReader = new BinaryReader(memoryStream))
				{
					teamIndex = binaryReader.ReadByte();
                    standing = binaryReader.ReadByte();
                    byte numberOfPlayers = binaryReader.ReadByte();
                    for (int i = 0; i < (int)numberOfPlayers; i++)
                    {
                        byte loopPlayerIndex = binaryReader.ReadByte();
                        byte killerPlayer = binaryReader.ReadByte();
                        // The pair is read even for the local team, so the stream stays aligned;
                        // only the credit is skipped.
                        if (teamIndex != this.LocalPlayer.GroupIndex)
                        {
                            TABGPlayerClient tabgplayerClient = this.FindAlivePlayer(loopPlayerIndex);
                            if (killerPlayer == this.LocalPlayer.PlayerIndex)
                            {
                                string text = "SOMEONE";

                                if (tabgplayerClient != null)
                                {
                                    text = tabgplayerClient.PlayerName;
                                }

                                ResultsStats.AddKill(new ResultsStats.KillInformation(text,
                                    tabgplayerClient?.SteamID, tabgplayerClient?.GearData, this.LocalPlayer.WeaponType));

                                this.LocalPlayer.AddKill();
                                this.m_OnKillAction("YOU KILLED " + text, (int)this.LocalPlayer.NumberOfKills);
                            }
                        }
                    }
				}
			}
			Debug.Log("Handling Team Dead! " + teamIndex.ToString() + " Local PLayer Team Index: " + this.LocalPlayer.GroupIndex.ToString());
			// The team's members are collected after the pair loop, then each one is killed and
			// removed. The team itself is removed last.
			List<TABGPlayerClient> list = this.FindGroup(teamIndex, false);
			int count = list.Count;
			// GameEnded is set before the members are removed, and only when the eliminated team
			// is the local player's.
			if (teamIndex == this.LocalPlayer.GroupIndex)
			{
				this.GameEnded = true;
			}

			for (int i = 0; i < count; i++)
			{
				NetworkPlayer networkPlayerHandler = list[i].NetworkPlayerHandler;
				if (networkPlayerHandler != null)
				{
					networkPlayerHandler.Die();
				}
				list[i].Kill();
				this.RemovePlayer(list[i], false);
			}

			this.RemoveTeam(teamIndex);
			// Other teams stop here. For the local team, the lockout screen plays if the player is
			// spectating, and GivePlacement receives the standing with 255 as its second argument.
			if (teamIndex != this.LocalPlayer.GroupIndex)
			{
				return;
			}

			if (this.IsSpectating)
			{
				InventoryUI.PlayLockoutScreen(UILockedOutScreen.LockedDoorMode.Death, 2f);
			}

			this.GivePlacement(standing, byte.MaxValue);
		}

		public void HandleMarkerRecieved(EventData data)
		{
			// markerType starts as Marker and is overwritten only by an Add event.
			MarkerType markerType = MarkerType.Marker;
			byte[] bytes = (byte[])data.Parameters[17];
			using (MemoryStream memoryStream = new MemoryStream(bytes))
			{
				using (BinaryReader binaryReader = new BinaryReader(memoryStream))
				{
					// Markers are accepted only from a living teammate other than the local
					// player. Otherwise the handler returns before the action byte is read.
					byte playerIndex = binaryReader.ReadByte();
					TABGPlayerClient tabgplayerClient = this.FindAlivePlayer(playerIndex);
					if (tabgplayerClient == null)
					{
						return;
					}

					if (tabgplayerClient.GroupIndex != this.LocalPlayer.GroupIndex)
					{
						return;
					}

					if (tabgplayerClient == this.LocalPlayer)
					{
						return;
					}

					// An Add carries two vectors of three floats each (position, then direction)
					// followed by a type byte. A Remove carries nothing more and clears the marker
					// by the sender's PlayerTeamIndex.
					MarkerActionType markerActionType = (MarkerActionType)binaryReader.ReadByte();
					if (markerActionType == MarkerActionType.Add)
					{
						Vector3 markerPosition;
						markerPosition.x = binaryReader.ReadSingle();
						markerPosition.y = binaryReader.ReadSingle();
						markerPosition.z = binaryReader.ReadSingle();
						Vector3 markerDirection;
						markerDirection.x = binaryReader.ReadSingle();
						markerDirection.y = binaryReader.ReadSingle();
						markerDirection.z = binaryReader.ReadSingle();
						markerType = (MarkerType)binaryReader.ReadByte();
						this.m_GameHandler.OnMarkerAdded(tabgplayerClient, markerPosition, markerDirection, markerType);
						return;
					}

					if (markerActionType == MarkerActionType.Remove)
					{
						this.m_GameHandler.OnMarkerRemoved(tabgplayerClient.PlayerTeamIndex);
					}
				}
			}
		}

		public void HandlePingRecieved(EventData data)
		{
			// Ping uses parameter 18 instead, and reads its first four bytes as a 32-bit integer.
			PingHandler.PingMessageRecieved(BitConverter.ToInt32((byte[])data.Parameters[18], 0));
		}

		public void HandleSeatAccept(EventData data)
		{
			// The payload is a player index, a 32-bit car index, a 32-bit seat index and an action
			// byte. For GetIn it is followed by a position and a compressed rotation.
			byte[] bytes = (byte[])data.Parameters[17];
			int carIndex;
			byte playerIndex;
			int seatingIndex;
			SeatAction seatAction;
			Vector3 seatPosition = default(Vector3);
			Quaternion seatRotation = default(Quaternion);
			using (MemoryStream memoryStream = new MemoryStream(bytes))
			{
				using (BinaryReader binaryReader = new BinaryReader(memoryStream))
				{
					playerIndex = binaryReader.ReadByte();
					carIndex = binaryReader.ReadInt32();
					seatingIndex = binaryReader.ReadInt32();
					seatAction = (SeatAction)binaryReader.ReadByte();
					// Position and rotation are only present for GetIn; for other actions the reads
					// stop here and both stay at their default values.
					if (seatAction == SeatAction.GetIn)
					{
						seatPosition.x = binaryReader.ReadSingle();
						seatPosition.y = binaryReader.ReadSingle();
						seatPosition.z = binaryReader.ReadSingle();
						byte rotationIndex = binaryReader.ReadByte();
						// A rotation index below 4 comes with six more bytes for
						// ConstructQuaternion. An index of 4 or above builds the rotation from the
						// index alone, and no further bytes are read.
						if (rotationIndex < 4)
						{
							seatRotation = NetworkOptimizationHelper.ConstructQuaternion(rotationIndex, binaryReader.ReadBytes(6));
						}
						else
						{
							seatRotation = NetworkOptimizationHelper.ConstructQuaternion(rotationIndex);
						}
					}
				}
			}

			TABGPlayerClient tabgplayerClient = this.FindAlivePlayer(playerIndex);

			// An unknown car index is logged and the event is dropped.
			TABGCarClient tabgcarClient = this.m_Cars.Find((TABGCarClient c) => c.CarIndex == carIndex);
			if (tabgcarClient == null)
			{
				Debug.LogError("Cannot find car with index: " + carIndex.ToString());
				return;
			}

			// A car entry with no scene object is rebuilt with RespawnVisualCar before the seat
			// lookup, so the car reference can be used further down.
			if(tabgcarClient.CarReference == null) {
				Debug.LogError("Seat Accept but Car Is Null, Respawning Car...");
				this.RespawnVisualCar(tabgcarClient);
			}

			TABGClientSeat tabgclientSeat = tabgcarClient.FindSeat(seatingIndex);

			// A missing player is only logged; all player handling below is then skipped.
			if (tabgplayerClient == null)
			{
				Debug.LogError("Cannot find Player: " + playerIndex.ToString());
			}

			// A missing seat aborts only GetIn. Other actions continue with a null seat, which
			// reaches Sit through the null-conditional.
			if (tabgclientSeat == null)
			{
				Debug.LogError("Cannot find Seat with index: " + seatingIndex.ToString());
				if (seatAction == SeatAction.GetIn)
				{
					return;
				}
			}

			if (tabgplayerClient != null)
			{
				// A player with no object is respawned at the seat position, which is the default
				// zero vector for non-GetIn actions.
				if (tabgplayerClient.PlayerObject == null) {
					Debug.LogError("Seat Command, PLayer is null, respawning player: ");
                    this.RespawnPlayer(tabgplayerClient, tabgplayerClient.Health, seatPosition, tabgplayerClient.PlayerIndex, 0f);
				}

				if (seatAction == SeatAction.GetIn)
				{
					// Only a local player taking the driver seat drives the car locally.
					if (tabgplayerClient == this.LocalPlayer && tabgclientSeat.DriverSeat)
					{
						tabgcarClient.CarReference.LocalDrive();
					}

					tabgplayerClient.UpdateDrivingState(tabgclientSeat.DriverSeat, tabgcarClient);
				}
				else
				{
					if (seatAction == SeatAction.GetOut)
					{
						tabgplayerClient.UpdateDrivingState(false, null);
						if (tabgplayerClient == this.LocalPlayer)
						{
							// After the local player gets out, the car gets a temporary local
							// owner for 5 seconds.
							tabgcarClient.CarReference.AssignLocalTemporaryOwner(this, 5f);
						}
					}
				}

				// Sit receives the seat, action, position and rotation for every action kind,
				// including GetOut.
				NetworkPlayer networkPlayerHandler = tabgplayerClient.NetworkPlayerHandler;
				if (networkPlayerHandler != null)
				{
					networkPlayerHandler.Sit(tabgclientSeat?.SeatReference, seatAction, seatPosition, seatRotation);
					return;
				}
				Debug.LogError("Cant find NetworkPlayer that wants to sit!!!");
			}
		}

		public void HandleServerShutDown()
		{
			this.Disconnect(false);
		}

		public void RoundOver(RoundOverCause roundOverCause)
		{
			// Only a planted bomb is handled. The explosion prefab spawns at its position just for
			// BombExploded, and the bomb object is destroyed for every cause.
			if (this.m_PlantedBomb != null)
			{
				if (roundOverCause == RoundOverCause.BombExploded)
				{
					Object.Instantiate<GameObject>(this.m_BombExplosion, this.m_PlantedBomb.transform.position, Quaternion.identity);
				}

				Object.Destroy(this.m_PlantedBomb);
			}
		}

		public void HandleServerRestart(EventData data)
		{
			// Resets the round. It removes the ring, moves every dead player back into
			// m_AlivePlayers, respawns everyone with 100 health at one fixed position, clears kill
			// counts and calls Restart on m_GameHandler.
			TheRing theRing = Object.FindObjectOfType<TheRing>();
			if (theRing != null)
			{
				Object.Destroy(theRing.gameObject);
			}
			Debug.Log("SERVER RESTART!");
			byte[] payload = (byte[])data.Parameters[17];
			// Iterating backwards lets RemoveAt run during the loop without skipping entries.
			for (int i = m_DeadPlayers.Count - 1; i >= 0; i--)
			{
				m_AlivePlayers.Add(m_DeadPlayers[i]);
				m_DeadPlayers.RemoveAt(i);
			}
			foreach (TABGPlayerClient item in m_AlivePlayers)
			{
				// The local player's old object is destroyed before RespawnLocalPlayer creates a
				// new one. Remote players are reset with Respawn before RespawnPlayer builds their
				// body.
				if (item == LocalPlayer)
				{
					if (LocalPlayer.PlayerObject != null)
					{
						Object.Destroy(LocalPlayer.PlayerObject);
					}
					RespawnLocalPlayer(100f, new Vector3(212f, 150f, -45f), LocalPlayer.PlayerIndex, 0f);
				}
				else
				{
					item.Respawn();
					RespawnPlayer(item, 100f, new Vector3(212f, 150f, -45f), item.PlayerIndex, 0f);
				}
				item.ResetKills();
			}
			m_GameHandler.Restart();
		}

		public void HandleAllWeapons(EventData data)
		{
			// Existing pickups are destroyed and m_Weapons is replaced before the payload is read.
			// Each record is a 32-bit value that is read and discarded, a 32-bit loot type and
			// three position floats. The records are only logged here.
			ClearWeapons();
			byte[] bytes = (byte[])data.Parameters[17];
			using (MemoryStream memoryStream = new MemoryStream(bytes))
			{
				using (BinaryReader binaryReader = new BinaryReader(memoryStream))
				{
					int weaponCount = binaryReader.ReadInt32();
					for (int i = 0; i < weaponCount; i++)
					{
                        binaryReader.ReadInt32();
                        int lootType = binaryReader.ReadInt32();
                        Vector3 pos;
                        pos.x = binaryReader.ReadSingle();
                        pos.y = binaryReader.ReadSingle();
                        pos.z = binaryReader.ReadSingle();
                        Debug.Log(i + " Loot: " + lootType + " : " + pos);
                    }
				}
			}
		}

		private void EnableSpectatorScreen()
		{
			// The Unity object check keeps at most one spectator screen instance alive.
			if (!this.m_SpawnedSpectatorScreen)
			{
				this.m_SpawnedSpectatorScreen = Object.Instantiate<GameObject>(this.m_SpectatorScreen, Vector3.zero, Quaternion.identity);
			}
		}

		private void DisableSpectatorScreen()
		{
			if (this.m_SpawnedSpectatorScreen)
			{
				Object.Destroy(this.m_SpawnedSpectatorScreen);
			}
		}

		private void ClearWeapons()
		{
			// Pickup objects that still exist are destroyed, then the list is replaced with a new
			// empty one.
			foreach (NetworkGun networkGun in this.m_Weapons)
			{
				if (networkGun.PickUpGun != null)
				{
					Object.Destroy(networkGun.PickUpGun.gameObject);
				}
			}

			this.m_Weapons = new List<NetworkGun>();
		}

		public void HandleAllPlayersAirplaneDrop(EventData data)
		{
			// A single drop position is read and applied to every living player who has not
			// dropped yet. HasDropped keeps a repeated event from dropping anyone twice.
			Vector3 dropPosition;
			byte[] bytes = (byte[])data.Parameters[17];
			using (MemoryStream memoryStream = new MemoryStream(bytes))
			{
				using (BinaryReader binaryReader = new BinaryReader(memoryStream))
				{
					dropPosition.x = binaryReader.ReadSingle();
					dropPosition.y = binaryReader.ReadSingle();
					dropPosition.z = binaryReader.ReadSingle();
				}
			}

			foreach (TABGPlayerClient tabgplayerClient in this.m_AlivePlayers)
			{
				if (tabgplayerClient != null && !tabgplayerClient.HasDropped)
				{
					tabgplayerClient.Dropped();
					// The local player leaves the plane: its network handler is opened, skydiving
					// is enabled and all weapons are activated. Remote players are moved and
					// respawned at the drop position with 100 health, and then skydiving is
					// enabled.
					if (tabgplayerClient == this.LocalPlayer)
					{
						this.m_SpawnedPlane.ClientDropped();
						this.LocalPlayer.NetworkPlayerHandler.OpenNetwork();
						this.LocalPlayer.PlayerObject.GetComponent<Skydiving>().enabled = true;
						this.ActivateAllWeapons();
					}
					else
					{
						tabgplayerClient.UpdatePosition(dropPosition);
						this.RespawnPlayer(tabgplayerClient, 100f, dropPosition, tabgplayerClient.PlayerIndex, 0f);
						tabgplayerClient.PlayerObject.GetComponent<Skydiving>().enabled = true;
					}
				}
			}
		}

		public void HandlePlayerAirplaneDrop(EventData data)
		{
			// The payload is the player index, a drop position and a launch direction, each vector
			// as three floats.
			byte playerIndex;
			Vector3 dropPosition;
			Vector3 direction;
			using (MemoryStream memoryStream = new MemoryStream((byte[])data.Parameters[17]))
			{
				using (BinaryReader binaryReader = new BinaryReader(memoryStream))
				{
					playerIndex = binaryReader.ReadByte();
					dropPosition.x = binaryReader.ReadSingle();
					dropPosition.y = binaryReader.ReadSingle();
					dropPosition.z = binaryReader.ReadSingle();
					direction.x = binaryReader.ReadSingle();
					direction.y = binaryReader.ReadSingle();
					direction.z = binaryReader.ReadSingle();
				}
			}

			TABGPlayerClient tabgplayerClient = this.FindAlivePlayer(playerIndex);
			// The local player may be missing from the alive list, so it is matched by index; any
			// other unknown index is dropped.
			if (tabgplayerClient == null && playerIndex == this.LocalPlayer.PlayerIndex)
			{
				tabgplayerClient = this.LocalPlayer;
			}
			if (tabgplayerClient == null)
			{
				return;
			}

			// HasDropped makes duplicate drop events for the same player return early.
			if (tabgplayerClient.HasDropped)
			{
				return;
			}

			tabgplayerClient.Dropped();
			if (tabgplayerClient == this.LocalPlayer)
			{
				this.m_SpawnedPlane.ClientDropped();
				this.LocalPlayer.NetworkPlayerHandler.OpenNetwork();
				this.LocalPlayer.PlayerObject.GetComponent<Skydiving>().enabled = true;
				this.ActivateAllWeapons();
				return;
			}

			// Other players' drops are reported to the plane together with whether they share the
			// local team. Only drops within 300 units of the local player's hip get a body
			// respawned and launched along the read direction. Farther drops only mark the player
			// as dropped.
			bool sameTeam = tabgplayerClient.GroupIndex == this.LocalPlayer.GroupIndex;
			this.m_SpawnedPlane.RemoteClientDropped(sameTeam);
			if (Vector3.Distance(dropPosition, this.LocalPlayer.PlayerHip.position) < 300f)
			{
				this.RespawnPlayer(tabgplayerClient, 100f, dropPosition, playerIndex, 0f);
				Skydiving skydiving = tabgplayerClient.PlayerObject.GetComponent<Skydiving>();
				skydiving.enabled = true;
				skydiving.Launch(direction);
			}
		}

		public void HandleGameStateChange(EventData data)
		{
			// The raw payload is handed to m_GameHandler without being parsed here.
			byte[] bytes = (byte[])data.Parameters[17];
			this.m_GameHandler.GameStateChanged(bytes);
		}

		public void HandleRecievedAccountIDs(EventData data) {
			byte[] bytes = (byte[])data.Parameters[17];
			using (MemoryStream memoryStream = new MemoryStream(bytes))
			{
				using (BinaryReader binaryReader = new BinaryReader(memoryStream))
				{
					// The payload is a count byte, then for each player: an index, a 64-bit Steam
					// ID turned into its decimal string, and a length-prefixed UTF-16 PlayFab ID
					// whose length counts bytes.
					byte numberOfPlayers = binaryReader.ReadByte();
					for (int i = 0; i < (int)numberOfPlayers; i++)
					{
						byte playerIndex = binaryReader.ReadByte();
						string steamId = binaryReader.ReadUInt64().ToString();
						byte playFabIdLength = binaryReader.ReadByte();
						String playFabId = Encoding.Unicode.GetString(binaryReader.ReadBytes(playFabIdLength));
						// If FindPlayer returns null, the local player is matched by index as a
						// fallback. Other unknown indices are skipped after their bytes have been
						// read.
						TABGPlayerClient tabgplayerClient = this.FindPlayer(playerIndex);
						if (tabgplayerClient != null)
						{
							tabgplayerClient.AssignAccountIDs(steamId, playFabId);

							// The callback passed to GetEquipablesForPlayer re-registers the
							// player with GangstaModeHandler once the call completes.
							PlayFabManager.GetEquipablesForPlayer(tabgplayerClient, delegate {
								ReassignGangstaModeHandler(tabgplayerClient);
							});

							PlayFabManager.GetCatchphraseForPlayer(tabgplayerClient);
						} 
						else if (playerIndex == LocalPlayer.PlayerIndex) 
						{
							LocalPlayer.AssignAccountIDs(steamId, playFabId);
							PlayFabManager.GetEquipablesForPlayer(LocalPlayer, delegate {
								ReassignGangstaModeHandler(LocalPlayer);
							});

							PlayFabManager.GetCatchphraseForPlayer(LocalPlayer);
						}
					}
				}
			}
		}

		private void ReassignGangstaModeHandler(TABGPlayerClient player) {
			// Players without a scene object are skipped. Otherwise their Player component is
			// unregistered and then registered again on the shared GangstaModeHandler instance.
			if(player.PlayerObject != null) {
				Player playerScript = player.PlayerObject.GetComponent<Player>();
				GlobalInstance<GangstaModeHandler>.Instance.UnregisterPlayer(playerScript);
				GlobalInstance<GangstaModeHandler>.Instance.RegisterNewPlayer(playerScript);
			}
		}

		public void HandlePlayerLeave(EventData data)
		{
			// The payload is a player index and a flag that is passed unchanged to RemovePlayer.
			byte playerIndex;
			bool leaveFlag;
			using (MemoryStream memoryStream = new MemoryStream((byte[])data.Parameters[17]))
			{
				using (BinaryReader binaryReader = new BinaryReader(memoryStream))
				{
					playerIndex = binaryReader.ReadByte();
					leaveFlag = binaryReader.ReadBoolean();
				}
			}

			// Leave events that arrive before LocalPlayer exists, or that name the local player,
			// are logged and ignored.
			if (this.LocalPlayer == null)
			{
				Debug.LogError("Handling player leave before local client is inited! Returning");
				return;
			}

			if (playerIndex == this.LocalPlayer.PlayerIndex)
			{
				Debug.LogError("Handling Leave For MYSELF??! No");
				return;
			}

			// A living player is killed, and its handler's Die is called, before removal; a dead
			// player is only removed. Either way the player is then taken out of its team. An
			// index found in neither list does nothing.
			TABGPlayerClient tabgplayerClient = this.FindAlivePlayer(playerIndex);
			if (tabgplayerClient != null)
			{
				tabgplayerClient.Kill();
				if (tabgplayerClient.NetworkPlayerHandler != null)
				{
					tabgplayerClient.NetworkPlayerHandler.Die();
				}
				this.RemovePlayer(tabgplayerClient, leaveFlag);
			}
			else
			{
				tabgplayerClient = this.m_DeadPlayers.Find((TABGPlayerClient p) => p.PlayerIndex == playerIndex);
				if (tabgplayerClient != null)
				{
					this.RemovePlayer(tabgplayerClient, leaveFlag);
				}
			}

			if (tabgplayerClient != null)
			{
				this.RemovePlayerFromTeam(tabgplayerClient);
			}
		}

		public void HandleLootPackGiven(EventData data)
		{
			using (MemoryStream memoryStream = new MemoryStream((byte[])data.Parameters[17]))
			{
				using (BinaryReader binaryReader = new BinaryReader(memoryStream))
				{
                    // The recipient falls back to LocalPlayer by index. Each weapon entry carries
                    // a 32-bit index, a 32-bit identifier and a quantity byte. All entries are
                    // read even with no recipient, so the stream stays in step. Each entry goes to
                    // HandleWeaponPickupSpawn with slot 0.
                    byte playerId = binaryReader.ReadByte();
                    TABGPlayerClient recipient = FindAlivePlayer(playerId);
                    if (recipient == null && playerId == LocalPlayer.PlayerIndex)
                    {
                        recipient = LocalPlayer;
                    }
                    
                    byte numWeapons = binaryReader.ReadByte();
                    
                    for (int i = 0; i < numWeapons; i++)
                    {
                        int index = binaryReader.ReadInt32();
                        int identifier = binaryReader.ReadInt32();
                        byte quantity = binaryReader.ReadByte();
                        if (recipient != null)
                        {
                            HandleWeaponPickupSpawn(recipient, index, identifier, quantity, 0);
                        }
                    }
                }
			}
		}

		private void HandleWeaponPickupSpawn(TABGPlayerClient player, int index, int identifier, byte quantity, byte slot)
		{
			// player is dereferenced immediately, so callers pass only a found recipient.
			byte playerIndex = player.PlayerIndex;
			// A tracked gun supplies its existing pickup and leaves m_Weapons. An untracked index
			// spawns the prefab for the identifier from m_LootDatabase, and the index is removed
			// from m_weaponsToSpawn.
			NetworkGun networkGun = this.FindWeapon(index);
			Pickup pickup = null;
			if (networkGun == null)
			{
				Debug.Log("Cant Fin Gun With INdex: " + index.ToString() + " Temp Spawning...");
				pickup = Object.Instantiate<GameObject>(m_LootDatabase.GetDataEntry(identifier).prefab).GetComponent<Pickup>();
				m_weaponsToSpawn.Remove(index);
			}
			else
			{
				pickup = networkGun.PickUpGun;
				m_Weapons.Remove(networkGun);
			}

			// A match by index swaps in the LocalPlayer reference itself.
			if (playerIndex == LocalPlayer.PlayerIndex)
			{
				player = LocalPlayer;
			}

			// If the player has a body, the quantity is set and the network handler picks the
			// weapon up into the given slot. Without a body, the pickup object is destroyed.
			if (player.PlayerObject != null)
			{
				pickup.m_quanitity = quantity;
				player.NetworkPlayerHandler.PickupWeapon(pickup, slot);
				return;
			}

			Object.Destroy(pickup.gameObject);
			if (m_Weapons.Contains(networkGun))
			{
				m_Weapons.Remove(networkGun);
			}
			Debug.Log("PLayer is null");
		}

		public void HandleWeaponPickUp(EventData data)
		{
			// The payload is a player index, a 32-bit weapon index, a 32-bit identifier, a 32-bit
			// quantity and a slot byte. Here the quantity is four bytes wide, against one byte in
			// a loot pack entry.
			byte playerIndex;
            int weaponIndex;
			int identifier;
			int quantity;
            byte slot;
			using (MemoryStream memoryStream = new MemoryStream((byte[])data.Parameters[17]))
			{
				using (BinaryReader binaryReader = new BinaryReader(memoryStream))
				{
                    playerIndex = binaryReader.ReadByte();
                    weaponIndex = binaryReader.ReadInt32();
                    identifier = binaryReader.ReadInt32();
                    quantity = binaryReader.ReadInt32();
                    slot = binaryReader.ReadByte();
                }
			}
            TABGPlayerClient tabgplayerClient = this.FindAlivePlayer(playerIndex);
			NetworkGun networkGun = this.FindWeapon(weaponIndex);
			Pickup pickup = null;
			// The pickup is chosen in the same way as in HandleWeaponPickupSpawn: a tracked gun's
			// pickup, or a temporary prefab instance.
			if (networkGun == null)
			{
				Debug.Log("Cant Fin Gun With INdex: " + weaponIndex.ToString() + " Temp Spawning...");
				pickup = Object.Instantiate<GameObject>(m_LootDatabase.GetDataEntry(identifier).prefab).GetComponent<Pickup>();
				m_weaponsToSpawn.Remove(weaponIndex);
			}
			else
			{
				pickup = networkGun.PickUpGun;
				m_Weapons.Remove(networkGun);
			}
			if (playerIndex == LocalPlayer.PlayerIndex)
			{
				tabgplayerClient = LocalPlayer;
			}
			// Unlike HandleWeaponPickupSpawn this checks for a missing player, and then destroys
			// the pickup chosen above.
			if (tabgplayerClient == null) {
				Object.Destroy(pickup.gameObject);
				return;
			}

			if (tabgplayerClient.PlayerObject != null)
			{
				pickup.m_quanitity = quantity;
				tabgplayerClient.NetworkPlayerHandler.PickupWeapon(pickup, slot);
				return;
			}

			Object.Destroy(pickup.gameObject);
			if (m_Weapons.Contains(networkGun))
			{
				m_Weapons.Remove(networkGun);
			}
			Debug.Log("PLayer is null");
		}

		public void HandleCarDamageEvent(EventData data)
		{
			// The payload is the damaging player's index, a 32-bit car index and a float damage
			// value. An unknown car is logged and ignored; otherwise TakeDamage receives the
			// attacker index and the amount.
			int carIndex;
			byte playerIndex;
			float damage;
			using (MemoryStream memoryStream = new MemoryStream((byte[])data.Parameters[17]))
			{
				using (BinaryReader binaryReader = new BinaryReader(memoryStream))
				{
					playerIndex = binaryReader.ReadByte();
					carIndex = binaryReader.ReadInt32();
					damage = binaryReader.ReadSingle();
				}
			}

			TABGCarClient tabgcarClient = this.m_Cars.Find((TABGCarClient c) => c.CarIndex == carIndex);
			if (tabgcarClient == null)
			{
				Debug.LogError("Cannot find car with index: " + carIndex.ToString());
				return;
			}

			tabgcarClient.TakeDamage(playerIndex, damage);
		}

		public void HandlePlayerDamageEvent(EventData data)
		{
			// Damage events that arrive before m_Inited is set are dropped.
			if (!m_Inited) {
				return;
			}
			// Parameter 15, when present, is compared with the client's UserId. A match marks the
			// event as sent by this client. Such events change health only and skip hit reactions
			// and downed messages.
			string texttosearch = string.Empty;
			if (data.Parameters.ContainsKey(15))
			{
				texttosearch = (string)data.Parameters[15];
			}
			bool sentByLocalClient = false;
			if (!string.IsNullOrEmpty(texttosearch) && texttosearch == PhotonServerHandler.m_Client.UserId)
			{
				sentByLocalClient = true;
			}

            byte playerDamageIndex, playerDamagerIndex;
            float damage;
			Vector3 directionFrom = Vector3.zero;
			Vector3 pos = Vector3.zero;
			byte forceIndex = byte.MaxValue;
			byte hitZone = byte.MaxValue;

		    byte boolsCombined;
		    bool hasForce;
	        using (MemoryStream memoryStream = new MemoryStream((byte[]) data.Parameters[17]))
		    {
		        using (BinaryReader binaryReader = new BinaryReader(memoryStream))
		        {
		            playerDamageIndex = binaryReader.ReadByte();
		            playerDamagerIndex = binaryReader.ReadByte();
		            damage = binaryReader.ReadSingle();
		            // The flags byte is followed by three bytes for the source direction. When the
		            // bit tested at position 1 is set, a hit position, a force index and a hit
		            // zone follow. Otherwise those keep their zero or 255 defaults.
		            boolsCombined = binaryReader.ReadByte();
		            directionFrom = NetworkOptimizationHelper.ConstructDirection(binaryReader.ReadBytes(3));
		            hasForce = ByteExtensions.IsBitSet(boolsCombined, 1);

		            if (hasForce)
		            {
		                pos = new Vector3(binaryReader.ReadSingle(), binaryReader.ReadSingle(), binaryReader.ReadSingle());
		                forceIndex = binaryReader.ReadByte();
		                hitZone = binaryReader.ReadByte();
		            }
		        }
		    }

            // Unknown indices other than the local player's are ignored.
            TABGPlayerClient player = this.FindAlivePlayer(playerDamageIndex);
			if (player == null) {
				if (playerDamageIndex == LocalPlayer.PlayerIndex)
				{
					player = LocalPlayer;
				} else {
					return;
				}
			}
			NetworkPlayer networkPlayerHandler = player.NetworkPlayerHandler;
			player.UpdateHealth(damage);

			if (sentByLocalClient)
			{
				return;
			}

			// isDowned is sampled after UpdateHealth and compared with IsDowned after the hit
			// reaction calls. A downed message needs damage of zero or less, not downed at the
			// first sample, and downed at the second.
			bool isDowned = player.IsDowned;
			if (networkPlayerHandler != null)
			{
				networkPlayerHandler.WasDamaged(directionFrom);
				if (hasForce)
				{
					networkPlayerHandler.Addforce(forceIndex, pos, hitZone);
				}
			}

			if (damage > 0f) {
				return;
			}

			if (isDowned) {
				return;
			}

			if (!player.IsDowned) {
				return;
			}

			// A local victim sees who downed them, or a self-down message when the indices match.
			// A downing done by the local player shows its own message. None of these messages
			// passes a kill count; they use -1.
			if (playerDamageIndex == LocalPlayer.PlayerIndex) {
				TABGPlayerClient tabgplayerClient = this.FindAlivePlayer(playerDamagerIndex);
				if (tabgplayerClient != null) {
					if (tabgplayerClient.PlayerIndex != playerDamageIndex) 
					{
						m_OnKillAction("YOU WERE DOWNED BY " + tabgplayerClient.PlayerName, -1);
					}
					else
					{
						this.m_OnKillAction("YOU DOWNED YOURSELF!", -1);
					}
				}
			} else {
				if (playerDamagerIndex == LocalPlayer.PlayerIndex) {
					m_OnKillAction("YOU DOWNED " + player.PlayerName, -1);
				}
			}
		}
	}
}
