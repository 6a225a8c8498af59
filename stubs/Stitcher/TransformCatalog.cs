// Stand-in for the skinned-mesh stitcher (Stitcher.Meta): TransformCatalog, the bones of a rig by
// name, gathered from its root down (the first bone of a name is kept).
using System.Collections.Generic;
using UnityEngine;

namespace Stitcher.Meta
{
    public class TransformCatalog : Dictionary<string, Transform>
    {
        public enum RigType
        {
            Human
        }

        private readonly RigType m_rigType;

        public TransformCatalog(Transform root, RigType rigType)
        {
            m_rigType = rigType;
            Catalog(root);
        }

        private void Catalog(Transform transform)
        {
            if (transform == null)
            {
                return;
            }
            if (!ContainsKey(transform.name))
            {
                Add(transform.name, transform);
            }
            for (int i = 0; i < transform.childCount; i++)
            {
                Catalog(transform.GetChild(i));
            }
        }
    }
}
