/*
 * Byte that follows an Add marker message: Ping is 0, Marker 1.
 */
namespace Landfall.Network
{
    public enum MarkerType : byte
    {
        Ping,
        Marker
    }
}
