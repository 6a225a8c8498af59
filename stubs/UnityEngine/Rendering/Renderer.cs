// Stand-in for the Unity engine (UnityEngine): Renderer, the base of everything that draws. Nothing is
// drawn: a renderer holds its materials and property block; reading `material` makes the renderer its
// own copy of the shared material on first access, as the engine does; `bounds` is the world box of
// what the renderer shows.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] m_materials = new Material[0];
        private ShaderProperties m_propertyBlock = new ShaderProperties();
        [NonSerialized]
        private readonly List<Material> m_instances = new List<Material>();

        public Bounds bounds
        {
            get { return WorldBounds(); }
        }

        public Material sharedMaterial
        {
            get { return m_materials.Length > 0 ? m_materials[0] : null; }
            set
            {
                if (m_materials.Length == 0)
                {
                    m_materials = new Material[1];
                }
                m_materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_materials.Clone(); }
            set { m_materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material material
        {
            get
            {
                if (m_materials.Length == 0 || m_materials[0] == null)
                {
                    return null;
                }
                return OwnCopy(0);
            }
        }

        private Material OwnCopy(int index)
        {
            Material current = m_materials[index];
            if (m_instances.Contains(current))
            {
                return current;
            }
            Material copy = Material.CopyOf(current);
            copy.name = current.name + " (Instance)";
            m_instances.Add(copy);
            m_materials[index] = copy;
            return copy;
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.m_properties.CopyFrom(m_propertyBlock);
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null)
            {
                m_propertyBlock.Clear();
                return;
            }
            m_propertyBlock.CopyFrom(properties.m_properties);
        }

        /// <summary>The world-space box of what this renderer shows; a renderer with no shape of its own is a point at its position.</summary>
        internal virtual Bounds WorldBounds()
        {
            return new Bounds(transform.position, Vector3.zero);
        }

        internal static Bounds TransformBounds(Bounds local, Matrix4x4 localToWorld)
        {
            Vector3 min = local.min;
            Vector3 max = local.max;
            Bounds result = new Bounds(localToWorld.MultiplyPoint3x4(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
                result.Encapsulate(localToWorld.MultiplyPoint3x4(corner));
            }
            return result;
        }
    }
}
