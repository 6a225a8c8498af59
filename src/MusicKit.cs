/*
 * A database entry that holds the FMOD event path picked in the inspector.
 */
using FMODUnity;

public class MusicKit : DatabaseEntry
{
    [EventRef]
    public string soundEvent;
}
