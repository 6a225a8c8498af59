/*
 * Records a friend's name, online flag and room, with setters limited to derived types and the
 * same assembly.
 */
namespace ExitGames.Client.Photon.LoadBalancing
{
    public class FriendInfo
    {
        public string Name { get; protected internal set; }
        public bool IsOnline { get; protected internal set; }
        public string Room { get; protected internal set; }
        public bool IsInRoom
        {
            get { return this.IsOnline && !string.IsNullOrEmpty(this.Room); }
        }

        public override string ToString()
        {
            // Offline takes priority over any room name, and an online friend with an empty room
            // prints as on master.
            return string.Format("{0}\t is: {1}", Name, !this.IsOnline ? "offline" : this.IsInRoom ? "playing" : "on master");
        }
    }
}
