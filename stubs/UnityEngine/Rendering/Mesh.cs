// Stand-in for the Unity engine (UnityEngine): Mesh and MeshFilter. No geometry is kept: a mesh is a
// named asset with its local bounds, which renderers and mesh colliders read.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Bounds m_bounds;

        public Bounds bounds
        {
            get { return m_bounds; }
            set { m_bounds = value; }
        }
    }

    public sealed class MeshFilter : Component
    {
        private Mesh m_sharedMesh;

        public Mesh sharedMesh
        {
            get { return m_sharedMesh; }
            set { m_sharedMesh = value; }
        }
    }
}
