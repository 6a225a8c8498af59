// Stand-in for the Unity engine (UnityEngine): Shader. There is no shader code here: a shader is a
// name, property names map to ids that stay the same for the run, and the global values that the game
// sets read back.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly ShaderProperties s_globals = new ShaderProperties();

        private Shader()
        {
        }

        public static int PropertyToID(string name)
        {
            return ShaderProperties.IdOf(name);
        }

        public static void SetGlobalFloat(string name, float value)
        {
            s_globals.SetFloat(name, value);
        }

        public static void SetGlobalTexture(string name, Texture value)
        {
            s_globals.SetTexture(name, value);
        }
    }
}
