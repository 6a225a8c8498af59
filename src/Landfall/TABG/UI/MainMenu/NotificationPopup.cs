/*
 * Fades a popup in or out according to an open flag. One second after start, it asks
 * ClientInformation for a new patch note and, if there is one, shows it through the update page.
 * Open and Close only set the flag, and Update does the rest.
 */
using System.Collections;
using UnityEngine;

namespace Landfall.TABG.UI.MainMenu
{
    public class NotificationPopup : MonoBehaviour
    {
        public PatchNotes debugPatchNote;
        public UpdateNotificationPage m_UpdateNotifcationPage;

        private bool open;
        private CanvasGroup canvasGroup;

        private void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        private IEnumerator Start()
        {
            yield return new WaitForSeconds(1f);

            var newPatchNote = ClientInformation.Instance.GetNewPatchnote();

            if (newPatchNote)
            {
                ShowUpdateNotifcation(newPatchNote);
            }
        }

        public void ShowUpdateNotifcation(PatchNotes patchNote)
        {
            m_UpdateNotifcationPage.ShowNotification(patchNote);
            Open();
        }

        private void Open()
        {
            open = true;
        }

        public void Close()
        {
            open = false;
        }

        private void Update()
        {
            // Using unscaled delta time keeps the fade running even when the time scale is zero.
            // At 60 fps, t is 10 × 1/60, so about a sixth of the remaining gap closes each frame.
            // Input is blocked as soon as the flag drops, even while the popup is still visible.
            canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, open ? 1 : 0, 10 * Time.unscaledDeltaTime);
            canvasGroup.blocksRaycasts = open;
            canvasGroup.interactable = open;
        }
    }
}
