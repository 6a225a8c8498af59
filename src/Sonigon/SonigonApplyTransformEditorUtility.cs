/*
 * Empty MonoBehaviour that adds no behaviour to its GameObject.
 */
using UnityEngine;

namespace Sonigon
{
    public class SonigonApplyTransformEditorUtility : MonoBehaviour
    {
    }
}
