// Stand-in for Steamworks.NET (Steamworks): the local user and friends that the stand-in's Steam
// client reports, read from Steamworks/steam-settings.json in the stand-in assembly's folder (the
// build copies stubs/Steamworks/steam-settings.json there).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Steamworks
{
    internal sealed class SteamSettings
    {
        private const string FolderName = "Steamworks";
        private const string FileName = "steam-settings.json";

        [JsonProperty("SteamId")]
        public ulong SteamId;

        [JsonProperty("PersonaName")]
        public string PersonaName = string.Empty;

        [JsonProperty("Friends")]
        public List<SteamFriendSettings> Friends = new List<SteamFriendSettings>();

        internal static string FilePath
        {
            get
            {
                string folder = Path.GetDirectoryName(typeof(SteamSettings).Assembly.Location);
                if (string.IsNullOrEmpty(folder))
                {
                    folder = AppContext.BaseDirectory;
                }
                return Path.Combine(folder, FolderName, FileName);
            }
        }

        /// <summary>Reads the settings file; the reason is set and null returned when it is missing or unreadable.</summary>
        internal static SteamSettings Load(out string failure)
        {
            string path = FilePath;
            failure = null;
            if (!File.Exists(path))
            {
                failure = "no settings file at " + path;
                return null;
            }
            try
            {
                SteamSettings settings = JsonConvert.DeserializeObject<SteamSettings>(File.ReadAllText(path));
                if (settings == null)
                {
                    failure = "the settings file " + path + " is empty";
                    return null;
                }
                settings.PersonaName = settings.PersonaName ?? string.Empty;
                settings.Friends = settings.Friends ?? new List<SteamFriendSettings>();
                settings.Friends.RemoveAll(friend => friend == null);
                foreach (SteamFriendSettings friend in settings.Friends)
                {
                    friend.PersonaName = friend.PersonaName ?? string.Empty;
                }
                return settings;
            }
            catch (Exception e)
            {
                failure = "the settings file " + path + " could not be read: " + e.Message;
                return null;
            }
        }
    }

    internal sealed class SteamFriendSettings
    {
        [JsonProperty("SteamId")]
        public ulong SteamId;

        [JsonProperty("PersonaName")]
        public string PersonaName = string.Empty;

        /// <summary>The app the friend is playing; 0 when the friend is not in a game.</summary>
        [JsonProperty("PlayingAppId")]
        public uint PlayingAppId;
    }
}
