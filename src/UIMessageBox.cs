using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Message box on the global canvas. Messages wait in a queue and are shown one at a time; the
/// close button hides the current one, runs its action (if any) and shows the next.
/// </summary>
public class UIMessageBox : MonoBehaviour
{
    [SerializeField]
    private GameObject m_Holder;

    [SerializeField]
    private TextMeshProUGUI m_MessageText;

    [SerializeField]
    private Button m_CloseButton;

    private readonly Queue<KeyValuePair<string, Action>> m_Messages = new Queue<KeyValuePair<string, Action>>();

    private Action m_OnClose;

    private bool m_Showing;

    private void Awake()
    {
        m_CloseButton.onClick.AddListener(Close);
        // A message queued before this Awake stays shown.
        m_Holder.SetActive(m_Showing);
    }

    public void QueueMessage(string message)
    {
        QueueMessage(message, null);
    }

    public void QueueMessage(string message, Action onClose)
    {
        m_Messages.Enqueue(new KeyValuePair<string, Action>(message, onClose));
        if (!m_Showing)
        {
            ShowNext();
        }
    }

    public void Close()
    {
        Action onClose = m_OnClose;
        m_OnClose = null;
        m_Showing = false;
        m_Holder.SetActive(false);
        onClose?.Invoke();
        if (!m_Showing)
        {
            ShowNext();
        }
    }

    private void ShowNext()
    {
        if (m_Messages.Count == 0)
        {
            return;
        }
        KeyValuePair<string, Action> next = m_Messages.Dequeue();
        m_MessageText.text = next.Key;
        m_OnClose = next.Value;
        m_Showing = true;
        m_Holder.SetActive(true);
    }
}
