// Stand-in for the PlayFab SDK (PlayFab): PlayFabAuthenticationAPI. GetEntityToken answers a token for
// the logged-in player's entity, from the in-process service of PlayFabStandIn.
using System;
using System.Collections.Generic;
using PlayFab.AuthenticationModels;

namespace PlayFab
{
    public static class PlayFabAuthenticationAPI
    {
        public static void GetEntityToken(GetEntityTokenRequest request, Action<GetEntityTokenResponse> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabStandIn.Send("/Authentication/GetEntityToken", true, delegate
            {
                return new GetEntityTokenResponse { EntityToken = PlayFabStandIn.Player.EntityId + "-" + PlayFabStandIn.NewId() };
            }, resultCallback, errorCallback);
        }
    }
}
