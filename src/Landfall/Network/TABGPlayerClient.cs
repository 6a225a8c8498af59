/*
 * Extends the shared player state with what a client tracks about each player. That includes team
 * index, colour, the spawned object and its hip transform, driving state, equipped item IDs, and
 * catchphrase data. The constructor looks up the display colour and parses a default catchphrase.
 * AssignCatchphrase can overwrite that catchphrase later. UpdateObject must run before PlayerHip
 * or NetworkPlayerHandler are read.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landfall.Network
{
    public class TABGPlayerClient : TABGPlayerBase
    {
        public byte PlayerTeamIndex { get; private set; }

        public NetworkPlayer NetworkPlayerHandler { get; private set; }

        /// <summary>
        /// Time.time of the last accepted position update. UpdatePosition and TimeSinceLastPackage
        /// both read it.
        /// </summary>
        private float TimeOfLastPackage;

        public Vector3 PlayerPositionDelta { get; private set; }

        public Transform PlayerHip { get; private set; }

        public TABGCarClient CurrentCar { get; private set; }

        public bool IsDriving { get; private set; }

        /// <summary>
        /// Maps each equipment slot to an item ID. Slots with no entry fall back to the default
        /// passed into GetEquipable.
        /// </summary>
        public Dictionary<EquipableType, string> Equiped = new Dictionary<EquipableType, string>();

        public int[] GearData { get; private set; }

        public float SinceLastPackageRecieved { get; private set; }

        public Color Colour { get; private set; }
        public string ColourAsHex { get; private set; }

        public string[] catchphraseWords;

        public bool IsImpostor { get; private set; }

        public string catchphraseVoice;

        public float catchphrasePitch;

        public TABGPlayerClient(string pName, byte playerIndex, byte groupIndex,  bool dev, int colour) : base(pName, playerIndex, dev, colour)
        {
            GroupIndex = groupIndex;
            // 255 means no team has been assigned yet. SetPlayerTeamIndex relies on this value.
            PlayerTeamIndex = 255;
            Colour = TABGColourDatabase.Instance.GetColourByIndex(colour);
            // ToHtmlStringRGB gives six hex digits without alpha or a leading #.
            ColourAsHex = ColorUtility.ToHtmlStringRGB(Colour);
            // Every player starts with the catchphrase parsed from the standard key, until
            // AssignCatchphrase replaces all three fields.
            CatchPhraseBank.ParseCatchphrasePlayfabString(PlayfabKeys.STANDARD_CATCHPHRASE, out catchphraseWords, out catchphraseVoice, out catchphrasePitch);
        }

        public void MakeImpostor()
        {
            IsImpostor = true;
        }

        public void ResetImpostor()
        {
            IsImpostor = false;
        }



        public void AssignGearData(int[] data)
        {
            GearData = data;
        }

        public void UpdateDrivingState(bool driving, TABGCarClient currentCar)
        {
            IsDriving = driving;
            CurrentCar = currentCar;
        }

        public void SetPlayerTeamIndex(byte playerTeamIndex)
        {
            // Reassigning a different team is logged as an error, but the new value is still
            // stored. Going from 255 to any team, or setting the same team again, logs nothing.
            if(PlayerTeamIndex != 255 && PlayerTeamIndex != playerTeamIndex)
            {
                Debug.LogError("TeamIndex is changed for player: " + PlayerName + " From teamIndex: " + PlayerTeamIndex + " To: " + playerTeamIndex);
            }

            PlayerTeamIndex = playerTeamIndex;
        }

        public override void UpdatePosition(Vector3 pos)//Call this to update position of player
        {
            // Time.time stays the same within a frame, so a second position update in the same
            // frame is ignored and the first one wins.
            if (Time.time == TimeOfLastPackage)
                return;
            TimeOfLastPackage = Time.time;
            PlayerPosition = pos;
        }

        public override void UpdateObject(GameObject playerObject)
        {
            PlayerObject = playerObject;
            NetworkPlayerHandler = PlayerObject.FetchComponent<NetworkPlayer>();
            // GetComponentInChildren returns null when the object has no Hip, and reading
            // transform would then throw.
            PlayerHip = PlayerObject.GetComponentInChildren<Hip>().transform;
        }

        private GameObject m_DebugObject;
        private GameObject m_SlowDebugObject;

        public void ShowDebug()
        {
            m_DebugObject.SetActive(true);
            m_SlowDebugObject.SetActive(true);
        }

        public void HideDebug()
        {
            m_DebugObject.SetActive(false);
            m_SlowDebugObject.SetActive(false);
        }

        /// <summary>
        /// Seconds since the last position update was accepted.
        /// </summary>
        public float TimeSinceLastPackage()
        {
            return Time.time - TimeOfLastPackage;
        }

        /// <summary>
        /// Overwrites the slot if it already exists, otherwise adds it, so each slot holds at most
        /// one item ID.
        /// </summary>
        public void AssignEquipable(EquipableType equipableType, string itemID)
        {
            if (Equiped.ContainsKey(equipableType))
            {
                Equiped[equipableType] = itemID;
                return;
            }
            Equiped.Add(equipableType, itemID);
        }
        public string GetEquipable(EquipableType equipableType, string standardItemID)
        {
            if (Equiped.ContainsKey(equipableType))
                return Equiped[equipableType];
            return standardItemID;
        }

        public void AssignCatchphrase(string data)
        {
            Debug.Log("Assigned catchphrase: " + data + " to player: " + PlayerName);
            CatchPhraseBank.ParseCatchphrasePlayfabString(data, out catchphraseWords, out catchphraseVoice, out catchphrasePitch);
        }

    }
}
