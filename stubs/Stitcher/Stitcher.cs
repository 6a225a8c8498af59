// Stand-in for the skinned-mesh stitcher (Stitcher.Stitching): Stitcher, which puts a piece of
// skinned gear on a character. The gear is parented to the character, keeping its local pose, and
// returned as the stitched objects. Skinned meshes are not drawn here, so there are no bone
// bindings to move onto the character's rig.
using Stitcher.Meta;
using UnityEngine;

namespace Stitcher.Stitching
{
    public static class Stitcher
    {
        public static GameObject[] Stitch(GameObject gear, GameObject root, TransformCatalog catalog)
        {
            gear.transform.SetParent(root.transform, false);
            return new GameObject[] { gear };
        }
    }
}
