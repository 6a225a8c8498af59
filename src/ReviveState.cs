/// <summary>
/// Byte revive phases: Start 0, Stop 1, Finished 2.
/// </summary>
public enum ReviveState : byte
{
    Start,
    Stop,
    Finished
}
