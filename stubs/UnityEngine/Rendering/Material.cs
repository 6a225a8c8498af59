// Stand-in for the Unity engine (UnityEngine): Material, a shader with property values, keywords, tags
// and a render queue. Nothing is drawn; what the game sets reads back, and Instantiate or a
// renderer's instancing gives a copy its own values.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Material : Object
    {
        private Shader m_shader;
        private ShaderProperties m_properties = new ShaderProperties();
        private List<string> m_keywords = new List<string>();
        private List<string> m_tagNames = new List<string>();
        private List<string> m_tagValues = new List<string>();
        /// <summary>
        /// A fixed 2000 whatever the shader; in Unity a material left at its default render queue
        /// reports the queue its shader sets.
        /// </summary>
        private int m_renderQueue = 2000;

        private Material()
        {
        }

        public Material(Shader shader)
        {
            m_shader = shader;
        }

        /// <summary>A copy with the same shader, values, keywords and tags, as renderer instancing makes.</summary>
        internal static Material CopyOf(Material source)
        {
            Material copy = new Material(source.m_shader);
            copy.m_properties.CopyFrom(source.m_properties);
            copy.m_keywords.AddRange(source.m_keywords);
            copy.m_tagNames.AddRange(source.m_tagNames);
            copy.m_tagValues.AddRange(source.m_tagValues);
            copy.m_renderQueue = source.m_renderQueue;
            // The copy keeps the source's name unchanged, whereas Unity appends " (Instance)" to a
            // renderer's instanced material and "(Clone)" to one made by Instantiate.
            copy.name = source.name;
            return copy;
        }

        public Shader shader
        {
            get { return m_shader; }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public int renderQueue
        {
            get { return m_renderQueue; }
            set { m_renderQueue = value; }
        }

        public void SetFloat(string name, float value)
        {
            m_properties.SetFloat(name, value);
        }

        public void SetInt(string name, int value)
        {
            m_properties.SetFloat(name, value);
        }

        public void SetColor(string name, Color value)
        {
            m_properties.SetVector(name, value);
        }

        private Color GetColor(string name)
        {
            return m_properties.GetVector(name);
        }

        public void SetTexture(string name, Texture value)
        {
            m_properties.SetTexture(name, value);
        }

        public void SetTexture(int nameID, Texture value)
        {
            SetTexture(ShaderProperties.NameOf(nameID), value);
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            m_properties.Get(name).textureOffset = value;
        }

        public Vector2 GetTextureOffset(string name)
        {
            ShaderProperty entry = m_properties.Find(name);
            return entry == null ? Vector2.zero : entry.textureOffset;
        }

        public void SetFloatArray(string name, float[] values)
        {
            m_properties.Get(name).floatArray = values == null ? null : (float[])values.Clone();
        }

        public void SetVectorArray(string name, Vector4[] values)
        {
            m_properties.Get(name).vectorArray = values == null ? null : (Vector4[])values.Clone();
        }

        public void EnableKeyword(string keyword)
        {
            if (!m_keywords.Contains(keyword))
            {
                m_keywords.Add(keyword);
            }
        }

        public void DisableKeyword(string keyword)
        {
            m_keywords.Remove(keyword);
        }

        public void SetOverrideTag(string tag, string val)
        {
            int index = m_tagNames.IndexOf(tag);
            if (string.IsNullOrEmpty(val))
            {
                if (index >= 0)
                {
                    m_tagNames.RemoveAt(index);
                    m_tagValues.RemoveAt(index);
                }
                return;
            }
            if (index >= 0)
            {
                m_tagValues[index] = val;
                return;
            }
            m_tagNames.Add(tag);
            m_tagValues.Add(val);
        }
    }
}
