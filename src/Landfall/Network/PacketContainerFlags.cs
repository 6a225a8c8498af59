using System;

namespace Landfall.Network
{
    /// <summary>
    /// Which fields an entry of a PLAYER_UPDATE packet carries.
    /// </summary>
    [Flags]
    public enum PacketContainerFlags : byte
    {
        PlayerPosition = 1,
        PlayerRotation = 2,
        PlayerDirection = 4,
        CarPosition = 8,
        CarRotation = 16,
        CarInput = 32,
        All = PlayerPosition | PlayerRotation | PlayerDirection | CarPosition | CarRotation | CarInput
    }
}
