namespace Landfall.Network
{
    /// <summary>
    /// What the current match search asks for.
    /// </summary>
    public struct MatchmakingSettings
    {
        public MatchMode MatchMode;
        public GameMode GameMode;
        public bool FillUpSquad;
        public bool IsPrivate;
        public string PrivateCode;
    }
}
