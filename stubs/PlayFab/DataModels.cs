// Stand-in for the PlayFab SDK (PlayFab): the data API's models (PlayFab.DataModels), entity objects
// read by entity key.
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.DataModels
{
    public class EntityKey
    {
        public string Id;
        public string Type;
    }

    public class GetObjectsRequest
    {
        public EntityKey Entity;
    }

    public class ObjectResult
    {
        public object DataObject;
        public string ObjectName;
    }

    public class GetObjectsResponse : PlayFabResultCommon
    {
        public Dictionary<string, ObjectResult> Objects;
    }
}
