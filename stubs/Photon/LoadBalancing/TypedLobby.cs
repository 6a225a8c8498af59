// Stand-in for the Photon LoadBalancing client (ExitGames.Client.Photon.LoadBalancing): a lobby,
// named by its name and type. The default lobby has an empty name and the Default type.
namespace ExitGames.Client.Photon.LoadBalancing
{
    public class TypedLobby
    {
        public static readonly TypedLobby Default = new TypedLobby();

        public string Name { get; protected set; }

        public LobbyType Type { get; protected set; }

        internal TypedLobby()
        {
            Name = string.Empty;
            Type = LobbyType.Default;
        }

        public TypedLobby(string name, LobbyType type)
        {
            Name = name;
            Type = type;
        }

        internal bool IsDefault
        {
            get { return string.IsNullOrEmpty(Name); }
        }

        public override string ToString()
        {
            return string.Format("lobby '{0}'[{1}]", Name, Type);
        }
    }
}
