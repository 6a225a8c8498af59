// Stand-in for the Unity engine (UnityEngine): MaterialPropertyBlock, per-renderer property values set
// on top of the materials. A renderer keeps a copy of the block it is given and hands a copy back.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class MaterialPropertyBlock
    {
        internal readonly ShaderProperties m_properties = new ShaderProperties();

        public void SetFloat(string name, float value)
        {
            m_properties.SetFloat(name, value);
        }
    }
}
