// Stand-in for Steamworks.NET (Steamworks): the enums the game reads, with the Steam API's values.
namespace Steamworks
{
    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultFail = 2
    }

    public enum ELobbyType
    {
        k_ELobbyTypePrivate = 0
    }

    public enum EChatEntryType
    {
        k_EChatEntryTypeInvalid = 0,
        k_EChatEntryTypeChatMsg = 1
    }

    public enum EChatRoomEnterResponse
    {
        k_EChatRoomEnterResponseSuccess = 1,
        k_EChatRoomEnterResponseDoesntExist = 2,
        k_EChatRoomEnterResponseNotAllowed = 3,
        k_EChatRoomEnterResponseFull = 4
    }

    [System.Flags]
    public enum EFriendFlags
    {
        k_EFriendFlagImmediate = 0x04
    }
}
