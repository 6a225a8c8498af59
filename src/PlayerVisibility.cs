/*
 * Shows up to three other lobby members on character slots 1 to 3. MembersUpdated is the entry
 * point and matches members to the slot map by PhotonID. It frees the slots of members who left,
 * gives newcomers the lowest free slot, and refreshes gear and ready state for the rest. It then
 * shows every mapped member. Slot 0 is never assigned or hidden here.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Landfall.Network;

public class PlayerVisibility : MonoBehaviour
{
	public Transform[] players;

	public TextMeshProUGUI[] playerNames;

	public GameObject[] playerBalls;

	private Dictionary<SteamPlayerWrapper, int> m_JoinedPlayers = new Dictionary<SteamPlayerWrapper, int>();

	private void Start()
	{
		// Slots 1 to 3 start hidden.
		for (int i = 1; i < 4; i++)
		{
			DisablePlayer(i);
		}
	}

	public void EnablePlayer(int playerID, SteamPlayerWrapper player = null)
	{
		Renderer[] componentsInChildren = players[playerID].GetComponentsInChildren<Renderer>();
		foreach (Renderer renderer in componentsInChildren)
		{
			renderer.gameObject.layer = 0;
		}
		playerNames[playerID].text = player.PlayerName;
		playerBalls[playerID].SetActive(player.Ready);
	}

	public void DisablePlayer(int playerID)
	{
		Renderer[] componentsInChildren = players[playerID].GetComponentsInChildren<Renderer>();
		foreach (Renderer renderer in componentsInChildren)
		{
			renderer.gameObject.layer = 20;
		}
		playerNames[playerID].text = string.Empty;
		playerBalls[playerID].SetActive(value: false);
	}

	public void MembersUpdated(List<SteamPlayerWrapper> otherPlayers)
	{
		List<SteamPlayerWrapper> list = new List<SteamPlayerWrapper>();
		using (Dictionary<SteamPlayerWrapper, int>.Enumerator enumerator = m_JoinedPlayers.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<SteamPlayerWrapper, int> current = enumerator.Current;
				// Leavers are gathered in a list and removed after the loop, because a Dictionary
				// can't be changed while it is being enumerated.
				if (otherPlayers.Find((SteamPlayerWrapper p) => p.PhotonID == current.Key.PhotonID) == null)
				{
					DisablePlayer(current.Value);
					list.Add(current.Key);
					Debug.Log("Player: " + current.Key.PlayerName + " Is no loonger with us...");
				}
			}
		}
		int count = list.Count;
		for (int i = 0; i < count; i++)
		{
			m_JoinedPlayers.Remove(list[i]);
		}
		count = otherPlayers.Count;
		for (int j = 0; j < count; j++)
		{
			// Example: with A on slot 1 and B on slot 2, a list of B and C hides and drops A,
			// refreshes B's gear, and gives C slot 1, the lowest free one.
			if (!IsPlayerInside(otherPlayers[j], out var index))
			{
				Debug.Log("New Player: " + otherPlayers[j].PlayerName);
				AddNewPlayer(otherPlayers[j]);
			}
			else
			{
				UpdateGearForPlayer(index, otherPlayers[j].GearData);
				// Ready state goes on the stored wrapper, found by PhotonID, because ShowPlayers
				// passes the stored key to EnablePlayer, not the incoming one.
				m_JoinedPlayers.Keys.First((SteamPlayerWrapper s) => s.PhotonID == otherPlayers[j].PhotonID).UpdateReady(otherPlayers[j].Ready);
			}
		}
		ShowPlayers();
	}

	private bool IsPlayerInside(SteamPlayerWrapper player, out int index)
	{
		foreach (KeyValuePair<SteamPlayerWrapper, int> mJoinedPlayer in m_JoinedPlayers)
		{
			if (mJoinedPlayer.Key.PhotonID == player.PhotonID)
			{
				index = mJoinedPlayer.Value;
				return true;
			}
		}
		index = -1;
		return false;
	}

	private void ShowPlayers()
	{
		foreach (KeyValuePair<SteamPlayerWrapper, int> mJoinedPlayer in m_JoinedPlayers)
		{
			EnablePlayer(mJoinedPlayer.Value, mJoinedPlayer.Key);
		}
	}

	private void AddNewPlayer(SteamPlayerWrapper player)
	{
		int newPlayerIndex = GetNewPlayerIndex();
		Debug.Log("Adding new player with index: " + newPlayerIndex);
		m_JoinedPlayers.Add(player, newPlayerIndex);
	}

	private int GetNewPlayerIndex()
	{
		// Searches slots 1 to 3 in order and returns -1, with an error log, when all are taken.
		int num = 1;
		int num2 = 4;
		for (int i = num; i < num2; i++)
		{
			if (!m_JoinedPlayers.ContainsValue(i))
			{
				return i;
			}
		}
		Debug.LogError("Cant find index for new player, all is full!??");
		return -1;
	}

	private void UpdateGearForPlayer(int index, int[] gearData)
	{
		Debug.Log("Updating gear for player: " + index);
		CharacterGearHandler component = players[index].GetComponent<CharacterGearHandler>();
		component.RemoveAllGear();
		component.AttachGear(gearData);
	}
}
