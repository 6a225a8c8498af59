// Stand-in for the PlayFab SDK (PlayFab): PlayFabDataAPI. GetObjects answers an entity's objects
// ("Objects" of its player in the state), from the in-process service of PlayFabStandIn.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.DataModels;

namespace PlayFab
{
    public static class PlayFabDataAPI
    {
        /// <summary>
        /// This stub ignores customData, extraHeaders and the request's EscapeObject, and fills
        /// only DataObject; the SDK hands customData back on the result.
        /// </summary>
        public static void GetObjects(GetObjectsRequest request, Action<GetObjectsResponse> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabStandIn.Send("/Object/GetObjects", true, delegate
            {
                if (request.Entity == null)
                {
                    throw PlayFabStandIn.Fail(PlayFabErrorCode.InvalidParams, "Entity: the entity key is missing");
                }
                PlayerAccount owner = PlayFabStandIn.State.FindEntity(request.Entity.Id, request.Entity.Type);
                if (owner == null)
                {
                    throw PlayFabStandIn.Fail(PlayFabErrorCode.InvalidParams, "Entity not found: " + request.Entity.Type + " " + request.Entity.Id);
                }
                return new GetObjectsResponse
                {
                    Objects = owner.Objects.ToDictionary(kv => kv.Key, kv => new ObjectResult { ObjectName = kv.Key, DataObject = kv.Value.DeepClone() })
                };
            }, resultCallback, errorCallback);
        }
    }
}
