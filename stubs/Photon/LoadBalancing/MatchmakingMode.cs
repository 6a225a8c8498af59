// Stand-in for the Photon LoadBalancing client (ExitGames.Client.Photon.LoadBalancing): how
// OpJoinRandomRoom picks among the rooms that fit, with the protocol's values. FillRoom takes the
// oldest room, SerialMatching goes round the rooms in turn, RandomMatching picks any.
namespace ExitGames.Client.Photon.LoadBalancing
{
    public enum MatchmakingMode : byte
    {
        FillRoom = 0,
        SerialMatching = 1,
        RandomMatching = 2
    }
}
