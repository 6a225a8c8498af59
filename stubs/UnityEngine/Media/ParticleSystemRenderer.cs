// Stand-in for the Unity engine (UnityEngine): ParticleSystemRenderer, the renderer that every
// ParticleSystem carries. Nothing is drawn; it holds its materials as every Renderer does.
namespace UnityEngine
{
    public class ParticleSystemRenderer : Renderer
    {
    }
}
