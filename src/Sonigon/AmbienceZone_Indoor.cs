/*
 * Values of the FMOD Ambience_Indoor parameter; None (0) is what the area manager sends when no
 * indoor ambience area holds the player.
 */
namespace Sonigon
{
    public enum AmbienceZone_Indoor
    {
        None,
        Room,
        Hall,
        Basement
    }
}
