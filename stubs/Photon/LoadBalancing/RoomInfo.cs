// Stand-in for the Photon LoadBalancing client (ExitGames.Client.Photon.LoadBalancing): a room as the
// lobby's room list shows it. It is read from the table of properties the master server sends:
// byte keys hold the room's own values (max players, open, visible, player count, removed) and
// string keys the custom properties listed for the lobby.
using ExitGames.Client.Photon.StandIn;

namespace ExitGames.Client.Photon.LoadBalancing
{
    public class RoomInfo
    {
        /// <summary>Set when the master server reports that the room is gone from the list.</summary>
        public bool removedFromList;

        private readonly Hashtable m_customProperties = new Hashtable();
        private byte m_maxPlayers;
        private bool m_isOpen = true;
        private bool m_isVisible = true;
        private int m_playerCount;

        public RoomInfo(string roomName, Hashtable roomProperties)
        {
            Name = roomName;
            CacheProperties(roomProperties);
        }

        public string Name { get; private set; }

        public Hashtable CustomProperties
        {
            get { return m_customProperties; }
        }

        public bool IsOpen
        {
            get { return m_isOpen; }
        }

        public bool IsVisible
        {
            get { return m_isVisible; }
        }

        public byte MaxPlayers
        {
            get { return m_maxPlayers; }
        }

        public int PlayerCount
        {
            get { return m_playerCount; }
        }

        internal void SetPlayerCount(int playerCount)
        {
            m_playerCount = playerCount;
        }

        internal void CacheProperties(Hashtable properties)
        {
            if (properties == null)
            {
                return;
            }

            if (properties.ContainsKey(ProtocolCodes.Removed))
            {
                removedFromList = (bool)properties[ProtocolCodes.Removed];
                if (removedFromList)
                {
                    return;
                }
            }
            if (properties.ContainsKey(ProtocolCodes.MaxPlayers))
            {
                m_maxPlayers = System.Convert.ToByte(properties[ProtocolCodes.MaxPlayers]);
            }
            if (properties.ContainsKey(ProtocolCodes.IsOpen))
            {
                m_isOpen = (bool)properties[ProtocolCodes.IsOpen];
            }
            if (properties.ContainsKey(ProtocolCodes.IsVisible))
            {
                m_isVisible = (bool)properties[ProtocolCodes.IsVisible];
            }
            if (properties.ContainsKey(ProtocolCodes.PlayerCount))
            {
                m_playerCount = System.Convert.ToInt32(properties[ProtocolCodes.PlayerCount]);
            }

            foreach (System.Collections.DictionaryEntry entry in properties)
            {
                if (entry.Key is string)
                {
                    m_customProperties[entry.Key] = entry.Value;
                }
            }
        }

        public override string ToString()
        {
            return string.Format("Room: '{0}' {1},{2} {3}/{4} players.", Name, m_isVisible ? "visible" : "hidden", m_isOpen ? "open" : "closed", m_playerCount, m_maxPlayers);
        }

        public string ToStringFull()
        {
            return string.Format("Room: '{0}' {1},{2} {3}/{4} customProps: {5}", Name, m_isVisible ? "visible" : "hidden", m_isOpen ? "open" : "closed", m_playerCount, m_maxPlayers, m_customProperties);
        }
    }
}
