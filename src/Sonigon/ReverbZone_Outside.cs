/*
 * Values of the FMOD ReverbZone_Outdoor snapshot parameter; None (0) is what the area manager
 * sends when no outdoor reverb area holds the player.
 */
namespace Sonigon
{
    public enum ReverbZone_Outside
    {
        None,
        Open,
        Forest,
        Town
    }
}
