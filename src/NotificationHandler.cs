/*
 * Prompts wait in m_Notifications while m_Current holds the one on screen. A null m_Current means
 * the panel is hidden and free, and a new prompt shows at once only then. Each answer moves the
 * queue on.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Menu prompts such as lobby invites, shown one at a time in arrival order. Answering one runs
/// its action for that answer and shows the next.
/// </summary>
public class NotificationHandler : MonoBehaviour
{
    public enum NotificationType
    {
        YesNo
    }

    private class Notification
    {
        public string message;
        public NotificationType type;
        public Action onYes;
        public Action onNo;
    }

    public static NotificationHandler Instance;

    public GameObject notificationObject;

    public TextMeshProUGUI messageText;

    public Button yesButton;

    public Button noButton;

    private readonly Queue<Notification> m_Notifications = new Queue<Notification>();

    private Notification m_Current;

    private void Awake()
    {
        // Buttons are wired once here, and the panel stays hidden until the first prompt arrives.
        Instance = this;
        yesButton.onClick.AddListener(OnYes);
        noButton.onClick.AddListener(OnNo);
        notificationObject.SetActive(false);
    }

    public void AddNotification(string message, NotificationType type, Action onYes, Action onNo)
    {
        m_Notifications.Enqueue(new Notification { message = message, type = type, onYes = onYes, onNo = onNo });
        // While a prompt is showing, a new one only waits in the queue.
        if (m_Current == null)
        {
            ShowNext();
        }
    }

    private void ShowNext()
    {
        if (m_Notifications.Count == 0)
        {
            // Clearing m_Current lets the next AddNotification show at once.
            m_Current = null;
            notificationObject.SetActive(false);
            return;
        }
        m_Current = m_Notifications.Dequeue();
        messageText.text = m_Current.message;
        // The no button shows only for YesNo prompts.
        noButton.gameObject.SetActive(m_Current.type == NotificationType.YesNo);
        notificationObject.SetActive(true);
    }

    private void OnYes()
    {
        // The action is read before ShowNext replaces m_Current and runs afterwards, so a prompt
        // it adds waits behind the next one, or shows at once if the queue was empty.
        Action answer = m_Current.onYes;
        ShowNext();
        answer?.Invoke();
    }

    private void OnNo()
    {
        Action answer = m_Current.onNo;
        ShowNext();
        answer?.Invoke();
    }
}
