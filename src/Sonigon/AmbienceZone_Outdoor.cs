/*
 * Values of the FMOD Ambience_Outdoor parameter; None (0) is what the area manager sends when no
 * outdoor ambience area holds the player.
 */
namespace Sonigon
{
    public enum AmbienceZone_Outdoor
    {
        None,
        Field,
        Forest,
        Town,
        Beach
    }
}
