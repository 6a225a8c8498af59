// Stand-in for the Post Processing Stack v2 (UnityEngine.Rendering.PostProcessing): the base of the
// effect settings (an asset, as in the package) and the one effect the game reads, ColorGrading.
namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessEffectSettings : ScriptableObject
    {
    }

    public sealed class ColorGrading : PostProcessEffectSettings
    {
        public FloatParameter postExposure = new FloatParameter { value = 0f };
    }
}
