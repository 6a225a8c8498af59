// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept in the file playerprefs.json under
// Application.persistentDataPath. Values are read from it at first use and written by Save and on quit.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> Ints = new Dictionary<string, int>();
            public Dictionary<string, float> Floats = new Dictionary<string, float>();
            public Dictionary<string, string> Strings = new Dictionary<string, string>();
        }

        private static Store s_store;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); }
        }

        private static Store Values
        {
            get
            {
                if (s_store == null)
                {
                    s_store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) ?? new Store() : new Store();
                }
                return s_store;
            }
        }

        public static void SetInt(string key, int value)
        {
            Remove(key);
            Values.Ints[key] = value;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return Values.Ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Remove(key);
            Values.Floats[key] = value;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            float value;
            return Values.Floats.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Remove(key);
            Values.Strings[key] = value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return Values.Strings.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Values.Ints.ContainsKey(key) || Values.Floats.ContainsKey(key) || Values.Strings.ContainsKey(key);
        }


        public static void Save()
        {
            if (s_store != null)
            {
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(s_store, Formatting.Indented));
            }
        }

        internal static void Unload()
        {
            s_store = null;
        }

        private static void Remove(string key)
        {
            Values.Ints.Remove(key);
            Values.Floats.Remove(key);
            Values.Strings.Remove(key);
        }
    }
}
