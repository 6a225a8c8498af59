// Stand-in for the Unity engine (UnityEngine): Resources. There are no asset files here: Load returns
// what was registered under the path (by the start or a test), else null, as the engine does for a
// missing asset.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();

        /// <summary>Makes an object loadable under a path, as an asset in a Resources folder is.</summary>
        public static void Register(string path, Object asset)
        {
            s_assets[path] = asset;
        }

        public static Object Load(string path)
        {
            Object asset;
            return s_assets.TryGetValue(path, out asset) && asset != null ? asset : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }
    }
}
