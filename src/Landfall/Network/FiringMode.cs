using System;

namespace Landfall.Network
{
    /// <summary>
    /// Fire state sent with a shot. One of Semi, Burst, FullAutoStart and FullAutoStop, plus the
    /// flags that say which extra fields follow.
    /// </summary>
    [Flags]
    public enum FiringMode : byte
    {
        Semi = 1,
        Burst = 2,
        FullAutoStart = 4,
        FullAutoStop = 8,
        ContainsDirection = 16,
        WantsToBeSynced = 32,
        UseBulletEffect = 64
    }
}
