namespace TABGPhoton.Common
{
    /// <summary>
    /// Status byte of the HANDSHAKE_INIT answer. Rejected is followed by a second status byte that
    /// gives the reason.
    /// </summary>
    public enum ServerResponse : byte
    {
        Accepted = 0,
        Rejected = 1,
        SquadDontFit = 2
    }
}
