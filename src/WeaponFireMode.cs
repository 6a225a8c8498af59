/// <summary>
/// Fire mode ids stored in Gun.currentFireMode.
/// </summary>
public static class WeaponFireMode
{
    public const int semi = 0;

    public const int burst = 1;

    public const int auto = 2;
}
