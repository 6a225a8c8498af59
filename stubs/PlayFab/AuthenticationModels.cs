// Stand-in for the PlayFab SDK (PlayFab): the authentication API's models (PlayFab.AuthenticationModels).
using PlayFab.SharedModels;

namespace PlayFab.AuthenticationModels
{
    public class GetEntityTokenRequest
    {
    }

    public class GetEntityTokenResponse : PlayFabResultCommon
    {
        public string EntityToken;
    }
}
