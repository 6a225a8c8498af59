// Stand-in for the Crest ocean system (Crest): OceanDepthCache, which renders the sea floor's depth
// around it into a texture. Nothing is rendered here, so populating the cache has no effect.
using UnityEngine;

namespace Crest
{
    public class OceanDepthCache : MonoBehaviour
    {
        public void PopulateCache()
        {
        }
    }
}
