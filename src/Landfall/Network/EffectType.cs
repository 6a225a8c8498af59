namespace Landfall.Network
{
    /// <summary>
    /// Tells the server whether a misc effect carries two floats or a vector.
    /// </summary>
    public enum EffectType : byte
    {
        Num,
        Vector3
    }
}
