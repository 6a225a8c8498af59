/*
 * Byte bit flags that combine, for example InsideCar | Slow = 1 + 4 = 5. None = 0 means no flag is
 * set.
 */
using System;

[Flags]
public enum DrivingState : byte
{
    None = 0,
    InsideCar = 1,
    Driving = 2,
    Slow = 4
}
