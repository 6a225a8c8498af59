/*
 * Box-shaped volume marker that caches its BoxCollider in Awake, replacing any inspector
 * assignment. The field is null when the GameObject has no BoxCollider.
 */
using UnityEngine;

namespace Sonigon
{
    // This class is added to the colliders/geometry we want to define the position of.
    public class AudioVolume : MonoBehaviour
    {
        [Header("Debug")]
        [SerializeField]
        private bool drawDebug;
        [SerializeField]
        private Color debugColor = new Color(1, 0, 0, 0.25f);

        [Header("Add collider here for debug in editor, its found on awake anyway")]
        public BoxCollider cachedBoxCollider;

        private void Awake()
        {
            cachedBoxCollider = GetComponent<BoxCollider>();
        }
    }
}
