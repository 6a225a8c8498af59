// Stand-in for the Crest ocean system (Crest): OceanRenderer, the ocean. Nothing is drawn or
// simulated: the water is flat at the sea level, the height of the ocean's transform. Instance is
// the enabled ocean, as in the library.
using UnityEngine;

namespace Crest
{
    public class OceanRenderer : MonoBehaviour
    {
        public static OceanRenderer Instance { get; private set; }

        private void OnEnable()
        {
            Instance = this;
        }

        private void OnDisable()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
