// Stand-in for the Unity engine (UnityEngine.Rendering): the shader property values that materials,
// property blocks, compute shaders and the global shader state hold. Nothing is drawn with them;
// what is set reads back. A list of entries (not a dictionary) so that Instantiate's field copy
// gives a copy its own values.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    [Serializable]
    internal sealed class ShaderProperty
    {
        public string name;
        public float floatValue;
        public Vector4 vectorValue;
        public Texture textureValue;
        public Vector2 textureOffset;
        public float[] floatArray;
        public Vector4[] vectorArray;
        public ComputeBuffer bufferValue;
    }

    [Serializable]
    internal sealed class ShaderProperties
    {
        private static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
        private static readonly List<string> s_names = new List<string>();

        public List<ShaderProperty> entries = new List<ShaderProperty>();

        /// <summary>The id of a property name: stable for the run, the same for every caller.</summary>
        public static int IdOf(string name)
        {
            name = name ?? "";
            int id;
            if (!s_ids.TryGetValue(name, out id))
            {
                // Ids here run 1, 2, 3 in the order that names are first asked for; Unity's ids
                // from Shader.PropertyToID are opaque numbers with no such order.
                id = s_names.Count + 1;
                s_ids[name] = id;
                s_names.Add(name);
            }
            return id;
        }

        public static string NameOf(int id)
        {
            return id > 0 && id <= s_names.Count ? s_names[id - 1] : "";
        }

        public ShaderProperty Find(string name)
        {
            foreach (ShaderProperty entry in entries)
            {
                if (entry.name == name)
                {
                    return entry;
                }
            }
            return null;
        }

        public ShaderProperty Get(string name)
        {
            ShaderProperty entry = Find(name);
            if (entry == null)
            {
                entry = new ShaderProperty { name = name };
                entries.Add(entry);
            }
            return entry;
        }

        public void Clear()
        {
            entries.Clear();
        }

        public void CopyFrom(ShaderProperties other)
        {
            entries.Clear();
            foreach (ShaderProperty entry in other.entries)
            {
                entries.Add(new ShaderProperty
                {
                    name = entry.name,
                    floatValue = entry.floatValue,
                    vectorValue = entry.vectorValue,
                    textureValue = entry.textureValue,
                    textureOffset = entry.textureOffset,
                    floatArray = entry.floatArray == null ? null : (float[])entry.floatArray.Clone(),
                    vectorArray = entry.vectorArray == null ? null : (Vector4[])entry.vectorArray.Clone(),
                    bufferValue = entry.bufferValue
                });
            }
        }

        public void SetFloat(string name, float value)
        {
            Get(name).floatValue = value;
        }

        public void SetVector(string name, Vector4 value)
        {
            Get(name).vectorValue = value;
        }

        public Vector4 GetVector(string name)
        {
            ShaderProperty entry = Find(name);
            return entry == null ? Vector4.zero : entry.vectorValue;
        }

        public void SetTexture(string name, Texture value)
        {
            Get(name).textureValue = value;
        }
    }
}
