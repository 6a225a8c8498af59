// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes come from the start's table,
// where each scene is built by code. A single load destroys what DontDestroyOnLoad did not keep,
// builds the new scene, wakes it and fires sceneLoaded; loads requested during a frame happen at its end.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        private readonly int m_handle;

        internal Scene(int handle)
        {
            m_handle = handle;
        }

        public int handle
        {
            get { return m_handle; }
        }

        public int buildIndex
        {
            get { return SceneManager.BuildIndexOf(m_handle); }
        }

        public string name
        {
            get
            {
                int index = buildIndex;
                return index < 0 ? (m_handle == SceneManager.DontDestroyHandle ? "DontDestroyOnLoad" : "") : SceneManager.s_names[index];
            }
        }

        public string path
        {
            get { return buildIndex < 0 ? "" : SceneUtility.GetScenePathByBuildIndex(buildIndex); }
        }

        /// <summary>
        /// Any handle but 0 counts as valid, even one whose scene a later Single load dropped from
        /// s_loaded; Unity reports an unloaded scene as not valid.
        /// </summary>
        public bool IsValid()
        {
            return m_handle != 0;
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.m_handle == b.m_handle;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.m_handle != b.m_handle;
        }

        public override bool Equals(object other)
        {
            return other is Scene && ((Scene)other).m_handle == m_handle;
        }

        public override int GetHashCode()
        {
            return m_handle;
        }
    }

    public static class SceneManager
    {
        internal const int DontDestroyHandle = -1;
        internal static readonly List<string> s_names = new List<string>();
        internal static readonly Dictionary<int, int> s_loaded = new Dictionary<int, int>();
        private static Action<int> s_builder;
        private static int s_nextHandle = 1;
        private static int s_activeHandle = 1;
        private static readonly List<KeyValuePair<int, LoadSceneMode>> s_pending = new List<KeyValuePair<int, LoadSceneMode>>();
        private static readonly List<AsyncOperation> s_pendingOperations = new List<AsyncOperation>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static int ActiveHandle
        {
            get { return s_activeHandle; }
        }

        /// <summary>The start's scene table: the scene names in build order, and the code that builds a scene's objects.</summary>
        public static void SetBuildScenes(IEnumerable<string> names, Action<int> builder)
        {
            s_names.Clear();
            s_names.AddRange(names);
            s_builder = builder;
        }

        public static int sceneCountInBuildSettings
        {
            get { return s_names.Count; }
        }

        public static Scene GetActiveScene()
        {
            return new Scene(s_activeHandle);
        }

        internal static int BuildIndexOf(int handle)
        {
            int index;
            return s_loaded.TryGetValue(handle, out index) ? index : -1;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= s_names.Count)
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings");
                return;
            }
            s_pending.Add(new KeyValuePair<int, LoadSceneMode>(sceneBuildIndex, mode));
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            int index = IndexOf(sceneName);
            if (index < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            LoadScene(index, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            int index = IndexOf(sceneName);
            if (index < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            AsyncOperation operation = new AsyncOperation();
            s_pendingOperations.Add(operation);
            s_pending.Add(new KeyValuePair<int, LoadSceneMode>(index, mode));
            return operation;
        }

        /// <summary>
        /// Only the file name is kept, so a path in any folder finds the scene of that name; Unity
        /// matches a given path against the build's scene paths.
        /// </summary>
        private static int IndexOf(string sceneName)
        {
            string name = Path.GetFileNameWithoutExtension(sceneName ?? "");
            return s_names.IndexOf(name);
        }

        /// <summary>Loads a scene at once; the start uses it for the first scene.</summary>
        public static void LoadNow(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                Engine.UnloadSceneObjects();
                s_loaded.Clear();
            }
            int handle = s_nextHandle++;
            s_loaded[handle] = sceneBuildIndex;
            if (mode == LoadSceneMode.Single)
            {
                Time.LevelLoaded();
            }
            int previous = s_activeHandle;
            s_activeHandle = handle;
            Engine.BeginBuild();
            try
            {
                if (s_builder != null)
                {
                    s_builder(sceneBuildIndex);
                }
            }
            finally
            {
                if (mode == LoadSceneMode.Additive)
                {
                    s_activeHandle = previous;
                }
                Engine.EndBuild();
            }
            if (sceneLoaded != null)
            {
                sceneLoaded(new Scene(handle), mode);
            }
        }

        /// <summary>Forgets the loaded scenes and the pending loads, as a fresh start has none; the build's scene table stays.</summary>
        internal static void Reset()
        {
            s_loaded.Clear();
            s_pending.Clear();
            s_pendingOperations.Clear();
            s_activeHandle = s_nextHandle;
        }

        internal static void LoadPending()
        {
            while (s_pending.Count > 0)
            {
                KeyValuePair<int, LoadSceneMode> load = s_pending[0];
                s_pending.RemoveAt(0);
                LoadNow(load.Key, load.Value);
            }
            foreach (AsyncOperation operation in s_pendingOperations)
            {
                operation.Complete();
            }
            s_pendingOperations.Clear();
        }
    }

    public static class SceneUtility
    {
        /// <summary>
        /// The path is built from the name under a fixed Assets/Scenes folder; Unity returns the
        /// path the scene has in the build settings.
        /// </summary>
        public static string GetScenePathByBuildIndex(int buildIndex)
        {
            if (buildIndex < 0 || buildIndex >= SceneManager.s_names.Count)
            {
                return "";
            }
            return "Assets/Scenes/" + SceneManager.s_names[buildIndex] + ".unity";
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private bool m_isDone;

        public bool isDone
        {
            get { return m_isDone; }
        }

        /// <summary>
        /// A load is done in one step at the end of the frame, so progress reads only 0 or 1;
        /// Unity's moves through values in between.
        /// </summary>
        public float progress
        {
            get { return m_isDone ? 1f : 0f; }
        }

        protected internal void Complete()
        {
            m_isDone = true;
        }
    }
}
