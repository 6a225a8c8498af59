// Stand-in for the Photon client library (ExitGames.Client.Photon): the level of a message passed to
// DebugReturn.
namespace ExitGames.Client.Photon
{
    public enum DebugLevel : byte
    {
        ERROR = 1,
        WARNING = 2
    }
}
