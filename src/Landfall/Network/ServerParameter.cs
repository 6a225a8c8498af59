namespace Landfall.Network
{
    /// <summary>
    /// Parameter keys of RpcSendMessageToOthers: the RpcCode and its payload.
    /// </summary>
    public enum ServerParameter : byte
    {
        Data = 18,
        SubOperationCode = 19
    }
}
