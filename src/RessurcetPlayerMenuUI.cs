using System;
using System.Collections.Generic;
using Landfall.Network;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists dead teammates as buttons each time the menu is shown and clears them when it is hidden.
/// Clicking one passes that teammate to the blessing menu.
/// </summary>
public class RessurcetPlayerMenuUI : MonoBehaviour
{
	/// <summary>
	/// Must be called before the object is first enabled, since OnEnable reads the player.
	/// </summary>
	public void Init(NetworkPlayer player, BlessingsMenu menu)
	{
		this.m_BlessingMenu = menu;
		this.m_NetworkPlayer = player;
	}

	private void OnEnable()
	{
		this.Populate();
	}

	private void OnDisable()
	{
		this.Clear();
	}

	/// <summary>
	/// Old cells are cleared first so that showing the menu again does not add duplicates.
	/// </summary>
	private void Populate()
	{
		this.Clear();
		List<TABGPlayerClient> deadTeamMates = this.m_NetworkPlayer.GetDeadTeamMates();
		for (int i = deadTeamMates.Count, j = 0; j < i; j++)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.m_cell);
			gameObject.GetComponentInChildren<TextMeshProUGUI>().text = deadTeamMates[j].PlayerName;
			// Each listener captures its own copy of the teammate. Capturing j would leave every
			// button reading j's final value.
			TABGPlayerClient deadTeamMate = deadTeamMates[j];
			gameObject.GetComponent<Button>().onClick.AddListener(delegate()
			{
				this.OnTeamMateClicked(deadTeamMate);
			});
			// m_cell is a template, so each copy is parented to the grid and then activated.
			gameObject.transform.SetParent(this.m_Grid, true);
			gameObject.SetActive(true);
		}
	}

	private void OnTeamMateClicked(TABGPlayerClient player)
	{
		this.m_BlessingMenu.ClickedTeamMate(player);
	}

	private void Clear()
	{
		// Goes from the last child to the first so that the indices stay valid.
		for (int i = this.m_Grid.childCount - 1; i >= 0; i--)
		{
			UnityEngine.Object.Destroy(this.m_Grid.GetChild(i).gameObject);
		}
	}

	[SerializeField]
	private Transform m_Grid;

	[SerializeField]
	private GameObject m_cell;

	private BlessingsMenu m_BlessingMenu;

	private NetworkPlayer m_NetworkPlayer;
}
