namespace TABGPhoton.Common
{
    /// <summary>
    /// Parameter keys of the init request and of its HANDSHAKE_INIT answer.
    /// </summary>
    public enum ParameterKey : byte
    {
        UserID = 14,
        RejectedUserID = 16,
        Data = 17,
        OpCode = 19
    }
}
