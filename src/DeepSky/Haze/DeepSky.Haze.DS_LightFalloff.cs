/*
 * Chooses Unity's own light falloff or a quadratic one. Unity is 0, so it is the default.
 */
namespace DeepSky.Haze;

public enum DS_LightFalloff
{
    Unity,
    Quadratic
}
