// Stand-in for the PlayFab SDK (PlayFab): the base of the result models, which writes a result as JSON.
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PlayFab.SharedModels
{
    public class PlayFabResultCommon
    {
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, new StringEnumConverter());
        }
    }
}
