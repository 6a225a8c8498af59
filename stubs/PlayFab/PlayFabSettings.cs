// Stand-in for the PlayFab SDK (PlayFab): PlayFabSettings. The title id comes from the stand-in's state
// file (PlayFab/playfab-state.json, "TitleId") unless code sets it.
namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static readonly PlayFabApiSettings staticSettings = new PlayFabApiSettings();
    }

    public class PlayFabApiSettings
    {
        private string m_titleId;
        private bool m_titleIdSet;

        public string TitleId
        {
            get { return m_titleIdSet ? m_titleId : PlayFabStandIn.State.TitleId; }
            set
            {
                m_titleId = value;
                m_titleIdSet = true;
            }
        }
    }
}
