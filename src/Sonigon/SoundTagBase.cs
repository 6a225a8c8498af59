/*
 * Base asset for sound tags that returns the asset name. In play mode the name is cached on the
 * first call; in edit mode it is read fresh, so renames show up at once.
 */
using UnityEngine;

namespace Sonigon
{
    public abstract class SoundTagBase : ScriptableObject
    {
        /// <summary>
        /// Not serialized, so the cache is never saved with the asset.
        /// </summary>
        [System.NonSerialized]
        protected string cachedName;

        // Override this
        public virtual string GetName()
        {
            // Caching in editor when we are not playing causes headaches.
            if (Application.isPlaying)
            {
                if (cachedName == null)
                {
                    cachedName = name;
                }

                return cachedName;
            }
            else
            {
                return name;
            }
        }
    }
}
