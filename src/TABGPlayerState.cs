/*
 * Byte bit flags. Buff | Transcended is 3, and None = 0 means neither is set.
 */
using System;

[Flags]
public enum TABGPlayerState : byte
{
    None = 0,
    Buff = 1,
    Transcended = 2
}
