// Stand-in for the Post Processing Stack v2 (UnityEngine.Rendering.PostProcessing): PostProcessProfile,
// the asset that holds a list of effect settings.
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    public sealed class PostProcessProfile : ScriptableObject
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public T GetSetting<T>() where T : PostProcessEffectSettings
        {
            foreach (PostProcessEffectSettings setting in settings)
            {
                T result = setting as T;
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }
    }
}
