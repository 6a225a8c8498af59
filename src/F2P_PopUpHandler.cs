/*
 * Shows a one-time supporter pop-up in the menu. SetFounderType maps the player's pack to a
 * FounderType. Update shows the pop-up once the type is not None, it has not been shown before,
 * and the menu camera sequence reports the menu as in. PressButton pages through objs with a
 * CurveAnimation and ignores presses while one is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class F2P_PopUpHandler : MonoBehaviour
{
	public enum FounderType
	{
		None,
		Founder,
		PayedFounder
	}

	public bool isFounder = true;

	private bool hasShown;

	public static F2P_PopUpHandler instance;

	private FounderType founderType;

	public System.Action<FounderType> showAction;

	private int current;

	public GameObject[] objs;

	private bool isAnim;

	public void SetFounderType(PlayerType typeToSet)
	{
		switch (typeToSet)
		{
		case PlayerType.TABG_FreePack:
			founderType = FounderType.None;
			break;
		case PlayerType.TABG_Premium_Pack:
			founderType = FounderType.PayedFounder;
			break;
		case PlayerType.TABG_Founders_Pack:
			founderType = FounderType.Founder;
			break;
		default:
			founderType = FounderType.None;
			break;
		}
	}

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		// The FoundersShown preference persists, so the pop-up appears at most once across
		// sessions.
		hasShown = PlayerPrefs.GetInt("FoundersShown", 0) == 1;
	}

	private void Update()
	{
		if (founderType != FounderType.None && !hasShown && MenuCamSequence.instance.MenuIsIn())
		{
			Show();
		}
	}

	private void Show()
	{
		// The flag is saved before the action and the child are shown, so even a failed show is
		// not retried.
		PlayerPrefs.SetInt("FoundersShown", 1);
		showAction?.Invoke(founderType);
		hasShown = true;
		base.transform.GetChild(0).gameObject.SetActive(value: true);
	}

	public void PressButton()
	{
		if (!isAnim)
		{
			StartCoroutine(IPressButton());
		}
	}

	/// <summary>
	/// For PayedFounder, presses 1 and 2 each play a boop and move from page 0 to 1 and then to 2,
	/// and press 3 plays out. For other types, press 2 plays out and still switches page 1 to 2.
	/// </summary>
	private IEnumerator IPressButton()
	{
		isAnim = true;
		current++;
		if (current == 1)
		{
			GetComponentInChildren<CurveAnimation>().PlayBoop();
		}
		if (current == 2)
		{
			if (founderType == FounderType.PayedFounder)
			{
				GetComponentInChildren<CurveAnimation>().PlayBoop();
			}
			else
			{
				GetComponentInChildren<CurveAnimation>().PlayOut();
			}
		}
		if (current == 3)
		{
			GetComponentInChildren<CurveAnimation>().PlayOut();
		}
		// Realtime wait of one sixth of a second, unaffected by the time scale; isAnim blocks
		// presses until it ends.
		yield return new WaitForSecondsRealtime(0.16666667f);
		if (current == 1)
		{
			objs[0].SetActive(value: false);
			objs[1].SetActive(value: true);
		}
		if (current == 2)
		{
			objs[1].SetActive(value: false);
			objs[2].SetActive(value: true);
		}
		isAnim = false;
	}
}
