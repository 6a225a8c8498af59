/*
 * The names are sample counts, but the stored values are 0 to 3, not 4 to 32. For example, x16 is
 * stored as 2.
 */
namespace DeepSky.Haze;

public enum DS_SamplingQuality
{
    x4,
    x8,
    x16,
    x32
}
