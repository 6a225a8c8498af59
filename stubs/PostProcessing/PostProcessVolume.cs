// Stand-in for the Post Processing Stack v2 (UnityEngine.Rendering.PostProcessing): PostProcessVolume.
// Nothing is drawn. Reading profile gives the volume its own profile, made on first read from
// copies of the shared profile's settings, so changes to it stay off the shared asset.
using System;

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile sharedProfile;

        [NonSerialized]
        private PostProcessProfile m_internalProfile;

        public PostProcessProfile profile
        {
            get
            {
                if (m_internalProfile == null)
                {
                    m_internalProfile = ScriptableObject.CreateInstance<PostProcessProfile>();
                    if (sharedProfile != null)
                    {
                        foreach (PostProcessEffectSettings item in sharedProfile.settings)
                        {
                            m_internalProfile.settings.Add(Object.Instantiate(item));
                        }
                    }
                }
                return m_internalProfile;
            }
            set { m_internalProfile = value; }
        }
    }
}
