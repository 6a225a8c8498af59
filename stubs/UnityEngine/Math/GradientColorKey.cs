// Stand-in for the Unity engine (UnityEngine): GradientColorKey, a colour at a time (0..1) of a Gradient.
namespace UnityEngine
{
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }
}
