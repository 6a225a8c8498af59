// Stand-in for the Unity engine (UnityEngine): JsonUtility, done with Newtonsoft.Json under the
// engine's serialization rules: only the fields the engine serializes are read (public or
// [SerializeField], not static, readonly or [NonSerialized], of a serializable type), properties
// never; an object is made with its parameterless constructor if it has one, else without running
// a constructor; fields missing from the text keep their values.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using EngineSerialization = UnityEngine.StandIn.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
        {
            ContractResolver = new EngineFieldContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            NullValueHandling = NullValueHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            TypeNameHandling = TypeNameHandling.None
        };

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }
            Type type = typeof(T);
            // Only MonoBehaviour and ScriptableObject types are refused here, unlike Unity, which
            // throws this ArgumentException for any abstract type and for any type derived from
            // UnityEngine.Object.
            if (typeof(MonoBehaviour).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            try
            {
                if (!(JsonConvert.DeserializeObject(json, s_settings) is Newtonsoft.Json.Linq.JObject))
                {
                    throw new ArgumentException("JSON must represent an object type.");
                }
                return JsonConvert.DeserializeObject<T>(json, s_settings);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        private sealed class EngineFieldContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return EngineSerialization.SerializedFields(objectType)
                    .Where(f => !IsObjectReference(f.FieldType))
                    .Cast<MemberInfo>()
                    .ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                contract.DefaultCreator = () => EngineSerialization.NewInstance(objectType);
                contract.DefaultCreatorNonPublic = false;
                return contract;
            }

            private static bool IsObjectReference(Type type)
            {
                if (type.IsArray)
                {
                    type = type.GetElementType();
                }
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    type = type.GetGenericArguments()[0];
                }
                return typeof(Object).IsAssignableFrom(type);
            }
        }
    }
}
