// Stand-in for Steamworks.NET (Steamworks): SteamAPI. Init reads the local user from
// steam-settings.json (it fails, as it does without a running Steam client, when the file is
// missing or unreadable); RunCallbacks delivers the queued callbacks and call results.
using System;
using UnityEngine;

namespace Steamworks
{
    public static class SteamAPI
    {
        private static SteamSettings s_settings;

        public static bool Init()
        {
            string failure;
            SteamSettings settings = SteamSettings.Load(out failure);
            if (settings == null)
            {
                Debug.LogWarning("[Steamworks.NET] SteamAPI.Init failed: " + failure);
                return false;
            }
            s_settings = settings;
            return true;
        }

        public static void RunCallbacks()
        {
            if (s_settings == null)
            {
                return;
            }
            SteamDispatch.Run();
        }

        public static void Shutdown()
        {
            s_settings = null;
            SteamDispatch.Clear();
            SteamMatchmaking.Reset();
        }

        /// <summary>Calls before Init throw, as Steamworks.NET does.</summary>
        internal static void RequireInit()
        {
            if (s_settings == null)
            {
                throw new InvalidOperationException("Steamworks is not initialized.");
            }
        }

        internal static SteamSettings Settings
        {
            get
            {
                RequireInit();
                return s_settings;
            }
        }

        internal static CSteamID LocalUser
        {
            get { return new CSteamID(Settings.SteamId); }
        }
    }
}
