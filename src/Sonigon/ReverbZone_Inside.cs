/*
 * Values of the FMOD ReverbZone_Indoor snapshot parameter; None (0) is what the area manager sends
 * when no indoor reverb area holds the player.
 */
namespace Sonigon
{
    public enum ReverbZone_Inside
    {
        None,
        Small,
        Medium,
        Large
    }
}
