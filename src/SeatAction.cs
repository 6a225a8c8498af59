/// <summary>
/// Byte seat action: GetIn is 0 and GetOut is 1.
/// </summary>
public enum SeatAction : byte
{
    GetIn,
    GetOut
}
