// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects): Blur, the
// camera effect that blurs the picture. Nothing is drawn; it holds its enabled state.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Blur : MonoBehaviour
    {
    }
}
