// Stand-in for the Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes): ObscuredPrefs, the
// player prefs whose keys and values the toolkit keeps hidden from plain PlayerPrefs. Here they are
// kept unhidden, all together in one PlayerPrefs entry (a JSON object of key and value), so they
// persist with PlayerPrefs and stay apart from its plain keys.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        private const string StoreKey = "ObscuredPrefs";

        public static void SetString(string key, string value)
        {
            Dictionary<string, string> values = Load();
            values[key] = value;
            Store(values);
        }

        public static string GetString(string key)
        {
            string value;
            return Load().TryGetValue(key, out value) ? value : "";
        }

        public static bool HasKey(string key)
        {
            return Load().ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Dictionary<string, string> values = Load();
            if (values.Remove(key))
            {
                Store(values);
            }
        }

        public static void Save()
        {
            PlayerPrefs.Save();
        }

        private static Dictionary<string, string> Load()
        {
            string json = PlayerPrefs.GetString(StoreKey, "");
            return string.IsNullOrEmpty(json)
                ? new Dictionary<string, string>()
                : JsonConvert.DeserializeObject<Dictionary<string, string>>(json) ?? new Dictionary<string, string>();
        }

        private static void Store(Dictionary<string, string> values)
        {
            PlayerPrefs.SetString(StoreKey, JsonConvert.SerializeObject(values));
        }
    }
}
