/*
 * Links the menu gravestone to PhotonServerConnector. Typing in the input field stores the text as
 * GraveStoneText, and a stored non-empty text is loaded back into the field at Start. The player's
 * name is written to the name label a few frames later.
 */
using System.Collections;
using Landfall.Network;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class MenuGraveStoneHandler : MonoBehaviour
{
	private void Awake()
	{
		this.inputField.onValueChanged.AddListener(new UnityAction<string>(this.OnValueChanged));
	}

	private void Start()
	{
		base.StartCoroutine(this.SetName());
		string graveStoneText = PhotonServerConnector.GraveStoneText;
		if (graveStoneText != "")
		{
			this.inputField.text = graveStoneText;
			return;
		}
		// With no stored text, the field's current text is saved directly so GraveStoneText
		// matches what is shown.
		this.OnValueChanged(this.inputField.text);
	}

	private IEnumerator SetName()
	{
		// Six zero-second waits delay the name read by several frames, so it picks up PlayerName
		// as it stands by then.
		yield return new WaitForSeconds(0f);
		yield return new WaitForSeconds(0f);
		yield return new WaitForSeconds(0f);
		yield return new WaitForSeconds(0f);
		yield return new WaitForSeconds(0f);
		yield return new WaitForSeconds(0f);
		this.nameText.text = PhotonServerConnector.PlayerName;
		yield break;
	}

	public void OnValueChanged(string text)
	{
		PhotonServerConnector.GraveStoneText = text;
	}

	public TextMeshProUGUI nameText;

	public TMP_InputField inputField;
}
