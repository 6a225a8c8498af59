/*
 * Fills the update notification with a patch note: the header, an optional icon, and one text line
 * per note cloned from a template. A Read More button appears only when a URL is given. Sibling
 * order puts the notes first, then Read More, then the confirmation button last. Closing is
 * delegated to NotificationPopup, which fades out the whole popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Landfall.TABG.UI.MainMenu
{
    public class UpdateNotificationPage : MonoBehaviour
    {
        [Header("Refrences")]
        public TextMeshProUGUI m_HeaderText;
        public Image m_UpdateIconImage;

        public GameObject m_PatchNotePrefab;
        public GameObject m_ReadMoreButton;
        public Transform m_ConfirmationButton;

        [Space(10)]
        public NotificationPopup NotificationPopup;

        private List<GameObject> m_spawnedObjects = new List<GameObject>();
        private string readMoreURL;

        public void ShowNotification(PatchNotes patchNotes)
        {
            Open();

            this.m_HeaderText.text = patchNotes.HeaderText;
            // A patch note without an icon keeps whatever sprite the image already has.
            this.m_UpdateIconImage.sprite = patchNotes.Icon ? patchNotes.Icon : m_UpdateIconImage.sprite;

            for (int i = 0; i < patchNotes.Notes.Length; i++)
            {
                // Clones go under the template's parent and are appended in note order, so the
                // notes appear in array order.
                var spawnedPatchNote = Instantiate(m_PatchNotePrefab, m_PatchNotePrefab.transform.parent);
                spawnedPatchNote.SetActive(true);
                m_spawnedObjects.Add(spawnedPatchNote);
                spawnedPatchNote.GetComponent<TextMeshProUGUI>().text = patchNotes.Notes[i];
            }

            // The Read More button is shown only when the notes have a link.
            if (!string.IsNullOrEmpty(patchNotes.ReadMoreURL))
            {
                readMoreURL = patchNotes.ReadMoreURL;
                m_ReadMoreButton.SetActive(true);
                // Read More is moved after the notes, and the confirmation button is moved last
                // afterwards, so the confirmation button ends up below Read More.
                m_ReadMoreButton.transform.SetAsLastSibling();
            }
            else
            {
                readMoreURL = null;
                m_ReadMoreButton.SetActive(false);
            }

            m_ConfirmationButton.SetAsLastSibling();
        }

        public void ReadMore()
        {
            Application.OpenURL(readMoreURL);
        }

        public void Open()
        {
            gameObject.SetActive(true);
            // Note clones from an earlier notification are destroyed here, before ShowNotification
            // spawns the new ones.
            ClearObjects();
        }

        public void Close()
        {
            this.NotificationPopup.Close();
        }

        private void ClearObjects()
        {
            for (int i = 0; i < m_spawnedObjects.Count; i++)
            {
                Destroy(m_spawnedObjects[i]);
            }
        }
    }
}
