// Stand-in for the Crest ocean system (Crest): SampleHeightHelper, a query of the water height at
// one position. With the ocean flat (see OceanRenderer), a sample is the sea level; it fails when
// there is no ocean.
using UnityEngine;

namespace Crest
{
    public class SampleHeightHelper
    {
        private Vector3 m_queryPosition;
        private float m_minLength;

        public void Init(Vector3 queryPosition, float minLength = 0f)
        {
            m_queryPosition = queryPosition;
            m_minLength = minLength;
        }

        public bool Sample(ref float height)
        {
            OceanRenderer ocean = OceanRenderer.Instance;
            if (ocean == null)
            {
                return false;
            }
            height = ocean.transform.position.y;
            return true;
        }
    }
}
