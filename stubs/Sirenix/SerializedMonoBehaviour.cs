// Stand-in for Odin Inspector and Serializer (Sirenix.OdinInspector): SerializedMonoBehaviour, the
// MonoBehaviour base whose fields Odin serializes. Here it is a plain MonoBehaviour.
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public abstract class SerializedMonoBehaviour : MonoBehaviour
    {
    }
}
