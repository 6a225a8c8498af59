/*
 * Shows the message of the day in a child TextMeshPro text. The message is kept in a static field,
 * so a later handler shows the last message set once Start runs.
 */
using System;
using TMPro;
using UnityEngine;

public class MessageOfTheDayHandler : MonoBehaviour
{
	public static MessageOfTheDayHandler Instance { get; private set; }

	private void Awake()
	{
		// A duplicate destroys its whole GameObject and keeps the first handler.
		if (MessageOfTheDayHandler.Instance != null && MessageOfTheDayHandler.Instance != this)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		MessageOfTheDayHandler.Instance = this;
		this.m_MOTD_Text = base.GetComponentInChildren<TextMeshProUGUI>();
	}

	private void Start()
	{
		this.MOTDUpdated();
	}

	public void SetMessageOfTheDay(string message)
	{
		// Setting the static field first lets the text survive this handler being destroyed.
		MessageOfTheDayHandler.m_MOTD = message;
		this.MOTDUpdated();
	}

	private void MOTDUpdated()
	{
		this.m_MOTD_Text.text = MessageOfTheDayHandler.m_MOTD;
	}

	private TextMeshProUGUI m_MOTD_Text;

	private static string m_MOTD;
}
