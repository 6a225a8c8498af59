// Stand-in for the Unity engine (UnityEngine): ComputeShader and ComputeBuffer. There is no GPU here:
// a compute shader holds the values and bindings set on it and Dispatch runs nothing; a compute buffer
// keeps the data set into it.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class ComputeShader : Object
    {
        private List<string> m_kernels = new List<string>();
        private ShaderProperties m_properties = new ShaderProperties();
        private ShaderProperties m_kernelBindings = new ShaderProperties();

        public ComputeShader()
        {
        }

        /// <summary>The index of a kernel by name; every name is a kernel here, numbered as first asked for.</summary>
        public int FindKernel(string name)
        {
            int index = m_kernels.IndexOf(name);
            if (index < 0)
            {
                m_kernels.Add(name);
                index = m_kernels.Count - 1;
            }
            return index;
        }

        public void SetInt(string name, int val)
        {
            m_properties.SetFloat(name, val);
        }

        public void SetFloat(string name, float val)
        {
            m_properties.SetFloat(name, val);
        }

        public void SetFloats(string name, params float[] values)
        {
            m_properties.Get(name).floatArray = values == null ? null : (float[])values.Clone();
        }

        public void SetVectorArray(string name, Vector4[] values)
        {
            m_properties.Get(name).vectorArray = values == null ? null : (Vector4[])values.Clone();
        }

        public void SetTexture(int kernelIndex, string name, Texture texture)
        {
            m_kernelBindings.SetTexture(kernelIndex + "/" + name, texture);
        }

        public void SetBuffer(int kernelIndex, string name, ComputeBuffer buffer)
        {
            m_kernelBindings.Get(kernelIndex + "/" + name).bufferValue = buffer;
        }

        public void Dispatch(int kernelIndex, int threadGroupsX, int threadGroupsY, int threadGroupsZ)
        {
        }
    }

    public sealed class ComputeBuffer : IDisposable
    {
        private readonly int m_count;
        private readonly int m_stride;
        private Array m_data;

        public ComputeBuffer(int count, int stride)
        {
            m_count = count;
            m_stride = stride;
        }

        public void SetData(Array data)
        {
            m_data = data == null ? null : (Array)data.Clone();
        }

        public void Dispose()
        {
            m_data = null;
        }
    }
}
