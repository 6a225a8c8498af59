namespace Landfall.Network
{
    /// <summary>
    /// Tells whether a misc effect carries two floats or a vector. It takes the place of the
    /// WeaponEffect byte that ClientDoEffect sends under the same code, so each value is the
    /// WeaponEffect that the receiver of the relayed effect reads: Misc or PlayerEffectVector3.
    /// </summary>
    public enum EffectType : byte
    {
        Num = WeaponEffect.Misc,
        Vector3 = WeaponEffect.PlayerEffectVector3
    }
}
