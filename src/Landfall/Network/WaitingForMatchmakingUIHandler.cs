/*
 * Shows a matchmaking status overlay. Awake finds the child text and the Holder object, wires the
 * first child Button to ReloadScene.Reload and starts hidden. UpdateText then picks a message for
 * the JoinState and shows the holder.
 */
using Landfall.TABG;
using UnityEngine;
using UnityEngine.UI;
using Photon.Realtime;
using UnityEngine.Events;
using TMPro;

namespace Landfall.Network
{
    public class WaitingForMatchmakingUIHandler : MonoBehaviour
    {
        GameObject m_CanvasHolder;
        TextMeshProUGUI m_TextObject;

        private void Awake()
        {
            InitReferences();
        }

        void InitReferences()
        {

            // The true argument lets these lookups find components under inactive children, which
            // matters because Holder is hidden.
            m_TextObject = GetComponentInChildren<TextMeshProUGUI>(true);
            m_CanvasHolder = transform.Find("Holder").gameObject;

            GetComponentInChildren<Button>(true).onClick.AddListener(FindObjectOfType<ReloadScene>().Reload);

            Hide();
        }

        void Show()
        {
            m_CanvasHolder.SetActive(true);
        }
        public void Hide()
        {
            m_CanvasHolder.SetActive(false);
        }

        public void UpdateText(JoinState newState)
        {
            
            // States not listed here keep the previous text, but the holder is still shown.
            switch (newState)
            {

                case JoinState.Searching:
                    m_TextObject.text = "SEARCHING FOR MATCH...";
                    break;
                case JoinState.Created:
                    m_TextObject.text = "CREATED MATCH, WAITING FOR SERVER...";
                    break;
                case JoinState.Joined:
                    m_TextObject.text = "JOINED MATCH, WAITING FOR SERVER...";
                    break;
            }
            Show();
        }





    }
}
