// Stand-in for Odin Inspector and Serializer (Sirenix.OdinInspector): SerializedScriptableObject,
// the ScriptableObject base whose fields Odin serializes. Here it is a plain ScriptableObject.
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public abstract class SerializedScriptableObject : ScriptableObject
    {
    }
}
