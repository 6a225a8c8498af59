// Stand-in for TextMesh Pro (TMPro): TextMeshPro, the TextMesh Pro text placed in the world. As in the
// engine, its object carries a MeshRenderer, which is given the font's material (one material shared
// by every such text, as with a single font asset) when it has none.
using UnityEngine;

namespace TMPro
{
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMeshPro : TMP_Text
    {
        private static Material s_fontMaterial;

        protected override void Awake()
        {
            base.Awake();
            MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
            if (meshRenderer != null && meshRenderer.sharedMaterial == null)
            {
                if (s_fontMaterial == null)
                {
                    s_fontMaterial = new Material((Shader)null);
                    s_fontMaterial.name = "Font Material";
                }
                meshRenderer.sharedMaterial = s_fontMaterial;
            }
        }
    }
}
