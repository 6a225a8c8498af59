/*
 * Applies one shared material to both the normal and buff skinned renderers, skipping whichever is
 * unassigned. Assigning sharedMaterial sets the material reference rather than a per-renderer
 * instance.
 */
using UnityEngine;

public class PlayerMaterialSwapper : MonoBehaviour
{
    [SerializeField]
    private SkinnedMeshRenderer m_normalRenderer;
    [SerializeField]
    private SkinnedMeshRenderer m_buffRenderer;

    public void SetMaterial(Material m)
    {
        if(m_normalRenderer)
        {
            m_normalRenderer.sharedMaterial = m;
        }

        if (m_buffRenderer)
        {
            m_buffRenderer.sharedMaterial = m;
        }
    }
}
