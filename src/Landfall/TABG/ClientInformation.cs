/*
 * Lazily loads the one ClientInformation asset named "ClientInformation" from Resources and
 * decides whether the latest patch notes should still be shown to the player.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace Landfall.TABG
{
    [CreateAssetMenu(fileName = "ClientInformation", menuName = "TABG/ClientData/ClientInformation", order = 999999)]
    public class ClientInformation : ScriptableObject
    {
        private static ClientInformation _instance = null;
        public static ClientInformation Instance
        {
            get
            {
                if (_instance == null)
                    _instance = Resources.Load("ClientInformation") as ClientInformation;

                return _instance;
            }
        }

        public PatchNotes m_LatestPatchNotes;

        /// <summary>
        /// If there is a newer patch note available that the player did not yet see. Otherwise return null.
        /// </summary>
        public PatchNotes GetNewPatchnote()
        {
            // latest patch timestamp cannot be localized...
            var patch = m_LatestPatchNotes;
            if (patch == null)
                return null;

            // Notes with a timestamp 14 or more days in the past are never shown; for example, a
            // timestamp 20 days back returns null. The timestamp is parsed with the invariant
            // culture as UTC.
            if ((DateTime.UtcNow - DateTime.Parse(patch.PatchTimestamp, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal)).TotalDays >= 14)
                return null;

            var lastShown = PlayerPrefs.GetString("LAST_PATCH_NOTES_SHOWN", string.Empty);
            // The stored name is updated on every call that gets this far, so the same patch is
            // returned once and null after that.
            PlayerPrefs.SetString("LAST_PATCH_NOTES_SHOWN", patch.name);

            return patch.name != lastShown ? patch : null;
        }
    }
}
