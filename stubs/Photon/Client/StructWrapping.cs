// Stand-in for the Photon client library (ExitGames.Client.Photon.StructWrapping): the game only
// imports this namespace and uses nothing from it; this internal type makes the namespace exist.
namespace ExitGames.Client.Photon.StructWrapping
{
    internal static class StructWrappingStandIn
    {
    }
}
