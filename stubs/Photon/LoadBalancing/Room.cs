// Stand-in for the Photon LoadBalancing client (ExitGames.Client.Photon.LoadBalancing): the room the
// client is in on the game server. Its properties come from the game server's answer to the create
// or join; its player count follows the actors the game server reports (join and leave events).
using System.Collections.Generic;

namespace ExitGames.Client.Photon.LoadBalancing
{
    public class Room : RoomInfo
    {
        private readonly List<int> m_actors = new List<int>();

        internal Room(string roomName, Hashtable roomProperties) : base(roomName, roomProperties)
        {
        }

        internal void SetActors(int[] actorNumbers)
        {
            m_actors.Clear();
            if (actorNumbers != null)
            {
                m_actors.AddRange(actorNumbers);
            }
            SetPlayerCount(m_actors.Count);
        }

        internal void RemoveActor(int actorNumber)
        {
            m_actors.Remove(actorNumber);
            SetPlayerCount(m_actors.Count);
        }
    }
}
