/*
 * Byte bit flags that can be set at the same time, for example TokyoDrift | Honking = 3. None = 0
 * means neither is set.
 */
using System;

[Flags]
public enum CarDrivingState : byte
{
    None = 0,
    TokyoDrift = 1,
    Honking = 2
}
