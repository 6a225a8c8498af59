/*
 * Shows a dropdown of the catchphrase voices the player owns and rebuilds it each time it opens.
 * Toggle switches between Open and Close using the open flag. Open first closes the catchphrase
 * list on the shared ui, then plays the in animation and replaces all spawned cells with one cell
 * per owned voice. Close plays the out animation and turns off hover on the existing cells, which
 * stay in place until the next Open destroys them.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Landfall.TABG.UI.Catchphrase
{
    public class CatchphraseVoiceButtonDropdown : MonoBehaviour
    {
        public CatchPhraseUI ui;
        /// <summary>
        /// Template cell. Each clone is parented under the template's own parent, so the clones sit
        /// beside it in the same container.
        /// </summary>
        public GameObject prefab;

        [SerializeField]
        private CurveAnimation m_openCloseAnim;

        private bool open;
        /// <summary>
        /// Holds whatever each cell's Setup returns. ClearList destroys these objects, while Close
        /// only reaches into them to turn hover off.
        /// </summary>
        private List<GameObject> spawnedObjects = new List<GameObject>();

        public void Open()
        {
            ui.CloseList();
            m_openCloseAnim.PlayIn();
            open = true;
            ClearList();
            PopulateList();
        }

        private void PopulateList()
        {
            var voiceList = PlayFabManager.GetPlayerOwnedCatchphraseVoices();

            foreach (var voice in voiceList)
            {
                var catchphraseVoice = CatchPhraseBank.Instance.GetVoiceFromItemID(voice);

                spawnedObjects.Add(Instantiate(prefab, prefab.transform.parent).GetComponent<CatchphraseVoiceCell>().Setup(catchphraseVoice));
            }
        }

        private void ClearList()
        {
            for (int i = 0; i < spawnedObjects.Count; i++)
            {
                Destroy(spawnedObjects[i]);
            }
            spawnedObjects.Clear();
        }

        public void Close()
        {
            m_openCloseAnim.PlayOut();
            open = false;

            for (int i = 0; i < spawnedObjects.Count; i++)
            {
                spawnedObjects[i].GetComponent<CatchphraseVoiceCell>().TurnOffHover();
            }
        }

        public void Toggle()
        {
            if (!open)
            {
                Open();
            }
            else
            {
                Close();
            }
        }
    }
}
