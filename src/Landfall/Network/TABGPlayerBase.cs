/*
 * Holds the per-player state shared by client player types: identity, position and rotation,
 * health, kills and deaths, life status and player-state flags. Blessings and curses are not
 * stored here. Every related call is passed to a TABGPlayerCurseManager created in the
 * constructor. Down, Revive, Kill and Respawn move a player between downed, alive and dead.
 * Subclasses supply UpdatePosition and UpdateObject.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Landfall.Network
{
    public abstract class TABGPlayerBase
    {
        public byte PlayerIndex { get; private set; }
        public byte GroupIndex { get; protected set; }
        public string PlayerName { get; private set; }
        public int ColourIndex { get; private set; }

        public TABGPlayerState PlayerState { get; private set; }
        public GameObject PlayerObject { get; protected set; }
        public Vector3 PlayerPosition { get; protected set; }
        public Vector2 PlayerRotation { get; private set; }
        public Vector3 MovementDirection { get; private set; }

        /// <summary>
        /// Set from Time.time by Down, so it marks when the player was last downed.
        /// </summary>
        public float DownTimeStamp { get; private set; }

        public int[] GetBlessings()
        {
            return CurseManager.GetBlessings();
        }

        public List<int> GetCurses()
        {
            return CurseManager.GetCurses();
        }

        public int HasBlessingInBag(int blessing)
        {
            return CurseManager.HasBlessingsInBag(blessing);
        }

        public void AddBlessingToInventory(int blessingIndex)
        {
            CurseManager.AddBlessingInBag(blessingIndex);
        }


        public void RemoveBlessingFromBag(int blessing)
        {
            CurseManager.RemoveBlessingFromBag(blessing);
        }

        /// <summary>
        /// Created in the constructor and never replaced, so each player keeps one manager for its
        /// whole life.
        /// </summary>
        private TABGPlayerCurseManager CurseManager { get; set; }

        public void ReplaceBlessings(int b1, int b2, int b3)
        {
            CurseManager.ReplaceBlessings(b1, b2, b3);
        }

        public void AddBlessing(int index, int newblessing)
        {
            CurseManager.AddBlessing(index, newblessing);
        }

        public void AddCurse(int newCurse)
        {
            CurseManager.AddCurse(newCurse);
        }

        public void RemoveCurse(int curse)
        {
            CurseManager.RemoveCurse(curse);
        }

        /// <summary>
        /// True when the manager's curse list has at least one entry.
        /// </summary>
        public bool HasCurses()
        {
            return CurseManager.GetCurses().Count > 0;
        }

        public bool IsADS { get; private set; }
        public int WeaponType { get; private set; }
        public byte MovementType { get; private set; }
        
        public float Health { get; private set; }
        public bool IsDev { get; private set; }

        public string PhotonServerPlayerID { get; private set; }

        /// <summary>
        /// Stored as a byte, so it holds 0 to 255. In the default unchecked context, AddKill at 255
        /// wraps it to 0.
        /// </summary>
        public byte NumberOfKills { get; private set; }

        public byte NumberOfDeaths { get; private set; }

        public bool HasDropped { get; protected set; }

        public bool Inited { get; private set; }

        public bool IsDead { get; private set; }

        public bool IsDowned { get; private set; }

        public string SteamID { get; protected set; }

        public string PlayFabID { get; protected set; }

        public TABGPlayerBase(string pName, byte playerIndex, bool isDev, int colourindex)
        {
            PlayerName = pName;
            // A null name is turned into an empty string, so later string building and logging
            // never see null.
            if (PlayerName == null)
                PlayerName = string.Empty;
            PlayerIndex = playerIndex;
            ColourIndex = colourindex;
            Health = 100;
            // Starts at int.MaxValue rather than 0.
            WeaponType = int.MaxValue;
            Inited = false;
            HasDropped = false;
            PlayerState = TABGPlayerState.None;
            IsDev = isDev;
            CurseManager = new TABGPlayerCurseManager();
        }

        public void Dropped()
        {
            HasDropped = true;
        }

        /// <summary>
        /// Revive does not restore full health. It sets Health to 15 and clears only the downed
        /// flag.
        /// </summary>
        public void Revive()
        {
            Health = 15;
            IsDowned = false;
        }

        /// <summary>
        /// Virtual so subclasses can add to it. Besides marking the player dead and counting the
        /// death, it replaces all three blessings with -1.
        /// </summary>
        public virtual void Kill()
        {
            IsDead = true;
            NumberOfDeaths++;
            CurseManager.ReplaceBlessings(-1, -1, -1);
        }

        public void AssignAccountIDs(string steamID, string playfabID)
        {
            SteamID = steamID;
            PlayFabID = playfabID;
            Debug.Log("Assigning SteamID to " + PlayerName + ": " + steamID);
            Debug.Log("Assigning PlayfabID to " + PlayerName + ": " + playfabID);
        }

        public void SetPhotonServerName(string name)
        {
            PhotonServerPlayerID = name;
            Debug.Log("Setting PhotonID for player: " + PlayerName + " To: " + PhotonServerPlayerID);
        }

        protected void UnInit()
        {
            Inited = false;
        }

        public void SetInited() => Inited = true;

        public void AddKill() => NumberOfKills += 1;

        public void ResetKills() => NumberOfKills = 0;

        public void UpdateRotation(Vector2 rot) => PlayerRotation = rot;

        public void ChangeWeaponType(int weaponType) => WeaponType = weaponType;

        public void UpdateHealth(float newHealth) => Health = newHealth;

        public abstract void UpdatePosition(Vector3 pos);

        public abstract void UpdateObject(GameObject playerObject);

        /// <summary>
        /// A downed player gets Health reset to 100, and the time is recorded in DownTimeStamp. For
        /// example, a player at 20 health who goes down has 100 until damage or Revive changes it.
        /// </summary>
        public void Down()
        {
            IsDowned = true;
            Health = 100;
            DownTimeStamp = Time.time;
        }

        /// <summary>
        /// Clears both life flags but leaves Health unchanged.
        /// </summary>
        public void Respawn()
        {
            IsDowned = false;
            IsDead = false;
        }

        public void UpdateIndex(byte newIndex) => PlayerIndex = newIndex;

        public void UpdateGroupIndex(byte newIndex) => GroupIndex = newIndex;

        public void UpdateMovementType(byte movement) => MovementType = movement;

        public void UpdateMovementDirection(Vector3 moveDir) => MovementDirection = moveDir;

        public void ChangeAimDownSightState(bool ads) => IsADS = ads;

        /// <summary>
        /// Nothing clamps this, so Health can go below zero. For example, 10 health minus 25 damage
        /// gives -15.
        /// </summary>
        public void TakeDamage(float dmg) => Health -= dmg;

        public void BuffThisDude()
        {
            // Bitwise OR adds the flag and keeps any flags already set. UpdatePlayerState, by
            // contrast, replaces the whole value.
            PlayerState |= TABGPlayerState.Buff;      
        }

        public void TranscendThisDude()
        {
            PlayerState |= TABGPlayerState.Transcended;
        }

        public void UpdatePlayerState(TABGPlayerState playerState)
        {
            PlayerState = playerState;
        }
    }
}
