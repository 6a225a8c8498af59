namespace Landfall.Network
{
    /// <summary>
    /// Photon room-property keys; the match mode and region keys are also PlayerPrefs keys.
    /// </summary>
    public static class TABGKeys
    {
        public static readonly string GAMEMODE_KEY = "GameMode";
        public static readonly string MATCHMODE_KEY = "MatchMode";
        public static readonly string MAP_KEY = "Map";
        public static readonly string REGION_KEY = "Region";
        public static readonly string AUTO_REGION_KEY = "AutoRegion";
        public static readonly string PLAYER_COUNT_KEY = "PlayerCount";
        public static readonly string PRIVATE_GAME_KEY = "PrivateGame";
        public static readonly string ROOM_CODE_KEY = "RoomCode";
    }
}
