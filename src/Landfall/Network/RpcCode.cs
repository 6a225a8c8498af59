/*
 * Each value is the byte sent under ServerParameter.SubOperationCode, so the numbers are written
 * out and must be the same for sender and receiver; adding a new code at the end leaves the others
 * unchanged.
 */
namespace Landfall.Network
{
    /// <summary>
    /// Sub-operations of RpcSendMessageToOthers, sent under ServerParameter.SubOperationCode.
    /// </summary>
    public enum RpcCode : byte
    {
        /// <summary>
        /// Zero is also what default(RpcCode) gives.
        /// </summary>
        NetworkPlayerTransmitters = 0,
        SendMessageToOthers = 1,
        SendBossResult = 2,
        ProjectileSyncEvent = 3,
        RequestWithToSoulExchange = 4,
        RequestChangeBlessing = 5,
        RequestResurrection = 6,
        TrapMessage = 7,
        RequestNewHealth = 8,
        RequestSpectate = 9,
        RequestPassiveUpdate = 10,
        ProcEffect = 11,
        SendPlayerStateToServer = 12,
        SendChatMessage = 13,
        SendRevivingState = 14,
        RequestCarDamage = 15,
        RequestPing = 16,
        ReceiveCarUpdateTemp = 17,
        ReceiveCarUpdate = 18,
        SendEquippedItem = 19,
        PlayerFiringLogic = 20,
        ReceivePlayerUpdate = 21,
        SendNewGear = 22,
        SendHealthPickup = 23
    }
}
