// Stand-in for the Post Processing Stack v2 (UnityEngine.Rendering.PostProcessing): the parameter
// holders of effect settings, each holding its value.
using System;

namespace UnityEngine.Rendering.PostProcessing
{
    [Serializable]
    public class ParameterOverride<T>
    {
        public T value;
    }

    [Serializable]
    public sealed class FloatParameter : ParameterOverride<float>
    {
    }
}
