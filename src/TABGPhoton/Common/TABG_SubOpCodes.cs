/*
 * Gives each kind of routed request a byte id, numbered 0 to 13 with no gaps.
 */
namespace TABGPhoton.Common
{
    /// <summary>
    /// Sub-operations of RouteToServer, sent under ParameterCode.SubOperation.
    /// </summary>
    public enum TABG_SubOpCodes : byte
    {
        RequestPlaneDrop = 0,
        RequestSkydiveLand = 1,
        RequestSeat = 2,
        RequestThrowTalkingRock = 3,
        DataRequest = 4,
        RequestThrow = 5,
        RequestDrop = 6,
        RequestPickupEquip = 7,
        DamageEntity = 8,
        /// <summary>
        /// This is not OperationCode.RequestPingServer (3). This 9 goes under SubOperation, while
        /// that 3 is a top-level operation code.
        /// </summary>
        RequestPingServer = 9,
        StartDefuse = 10,
        StopDefuse = 11,
        PlantBomb = 12,
        BuyWeapon = 13
    }
}
