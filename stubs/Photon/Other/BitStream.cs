// Stand-in for the Photon Chat library (Photon.Chat.Utilities): BitStream, which the game names in
// a using alias and does not otherwise use.
namespace Photon.Chat.Utilities
{
    public class BitStream
    {
    }
}
