namespace TABGPhoton.Common
{
    /// <summary>
    /// Parameter keys of the routed operations. Data is also the key of every event's payload.
    /// </summary>
    public enum ParameterCode : byte
    {
        Data = 17,
        Content = 18,
        SubOperation = 19,
        GatewayType = 20
    }
}
