// Stand-in for the Photon Realtime library (Photon.Realtime): the game only imports this namespace
// and uses nothing from it; this internal type makes the namespace exist. The game's own protocol
// types (OperationCode, EventCode, ParameterCode) are imported beside it, so none are declared here.
namespace Photon.Realtime
{
    internal static class RealtimeStandIn
    {
    }
}
