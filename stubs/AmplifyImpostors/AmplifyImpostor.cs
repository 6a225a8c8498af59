// Stand-in for Amplify Impostors (AmplifyImpostors): AmplifyImpostor, the component that bakes its
// renderers into an impostor. Nothing is baked or drawn; the renderers read back as set. The
// package's enums and helpers that the game carries in src/AmplifyImpostors are not repeated here.
using UnityEngine;

namespace AmplifyImpostors
{
    public class AmplifyImpostor : MonoBehaviour
    {
        private Renderer[] m_renderers = new Renderer[0];

        public Renderer[] Renderers
        {
            get { return m_renderers; }
            set { m_renderers = value; }
        }
    }
}
