/*
 * Turns binary Photon event payloads into local game state: chunk entry and exit, single players
 * entering or leaving a chunk, chat, revive progress, weapon changes, loot granted to the local
 * player, and the initial join. Most handlers take the byte array at parameter key 17 and either
 * wrap it in a BinaryReader or index it directly, so fields must be read in exactly the order the
 * sender wrote them. The handlers share the player lookup through FindAlivePlayer, the
 * m_weaponsToSpawn and m_Weapons loot collections, the m_Cars list, and the m_Inited flag.
 * HandlePlayerJoin sets m_Inited only after the local player's join payload is fully applied, and
 * several handlers ignore events until then.
 */
namespace Landfall.Network
{
	using Landfall.TABG;
	using Landfall.TABG.UI;
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using UnityEngine;
	using UnityEngine.SceneManagement;

	public partial class PhotonServerHandler : MonoBehaviour
	{
		/// <summary>
		/// Payload order is a target player byte, three counts, then player records, loot records
		/// and vehicle records. Each record type is read back to back with no length prefix, so
		/// every field of every record must be consumed even when it is not applied.
		/// </summary>
		public void HandleChunkEntry(ExitGames.Client.Photon.EventData data)
		{
			byte[] bytes = (byte[])data.Parameters[17];
			var stream = new MemoryStream(bytes);
			var reader = new BinaryReader(stream);
			var chunkEntry = reader.ReadByte();
			// The event is addressed to one recipient, so any other client stops before reading
			// anything more.
			if (LocalPlayer.PlayerIndex != chunkEntry)
			{
				return;
			}
			// Players use a byte count (at most 255), while loot and vehicles use UInt16 counts
			// (at most 65535).
			var numberOfPlayers = (int)reader.ReadByte();
			var numberOfLoot = (int)reader.ReadUInt16();
			var numberOfVehicles = (int)reader.ReadUInt16();
			Debug.Log("HANDLE CHUNK ENTRY: Receiving loot count: " + numberOfLoot + " : " + Time.frameCount);

			for (var i = 0; i < numberOfPlayers; i++)
			{
				var playerIndex = reader.ReadByte();
				var newState = (TABGPlayerState)reader.ReadByte();
				var weapon = reader.ReadInt32();
				var health = reader.ReadSingle();
				var downed = reader.ReadBoolean();
				var sky = reader.ReadBoolean();
				// ReadBoundedCount checks the Int32 gear count against the bytes left at four
				// bytes each. For example, with 20 bytes remaining a count of 6 would need 24
				// bytes and throws InvalidDataException, which aborts the whole handler.
				var gear = new int[ReadBoundedCount(reader, sizeof(int))];
				for (var j = 0; j < gear.Length; j++)
				{
					gear[j] = reader.ReadInt32();
				}
				// Equipment and attachment counts are single bytes with no bounds check; if the
				// stream is too short, ReadInt16 throws EndOfStreamException.
				var equipment = new short[reader.ReadByte()];
				for (var j = 0; j < equipment.Length; j++)
				{
					equipment[j] = reader.ReadInt16();
				}
				var numberOfAttachments = reader.ReadByte();
				var attachments = new short[numberOfAttachments];
				for (var j = 0; j < numberOfAttachments; j++)
				{
					attachments[j] = reader.ReadInt16();
				}
				// The record is read in full before this check, so a record about the local player
				// is skipped without misaligning the records that follow.
				if (playerIndex == LocalPlayer.PlayerIndex)
				{
					Debug.LogError("ChunkEntry, gets myself!?");
				}
				else
				{
					var otherPlayer = FindAlivePlayer(playerIndex);
					if (otherPlayer != null)
					{
						otherPlayer.ChangeWeaponType(weapon);
						otherPlayer.AssignGearData(gear);
						otherPlayer.UpdateHealth(health);
						// A player with no scene object is respawned at their last known position
						// before their state is updated.
						if (otherPlayer.PlayerObject == null)
						{
							RespawnPlayer(otherPlayer, health, otherPlayer.PlayerPosition, playerIndex);
						}
						otherPlayer.UpdatePlayerState(newState);
						// Captured copies for the callback, which WaitFramesThen runs two frames
						// later; if the player's network handler is gone by then, the callback
						// does nothing.
						bool temp_sky = sky;
						var temp_player = otherPlayer;
						StartCoroutine(WaitFramesThen(2, delegate
						{
							if (temp_player.NetworkPlayerHandler == null)
							{
								return;
							}
							// The first five equipment entries become the left, right, aux, melee
							// and skin arguments, -1 fills the throwable slot, and entry 5 is
							// narrowed to a byte for the weapon type. With fewer than six entries,
							// no weapons are applied.
							if (equipment.Length >= 6)
							{
								temp_player.NetworkPlayerHandler.ChangeWeapons(equipment[0], equipment[1], equipment[2], equipment[3], equipment[4], -1, (byte)equipment[5], attachments);
							}
							if (temp_sky)
							{
								temp_player.NetworkPlayerHandler.AddEffect(WeaponEffect.Skydiving, 0f, Vector3.zero);
							}
						}));
						// Health is set to zero, WasDamaged runs, and then the received health is
						// restored. The damage path therefore sees a zero-health player, while the
						// stored health ends at the sent value.
						if (downed)
						{
							otherPlayer.UpdateHealth(0f);
							otherPlayer.NetworkPlayerHandler.WasDamaged(default(Vector3));
							otherPlayer.UpdateHealth(health);
						}
						// Every player in this section is first marked as not driving; the vehicle
						// section below calls UpdateDrivingState again for players it finds
						// seated.
						otherPlayer.UpdateDrivingState(false, null);
					}
				}
			}
			Debug.Log("CHUNK ENTRY COMMAND: Finished Receiving Players " + numberOfPlayers + " : " + Time.frameCount);
			// Each loot record is 24 bytes: three Int32 values and three floats. It is only queued
			// in m_weaponsToSpawn, keyed by loot ID, and if an ID is already queued the earlier
			// entry is kept.
			for (var i = 0; i < numberOfLoot; i++)
			{
				var lootID = reader.ReadInt32();
				var itemUniqueIdentifier = reader.ReadInt32();
				var quantity = reader.ReadInt32();
				Vector3 position = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
				if (!m_weaponsToSpawn.ContainsKey(lootID))
				{
					m_weaponsToSpawn.Add(lootID, new WeaponStub
					{
						Index = lootID,
						UniqueIdentifier = itemUniqueIdentifier,
						Quantity = quantity,
						SpawnPosition = position
					});
				}
			}
			Debug.Log("CHUNK ENTRY COMMAND: Finished Receiving Loot " + numberOfLoot + " : " + Time.frameCount);
			for (var i = 0; i < numberOfVehicles; i++)
			{
				// A vehicle record is an Int32 index, a float health, three position floats, a
				// rotation byte, six optional rotation bytes, and one byte per seat.
				var CarIndex = reader.ReadInt32();
				var health = reader.ReadSingle();
				var position = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());

				Quaternion rotation;
				var compressed = reader.ReadByte();

				// Rotation bytes of 4 or more are decoded on their own, while values 0 to 3 are
				// followed by six more bytes that must also be consumed.
				if (compressed >= 4)
				{
					rotation = NetworkOptimizationHelper.ConstructQuaternion(compressed);
				}
				else
				{
					var quatBytes = reader.ReadBytes(6);
					rotation = NetworkOptimizationHelper.ConstructQuaternion(compressed, quatBytes);
				}

				var car = RespawnVisualCar(CarIndex, position, rotation, health);

				bool drivingCar = false;
				// The seat count comes from the local car object, not from the stream, so both
				// sides must agree on seats per car or every later read shifts.
				int numberOfSeats = car.NumberOfSeats;

				for (int j = 0; j < numberOfSeats; j++)
				{
					var seatIndex = reader.ReadByte();

					// A seat byte of 255 marks an empty seat.
					if (seatIndex == byte.MaxValue)
					{
						continue;
					}

					// For the local player's own seat, the car counts as driven only if the local
					// player is in this same car and driving it.
					if (seatIndex == LocalPlayer.PlayerIndex)
					{
						if (LocalPlayer.CurrentCar.CarIndex == CarIndex)
						{
							if (LocalPlayer.IsDriving)
							{
								drivingCar = true;
							}
						}
					}
					else
					{
						var player = FindAlivePlayer(seatIndex);

						if (player == null)
						{
							Debug.LogError("Cant find player inside car: " + car.CarIndex);
							continue;
						}

						// A seated player with no scene object is respawned at the car's main rig
						// before being seated.
						if (player.PlayerObject == null)
						{
							RespawnPlayer(player, player.Health, car.CarReference.mainRig.position, player.PlayerIndex);
						}

						TABGClientSeat seat = car.GetSeat(j);
						// If any occupied seat is a driver seat, the car stays active; otherwise
						// it is frozen after all its seats have been read.
						if (seat.DriverSeat)
						{
							drivingCar = true;
						}
						player.UpdateDrivingState(seat.DriverSeat, car);
						Seat vehicleSeat = seat.SeatReference;
						player.NetworkPlayerHandler.Sit(vehicleSeat, SeatAction.GetIn, car.CarReference.mainRig.position, car.CarReference.mainRig.rotation);
					}
				}

				if (!drivingCar)
				{
					car.CarReference.Freeze();
				}
			}
			Debug.Log("CHUNK ENTRY COMMAND: Finished Receiving Cars " + numberOfVehicles + " : " + Time.frameCount);
			Debug.Log("CHUNK ENTRY COMMAND: FINISHED! : " + Time.frameCount);
		}
		/// <summary>
		/// The payload is a UInt16 count followed by pairs of Int32 loot index and Int32 amount, 8
		/// bytes per pair.
		/// </summary>
		public void HandlePlayerLootRecieved(ExitGames.Client.Photon.EventData data)
		{
			byte[] bytes = (byte[])data.Parameters[17];
			var stream = new MemoryStream(bytes);
			var reader = new BinaryReader(stream);

			var totalSpawned = reader.ReadUInt16();

			for (int i = 0; i < totalSpawned; i++)
			{
				int index = reader.ReadInt32();
				int amount = reader.ReadInt32();

				// Each pair creates a new instance of the loot database prefab, sets its quantity,
				// and passes it straight to the local player's PickupWeapon with 0 as the second
				// argument.
				Pickup pickUpItem = UnityEngine.Object.Instantiate(m_LootDatabase.GetDataEntry(index).prefab).GetComponent<Pickup>();
				pickUpItem.m_quanitity = amount;
				LocalPlayer.NetworkPlayerHandler.PickupWeapon(pickUpItem, 0);
			}

			var generationIdentifier = reader.ReadInt32();
		}

		/// <summary>
		/// The payload is a sender index byte, a byte length, then that many bytes of UTF-16
		/// little-endian text, so a message holds at most 127 whole code units.
		/// </summary>
		public void HandleChatMessageRecieved(ExitGames.Client.Photon.EventData data)
		{
			byte[] receivedMessage = (byte[])data.Parameters[17];

			var stream = new MemoryStream(receivedMessage);
			var reader = new BinaryReader(stream);

			byte playerIndex = reader.ReadByte();
			byte payloadLength = reader.ReadByte();
			string payload = Encoding.Unicode.GetString(reader.ReadBytes(payloadLength));

			var player = FindAlivePlayer(playerIndex);

			if (player == null)
			{
				Debug.LogError("Player: " + playerIndex + " Is trying to chat but is null");
				return;
			}

			var networkPlayer = player.NetworkPlayerHandler;

			// The message bubble and the m_OnChatMessageRecieved subscribers are both skipped for
			// a player who has no network handler.
			if (networkPlayer != null)
			{
				networkPlayer.ShowChatMessage(payload);
				m_OnChatMessageRecieved?.Invoke(player, payload);
			}
		}

		/// <summary>
		/// The payload is raw bytes: the state at index 0, player indices at 1 and 2, and for Start
		/// a network ID at 3. The player at index 1 is looked up before the state is checked.
		/// </summary>
		public void HandleReviveState(ExitGames.Client.Photon.EventData data)
		{
			if (!this.m_Inited)
			{
				return;
			}

		    var array = (byte[])data.Parameters[17];
		    var reviveState = (ReviveState)array[0];
			byte reviverIndex = array[1];
			var receiverIndex = array[2];
			var player = this.FindAlivePlayer(reviverIndex);
			switch (reviveState)
			{
			// If byte 2 is the local index, the local handler's StartReviving receives the player
			// from byte 1. If byte 1 is local, the local handler's StartBeingRevived runs instead.
			// Otherwise the player from byte 1 is shown being revived.
			case ReviveState.Start:
				{
					var networkId = array[3];
					if (receiverIndex == LocalPlayer.PlayerIndex)
					{
						this.LocalPlayer.NetworkPlayerHandler.StartReviving(player, networkId);
						return;
					}
					if (reviverIndex == LocalPlayer.PlayerIndex)
					{
						this.LocalPlayer.NetworkPlayerHandler.StartBeingRevived(networkId);
						return;
					}
					if (player == null)
					{
						Debug.LogError("Cant find revived player!");
						return;
					}
					player.NetworkPlayerHandler.StartBeingRevived(networkId);
					return;
				}
			// Stop is shown on the player from byte 1 only when byte 2 is not the local player;
			// otherwise nothing happens.
			case ReviveState.Stop:
				{
					if (receiverIndex != LocalPlayer.PlayerIndex)
					{
						player.NetworkPlayerHandler.StopBeingRevived();
						return;
					}
					break;
				}
			// Finished always calls Revive on the player from byte 1. The local handler then runs
			// FinishedReviving if byte 2 is local; otherwise that player's handler runs
			// GetRevived.
			case ReviveState.Finished:
				{
					player.Revive();
					if (receiverIndex == LocalPlayer.PlayerIndex)
					{
						this.LocalPlayer.NetworkPlayerHandler.FinishedReviving(player);
						return;
					}
					player.NetworkPlayerHandler.GetRevived();
					break;
				}
			}
		}

		/// <summary>
		/// The layout matches one chunk-entry player record, followed by three blessing Int32
		/// values, a driving-state byte, and an optional car section.
		/// </summary>
		public void HandlePlayerEnteredChunk(ExitGames.Client.Photon.EventData data)
		{
			if (!this.m_Inited)
			{
				return;
			}
			byte[] bytes = (byte[])data.Parameters[17];
			var stream = new MemoryStream(bytes);
			var reader = new BinaryReader(stream);
			var playerIndex = reader.ReadByte();
			if (playerIndex == LocalPlayer.PlayerIndex)
			{
				return;
			}
			TABGPlayerState playerState = (TABGPlayerState)reader.ReadByte();
			var weaponIndex = reader.ReadInt32();
			var health = reader.ReadSingle();
			var downed = reader.ReadBoolean();
			var skydiving = reader.ReadBoolean();
			var gear = new int[ReadBoundedCount(reader, sizeof(int))];
			for (var j = 0; j < gear.Length; j++)
			{
				gear[j] = reader.ReadInt32();
			}
			var equipment = new short[reader.ReadByte()];
			for (var j = 0; j < equipment.Length; j++)
			{
				equipment[j] = reader.ReadInt16();
			}
			var numberOfAttachments = reader.ReadByte();
			var attachments = new short[numberOfAttachments];
			for (var j = 0; j < numberOfAttachments; j++)
			{
				attachments[j] = reader.ReadInt16();
			}

			// C# evaluates arguments left to right, so the three Int32 values reach
			// HandleAddBlessing in stream order. This call runs before the player lookup, so the
			// blessings are handled even when the player is not found.
			HandleAddBlessing(playerIndex, reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());

			var player = this.FindAlivePlayer(playerIndex);
			if (player == null)
			{
				return;
			}
			player.ChangeWeaponType(weaponIndex);
			player.AssignGearData(gear);
			player.UpdateHealth(health);
			if (player.PlayerObject == null)
			{
				this.RespawnPlayer(player, health, player.PlayerPosition, playerIndex);
			}
			player.UpdatePlayerState(playerState);
			bool sky = skydiving;
			var temp = player;
			this.StartCoroutine(this.WaitFramesThen(2, () =>
			{
				if (temp.NetworkPlayerHandler == null)
				{
					return;
				}
				if (equipment.Length >= 6)
				{
					temp.NetworkPlayerHandler.ChangeWeapons(equipment[0], equipment[1], equipment[2], equipment[3],
						equipment[4], -1, (byte)equipment[5], attachments);
				}
				if (sky)
				{
					player.NetworkPlayerHandler.AddEffect(WeaponEffect.Skydiving, 0f, Vector3.zero);
				}
			}));
			// A downed player is put down with Down() and then given the received health, instead
			// of the zero-health damage sequence used in HandleChunkEntry.
			if (downed)
			{
				player.Down();
				player.UpdateHealth(health);
			}

			// The driving state is read only after the player is found; if the lookup failed, the
			// handler has already returned.
			var drivingState = (DrivingState)reader.ReadByte();

			if ((drivingState & DrivingState.Driving) == DrivingState.Driving)
			{
				// With the Driving flag set, a car index follows, then one seat byte per seat of
				// the locally known car.
				var carIndex = reader.ReadInt32();

				var car = this.m_Cars.Find((TABGCarClient c) => c.CarIndex == carIndex);

				if (car == null)
				{
					Debug.LogError("Cannot find car with index: " + carIndex);
					return;
				}

				//Spawn the visual car
				RespawnVisualCar(car);

				int numberOfSeats = car.NumberOfSeats;

				for (int i = 0; i < numberOfSeats; i++)
				{
					var index = reader.ReadByte();

					// Empty seats (255) and the local player are skipped.
					if (index == byte.MaxValue || index == LocalPlayer.PlayerIndex)
					{
						continue;
					}

					// If a seated player cannot be found, the handler returns and the remaining
					// seats are not processed.
					var otherPlayer = FindAlivePlayer(index);

					if (otherPlayer == null)
					{
						Debug.LogError("Cant find player in seat: With index: " + index);
						return;
					}

					if (otherPlayer.PlayerObject == null)
					{
						// A seated player with no object is respawned at 100 health at the origin
						// before Sit places them in the seat.
						RespawnPlayer(otherPlayer, 100f, Vector3.zero, otherPlayer.PlayerIndex);
					}

					TABGClientSeat seat = car.GetSeat(i);
					otherPlayer.UpdateDrivingState(seat.DriverSeat, car);
					Seat vehicleSeat = seat.SeatReference;
					otherPlayer.NetworkPlayerHandler.Sit(vehicleSeat, SeatAction.GetIn,
						car.CarReference.mainRig.position, car.CarReference.mainRig.rotation);
				}
			}
			else if ((drivingState & DrivingState.None) == 0)
			{
				player.UpdateDrivingState(false, null);
			}
		}

		/// <summary>
		/// The payload is raw bytes: index 0 is the departing player, index 1 is a count N, and
		/// bytes 2 to N+1 are recipients. For example, with [5, 3, 1, 7, 9] and local index 7, the
		/// match at byte 3 removes player 5's car object and player object.
		/// </summary>
		public void HandlePlayerLeftChunk(ExitGames.Client.Photon.EventData data)
		{
			byte[] array = (byte[])data.Parameters[17];
			var playerIndex = array[0];
			var numberToRemove = (int)array[1];

			for (var i = 2; i < numberToRemove + 2; i++)
			{
				if (array[i] != LocalPlayer.PlayerIndex)
				{
					continue;
				}

				var player = this.FindAlivePlayer(playerIndex);
				if (player == null)
				{
					// The loop stops without further work if the player is unknown or already has
					// no scene object.
					break;
				}
				if (player == LocalPlayer)
				{
					Debug.LogError("REMOVING MYSELF!??");
					return;
				}
				if (player.CurrentCar != null && player.CurrentCar.CarReference != null)
				{
					// The car the player occupies is destroyed along with them, even if other
					// players are seated in it.
					Destroy(player.CurrentCar.CarReference.gameObject);
				}
				if (player.PlayerObject == null)
				{
					break;
				}
				Destroy(player.PlayerObject);
				return;
			}
		}

		public void HandleGameInfoUpdate(ExitGames.Client.Photon.EventData data)
		{
		    byte[] receivedMessage = (byte[])data.Parameters[17];

			var stream = new MemoryStream(receivedMessage);
			var reader = new BinaryReader(stream);

			// Only the mode byte is read, plus one player-count byte for Brawl; nothing is applied
			// to game state.
			GameMode currentMode = (GameMode)reader.ReadByte();

			switch (currentMode)
			{
				case GameMode.BattleRoyale:
				break;
				case GameMode.Brawl:
				byte numberOfPlayers = reader.ReadByte();
				break;

				default:
				break;
			}
		}

		/// <summary>
		/// The header has the same shape as HandleChunkEntry, but each record is only an
		/// identifier: a byte per player and an Int32 per loot item and per car.
		/// </summary>
		public void HandleChunkExit(ExitGames.Client.Photon.EventData data)
		{
			byte[] bytes = (byte[])data.Parameters[17];
			var stream = new MemoryStream(bytes);
			var reader = new BinaryReader(stream);
			var playerEntryID = reader.ReadByte();
			if (LocalPlayer.PlayerIndex != playerEntryID)
			{
				return;
			}
			var playersRemoved = reader.ReadByte();
			var lootRemoved = reader.ReadUInt16();
			var carsRemoved = reader.ReadUInt16();
			Debug.Log("Receiving ChunkExitCommand: Removing: " + lootRemoved + " Loot: " + Time.frameCount);
			for (var i = 0; i < playersRemoved; i++)
			{
				var playerIndex = reader.ReadByte();
				if (LocalPlayer.PlayerIndex == playerIndex)
				{
					Debug.LogError("Chunk Exit, Wants to remove myself!?");
					continue;
				}
				var otherPlayer = FindAlivePlayer(playerIndex);
				if (otherPlayer == null)
				{
					continue;
				}
				// A removed player's current car object is destroyed together with the player
				// object.
				if (otherPlayer.CurrentCar != null)
				{
					//Destroy the visual car reference for the player
					Destroy(otherPlayer.CurrentCar.CarReference.gameObject);
				}
				if (otherPlayer.PlayerObject != null)
				{
					Destroy(otherPlayer.PlayerObject);
				}
			}
			Debug.Log("ChunkExitCommand: Handled Players: " + playersRemoved + " : " + Time.frameCount);
			for (var i = 0; i < lootRemoved; i++)
			{
				var weaponIndex = reader.ReadInt32();
				var weapon = this.FindWeapon(weaponIndex);
				// A spawned weapon is removed from m_Weapons. If it has a pickup object, that
				// object is destroyed and the pending entry is left untouched; otherwise the
				// pending m_weaponsToSpawn entry is removed. Loot that was never spawned is only
				// dropped from the pending queue.
				if (weapon != null)
				{
					this.m_Weapons.Remove(weapon);
					if (weapon.PickUpGun != null)
					{
						Destroy(weapon.PickUpGun.gameObject);
						continue;
					}
					this.m_weaponsToSpawn.Remove(weaponIndex);
					continue;
				}
				else if (this.m_weaponsToSpawn.ContainsKey(weaponIndex))
				{
					this.m_weaponsToSpawn.Remove(weaponIndex);
				}
			}
			Debug.Log("ChunkExitCommand: Handled Loot: " + lootRemoved + " : " + Time.frameCount);
			for (int i = 0; i < carsRemoved; i++)
			{
				int carIndex = reader.ReadInt32();

				// Only the car's scene object is destroyed; the TABGCarClient entry stays in
				// m_Cars.
				var car = this.m_Cars.Find((TABGCarClient g) => g.CarIndex == carIndex);

				//Destroy the visual car
				if (car != null && car.CarReference)
				{
					Destroy(car.CarReference.gameObject);
				}
			}
			Debug.Log("ChunkExitCommand: Handled Cars: " + carsRemoved + " : " + Time.frameCount);
			Debug.Log("ChunkExitCommand: Finished! : " + Time.frameCount);
		}

		/// <summary>
		/// The layout is the player index, a weapon-type byte, five Int16 slots, a byte-counted
		/// attachment list, and an Int16 throwable. The whole payload is read before the
		/// local-player check.
		/// </summary>
		public void HandlePlayerChangedWeapon(ExitGames.Client.Photon.EventData data)
		{
			if (!this.m_Inited)
			{
				return;
			}
		    var array = (byte[])data.Parameters[17];
			var stream = new MemoryStream(array);
			var reader = new BinaryReader(stream);
			var playerIndex = reader.ReadByte();
			var weaponType = reader.ReadByte();
			var leftWeapon = reader.ReadInt16();
			var rightWeapon = reader.ReadInt16();
			var auxWeapon = reader.ReadInt16();
			var meleeWeapon = reader.ReadInt16();
			var skin = reader.ReadInt16();

			var numberOfAttachments = reader.ReadByte();

			var attachments = new short[numberOfAttachments];
			for (var j = 0; j < numberOfAttachments; j++)
			{
				attachments[j] = reader.ReadInt16();
			}

			var throwable = reader.ReadInt16();

			if (playerIndex == LocalPlayer.PlayerIndex)
			{
				return;
			}
			var player = this.FindAlivePlayer(playerIndex);
			if (player == null)
			{
				Debug.LogError("Cant find player changing weapon: " + playerIndex);
				return;
			}
			var networkPlayer = player.NetworkPlayerHandler;
			if (networkPlayer != null)
			{
				networkPlayer.ChangeWeapons(leftWeapon, rightWeapon, auxWeapon, meleeWeapon, skin, throwable, weaponType, attachments);
			}
		}

		public void HandlePlayerJoin(ExitGames.Client.Photon.EventData data)
		{
			string targetPlayer = string.Empty;
			string sourcePlayer = string.Empty;

		    // Optional string parameters 14 and 15 filter the event. If a target is set and is not
		    // this client, or the source is this client, the event is ignored.
		    if (data.Parameters.ContainsKey(14))
		    {
		        targetPlayer = (string)data.Parameters[14];
		    }

		    if (data.Parameters.ContainsKey(15))
		    {
		        sourcePlayer = (string)data.Parameters[15];
		    }

		    if (!string.IsNullOrEmpty(targetPlayer) && (targetPlayer != m_Client.UserId))
		    {
		        return;
		    }

		    if (!string.IsNullOrEmpty(sourcePlayer) && (sourcePlayer == m_Client.UserId))
		    {
		        return;
		    }

		    var array = (byte[])data.Parameters[17];

			var playerIdentification = -1;
			var midGameTeamIndex = -1;
			var remoteMidGameIndex = 0;

			bool sky;
			int[] blessInstanceIDs;
			var memoryStream = new MemoryStream(array);
			var binaryReader = new BinaryReader(memoryStream);
			var assignedIndex = binaryReader.ReadByte();
			var assignedTeamIndex = binaryReader.ReadByte();
			var playerName = binaryReader.ReadString();
			var playerGameID = binaryReader.ReadString();
			// A join record carrying this client's own UserId starts full local initialization.
			// Its fields follow in fixed order: spawn data, optional team data, mode-dependent
			// bounty, players, loot, cars, time and ring settings, lives, game state, and flight
			// data.
			if (playerGameID == m_Client.UserId)
			{
				if (this.m_Inited)
				{
					Debug.LogError("Already inited!");
					return;
				}
				var hasWeapons = binaryReader.ReadBoolean();
				var x = binaryReader.ReadSingle();
				var y = binaryReader.ReadSingle();
				var z = binaryReader.ReadSingle();
				var yRot = binaryReader.ReadSingle();
				var dead = binaryReader.ReadBoolean();
				var hasSkydived = binaryReader.ReadBoolean();
				var health = binaryReader.ReadSingle();
				bool usesTeamIndex = binaryReader.ReadBoolean();
				if (usesTeamIndex)
				{
					playerIdentification = binaryReader.ReadInt32();
					midGameTeamIndex = binaryReader.ReadInt32();
				}
				int deceptionBountyValue = -1;
				// The bounty Int32 is present only in Deception mode, so CurrentGameMode must
				// already be set, or all later reads are shifted by four bytes.
				if (CurrentGameMode == GameMode.Deception)
				{
					deceptionBountyValue = binaryReader.ReadInt32();
				}
				Debug.Log("Init Request OK: New index: " + assignedIndex + "Spawn: " + new Vector3(x, y, z));

				this.SpawnLocalPlayer(assignedIndex, assignedTeamIndex, new Vector3(x, y, z), yRot, hasWeapons, deceptionBountyValue);

				Player.localPlayer.LockPlayer();
				var localNetHandler = this.LocalPlayer.NetworkPlayerHandler;
				// A player who joins dead is killed at once, and their object is destroyed if a
				// network handler exists.
				if (dead)
				{
					Debug.LogError("Is Dead when joining, destroying player");
					LocalPlayer.Kill();
					if (localNetHandler != null)
					{
						UnityEngine.Object.Destroy(this.LocalPlayer.PlayerObject);
					}
				}
				else if (hasSkydived)
				{
					// A player who has already skydived gets the zero-health, WasDamaged,
					// restore-health sequence two frames later, after the health update just
					// below.
					Action waitTwoFramesAndRunThis = () =>
					{
						this.LocalPlayer.UpdateHealth(0f);
						this.LocalPlayer.NetworkPlayerHandler.WasDamaged(default(Vector3));
						this.LocalPlayer.UpdateHealth(health);
					};
					base.StartCoroutine(this.WaitFramesThen(2, waitTwoFramesAndRunThis));
				}
				this.LocalPlayer.UpdateHealth(health);
				if (localNetHandler != null)
				{
					localNetHandler.HealthChanged();
				}
				var numberOfPlayersOnSpawn = binaryReader.ReadByte();
				// Each spawn record is read in full even when it describes the local player, so
				// that the next record starts in the right place.
				for (byte i = 0; i < numberOfPlayersOnSpawn; i++)
				{
					var playerIndex = binaryReader.ReadByte();
					var teamIndex = binaryReader.ReadByte();
					var username = binaryReader.ReadString();
					var weaponIndex = binaryReader.ReadInt32();
					var numberOfPieces = ReadBoundedCount(binaryReader, sizeof(int));
					var gear = new int[numberOfPieces];
					for (var k = 0; k < gear.Length; k++)
					{
						gear[k] = -1;
					}
					for (var k = 0; k < gear.Length; k++)
					{
						gear[k] = binaryReader.ReadInt32();
					}
					sky = binaryReader.ReadBoolean();
					var skyins = binaryReader.ReadInt32();
					if (playerIndex != this.LocalPlayer.PlayerIndex)
					{
						this.SpawnRemotePlayer(username, playerIndex, teamIndex, gear, sky, skyins, weaponIndex);
					}
				}
				// Team indices are assigned once, after every remote player from the list has been
				// spawned.
				this.AssignPlayersTeamIndex();
				// Loot and car counts here are Int32 values, unlike the UInt16 counts in
				// HandleChunkEntry.
				var numberOfLootOnSpawn = binaryReader.ReadInt32();
				for (var i = 0; i < numberOfLootOnSpawn; i++)
				{
					var weaponIndex = binaryReader.ReadInt32();
					var uniqueGunIdentifier = binaryReader.ReadInt32();
					var quantity = binaryReader.ReadInt32();
					var position = default(Vector3);
					position.x = binaryReader.ReadSingle();
					position.y = binaryReader.ReadSingle();
					position.z = binaryReader.ReadSingle();
					if (!this.m_weaponsToSpawn.ContainsKey(weaponIndex))
					{
						this.m_weaponsToSpawn.Add(weaponIndex, new WeaponStub
						{
							Index = weaponIndex,
							UniqueIdentifier = uniqueGunIdentifier,
							Quantity = quantity,
							SpawnPosition = position
						});
					}
				}
				var numberOfCarsOnSpawn = binaryReader.ReadInt32();
				for (var i = 0; i < numberOfCarsOnSpawn; i++)
				{
					var CarType = binaryReader.ReadInt32();
					var CarIndex = binaryReader.ReadInt32();

					var carToSpawn = this.GetCarPrefab(CarType);
					var seatsOnCar = carToSpawn.GetComponentsInChildren<Seat>();
					var numberOfSeats = binaryReader.ReadInt32();

					// A seat-count mismatch is only logged; every received seat index is still
					// read to keep the stream aligned. For example, with 4 prefab seats and 6
					// received, indices 0 to 3 are applied and 4 to 5 are discarded.
					if (seatsOnCar.Length != numberOfSeats)
					{
						Debug.LogError("Number of seats does not match for car: " + carToSpawn.name + " Have seats: " + seatsOnCar.Length + " Recieved: " + numberOfSeats);
					}

					for (int j = 0; j < numberOfSeats; j++)
					{
						var seatIndex = binaryReader.ReadInt32();

						if (j < seatsOnCar.Length)
						{
							seatsOnCar[j].SetNetworkIndex(seatIndex);
						}
					}
					// The car is registered with no scene reference; only its network data and
					// part damage are stored here.
					var car = new TABGCarClient(null, seatsOnCar, CarIndex, CarType, this.ClientDamageCar);
					this.m_Cars.Add(car);

					byte amountOfDamagableParts = binaryReader.ReadByte();

					for (int j = 0; j < amountOfDamagableParts; j++)
					{
						byte damagableIndex = binaryReader.ReadByte();
						float damageAmount = binaryReader.ReadSingle();

						string carPartName = binaryReader.ReadString();
						car.InitPart(damagableIndex, damageAmount, carPartName);
					}
				}

				var timeOfDay = binaryReader.ReadSingle();
				var circleMovingTime = binaryReader.ReadSingle();
				var circleTime = binaryReader.ReadSingle();

				// Each ring stage is a pair of floats, a starting radius and a shrink time, read
				// in stage order.
				var numberOfStages = binaryReader.ReadByte();
				var stageStartingRadius = new float[numberOfStages];
				var stageShrinkTimes = new float[numberOfStages];

				for (var j = 0; j < numberOfStages; j++)
				{
					stageStartingRadius[j] = binaryReader.ReadSingle();
					stageShrinkTimes[j] = binaryReader.ReadSingle();
				}
				this.m_GameHandler.SetRingSettings(circleMovingTime, stageStartingRadius, stageShrinkTimes, circleTime);

				var startLives = binaryReader.ReadInt32();
				var killsTowin = binaryReader.ReadUInt16();

				this.m_TeamsAlive.InitLives(startLives);
				this.m_TeamsAlive.InitKillsToWin(killsTowin);

				var gameState = (GameState)binaryReader.ReadByte();

				this.m_GameHandler.ForceGameState(gameState);

				// A countdown time is present only in the CountDown state.
				if (gameState == GameState.CountDown)
				{
					float time = binaryReader.ReadSingle();
					this.m_GameHandler.ForceTick(time);
				}

				// In the Flying or Started state, outside Test mode, a flag selects either two
				// path vectors for StartFlying or a call to OpenNetwork.
				if (gameState == GameState.Flying || gameState == GameState.Started)
				{
					if (CurrentGameMode != GameMode.Test)
					{
						var shallFly = binaryReader.ReadBoolean();
						Debug.Log("Shall fly! " + shallFly);
						if (shallFly)
						{
							Vector3 start = new Vector3(binaryReader.ReadSingle(), binaryReader.ReadSingle(), binaryReader.ReadSingle());
							Vector3 end = new Vector3(binaryReader.ReadSingle(), binaryReader.ReadSingle(), binaryReader.ReadSingle());
							this.StartFlying(start, end);
						}
						else
						{
							this.LocalPlayer.NetworkPlayerHandler.OpenNetwork();
						}
					}
				}

				this.UpdateTimeOfDay(timeOfDay);

				if (usesTeamIndex)
				{
					this.HandleLocalPlayerInsideCarMidGame(playerIdentification, midGameTeamIndex);
				}

				if (this.m_SubScenesManager != null)
				{
					this.m_SubScenesManager.Go();
				}
				// m_Inited is set only after every field is applied. Remote joins, chunk and
				// weapon events that arrive before this point are ignored.
				this.m_Inited = true;
				this.InitGame();
				return;
			}
			else
			{
				// A remote join carries bounded blessing IDs, a skydiving flag, and an optional
				// mid-game Int32 that is read only when PeekChar does not report the end of the
				// stream (-1).
				var numberOfBlessings = ReadBoundedCount(binaryReader, sizeof(int));
				blessInstanceIDs = new int[numberOfBlessings];
				for (var i = 0; i < numberOfBlessings; i++)
				{
					blessInstanceIDs[i] = binaryReader.ReadInt32();
				}
				sky = binaryReader.ReadBoolean();
				if (binaryReader.PeekChar() != -1)
				{
					remoteMidGameIndex = binaryReader.ReadInt32();
				}
			}
			// Remote joins that arrive before local initialization are logged and dropped.
			if (!this.m_Inited)
			{
				Debug.LogError("Recieves login info for new players when local players has not joined yet, returning...");
				return;
			}
			Debug.Log(playerName + " : " + playerGameID + " Joined!");
			this.SpawnRemotePlayer(playerName, assignedIndex, assignedTeamIndex, blessInstanceIDs, sky, remoteMidGameIndex, int.MaxValue);
			this.AssignPlayersTeamIndex();
		}

		private void InitGame()
		{
			switch (CurrentGameMode)
			{
			case GameMode.BattleRoyale:
				break;
			case GameMode.Brawl:
				break;
			case GameMode.Test:
				break;
			case GameMode.Bomb:
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// Reads an Int32 count and rejects it if it is negative or if count times elementSize
		/// exceeds the bytes left. A count of zero is allowed.
		/// </summary>
		private static int ReadBoundedCount(BinaryReader reader, int elementSize)
		{
			int count = reader.ReadInt32();
			long remaining = reader.BaseStream.Length - reader.BaseStream.Position;
			// The product is computed as a long so a large count cannot overflow. For example,
			// 600,000,000 × 4 = 2,400,000,000, which is above int.MaxValue but still compares
			// correctly.
			if (count < 0 || (long)count * elementSize > remaining)
			{
				throw new InvalidDataException("Invalid element count: " + count);
			}
			return count;
		}
	}
}
