/*
 * Editor-created data asset holding one patch's header, icon, timestamp, link and note lines.
 */
using UnityEngine;

namespace Landfall.TABG
{
    [CreateAssetMenu(fileName = "PN_NewPatchNotes", menuName = "TABG/ClientData/Patch Notes", order = 999999)]
    public class PatchNotes : ScriptableObject
    {
        public string HeaderText;
        [Space(10f)]
        public Sprite Icon;
        /// <summary>
        /// ClientInformation parses this string as a UTC date with the invariant culture.
        /// </summary>
        public string PatchTimestamp;
        public string ReadMoreURL;
        [Space(10f)]
        public string[] Notes = new string[0];
    }
}
