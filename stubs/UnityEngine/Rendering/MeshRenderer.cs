// Stand-in for the Unity engine (UnityEngine): MeshRenderer and SkinnedMeshRenderer. A mesh renderer's
// bounds are its MeshFilter's mesh bounds carried into world space by its transform.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
        internal override Bounds WorldBounds()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            if (filter == null || filter.sharedMesh == null)
            {
                return base.WorldBounds();
            }
            return TransformBounds(filter.sharedMesh.bounds, transform.localToWorldMatrix);
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        private bool m_updateWhenOffscreen;

        public bool updateWhenOffscreen
        {
            get { return m_updateWhenOffscreen; }
            set { m_updateWhenOffscreen = value; }
        }
    }
}
