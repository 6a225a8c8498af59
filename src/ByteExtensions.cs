/// <summary>
/// Bit flags packed into a byte; bit 0 is the lowest.
/// </summary>
public static class ByteExtensions
{
    public static bool IsBitSet(this byte b, int bit)
    {
        return (b & (1 << bit)) != 0;
    }

    public static byte SetBit(this byte b, int bit)
    {
        return (byte)(b | (1 << bit));
    }
}
