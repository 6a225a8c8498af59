namespace Landfall.Network
{
    /// <summary>
    /// Another member of the local player's Steam lobby: name, Photon user key, worn gear as
    /// gear/colour index pairs, and whether they are ready.
    /// </summary>
    public class SteamPlayerWrapper
    {
        public string PlayerName { get; private set; }

        public string PhotonID { get; private set; }

        public int[] GearData { get; private set; }

        public bool Ready { get; private set; }

        public SteamPlayerWrapper(string name, string photonKey, int[] gear, bool ready)
        {
            PlayerName = name;
            PhotonID = photonKey;
            GearData = gear;
            Ready = ready;
        }

        public void UpdateReady(bool ready)
        {
            Ready = ready;
        }
    }
}
