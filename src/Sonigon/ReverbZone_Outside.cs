/*
 * Values of the FMOD ReverbZone_Outdoor snapshot parameter, as the FMOD project numbers them;
 * the tag assets hold them. The area manager sends 0 when no area of that kind holds the player.
 */
namespace Sonigon
{
    public enum ReverbZone_Outside
    {
    }
}
