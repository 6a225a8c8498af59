namespace Landfall.Network
{
    /// <summary>
    /// Why matchmaking failed; the values are cast from ints by PhotonLoadBalancingClient.
    /// </summary>
    public enum ConnectionError
    {
        None,
        Master,
        RoomJoin,
        ServerBusy,
        CantFindPrivateMatch,
        NoCode
    }
}
