// Stand-in for the Photon PUN library (Photon.Pun, Photon.Pun.UtilityScripts): the game only
// imports these namespaces and uses nothing from them; these internal types make them exist.
namespace Photon.Pun
{
    internal static class PunStandIn
    {
    }
}

namespace Photon.Pun.UtilityScripts
{
    internal static class UtilityScriptsStandIn
    {
    }
}
