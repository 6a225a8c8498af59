// Stand-in for the Unity engine (UnityEngine): Application. The data folders come from the
// environment variables UNITY_DATA_PATH and UNITY_PERSISTENT_DATA_PATH, defaulting to "Data" and
// "PersistentData" under the working directory; isEditor is true when UNITY_EDITOR is "1", a run that
// stands in for the editor's play mode; Quit ends the stand-in's frame loop.
using System;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Application
    {
        public static string dataPath
        {
            get { return Folder("UNITY_DATA_PATH", "Data"); }
        }

        public static string persistentDataPath
        {
            get { return Folder("UNITY_PERSISTENT_DATA_PATH", "PersistentData"); }
        }

        public static bool isEditor
        {
            get { return Environment.GetEnvironmentVariable("UNITY_EDITOR") == "1"; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>The last address given to OpenURL; no browser is opened.</summary>
        public static string OpenedUrl { get; private set; }

        public static void OpenURL(string url)
        {
            OpenedUrl = url;
            Debug.Log("OpenURL: " + url);
        }

        public static void Quit()
        {
            Engine.RequestQuit();
        }

        private static string Folder(string variable, string fallback)
        {
            string path = Environment.GetEnvironmentVariable(variable);
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(Directory.GetCurrentDirectory(), fallback);
            }
            path = Path.GetFullPath(path).Replace('\\', '/');
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
