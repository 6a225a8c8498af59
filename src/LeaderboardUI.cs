/*
 * Shows PlayFab leaderboards chosen by statistic, scope (top, around the player, friends) and
 * period (all time, monthly). Fetched boards are cached by those three keys. ShowLeaderboard draws
 * a cached board at once, or fetches it and draws it when it arrives. OnEnable shows the all-time
 * top kills board and prefetches every missing combination except monthly level, which is mapped
 * to kills. Drawing destroys the previous cells and spawns one cell from the prefab per entry.
 */
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Landfall.TABG.UI;

public class LeaderboardUI : MonoBehaviour
{
	/// <summary>
	/// ShowLeaderboard(int) casts button indices to this enum, so order matters: Kills is 0 and
	/// Level is 4.
	/// </summary>
	public enum LeaderboardType
	{
		Kills, Wins, Deaths, Losses, Level
	}

	public enum LeaderboardVision
	{
		Top, Adjecent, Friends
	}

	/// <summary>
	/// ShowLeaderboard(bool) relies on Alltime being 0 and Monthly 1.
	/// </summary>
	public enum LeaderboardLength
	{
		Alltime, Monthly
	}

    public GameObject levelButton;

    public TextMeshProUGUI leaderboardHeaderText;
	public GameObject cellPrefab;

	public Transform contentParent;

	List<GameObject> spawnedObjects = new List<GameObject>();

	LeaderboardVision vision;
	LeaderboardType leaderboardType;
	LeaderboardLength leaderboardLength;
	/// <summary>
	/// Incremented on each show request; a fetch callback draws only if no newer request has been
	/// made since.
	/// </summary>
	int showRequestId;

	/// <summary>
	/// A null lookup is treated as not yet fetched; entries persist across enables, so later
	/// enables fetch only what is still missing.
	/// </summary>
	ThreeKeyDictionary<LeaderboardType, LeaderboardVision, LeaderboardLength, List<PlayerLeaderboardEntry>> leaderboards = new ThreeKeyDictionary<LeaderboardType, LeaderboardVision, LeaderboardLength, List<PlayerLeaderboardEntry>>();

	private void OnEnable()
	{
		ShowLeaderboard(LeaderboardType.Kills, LeaderboardVision.Top, LeaderboardLength.Alltime);

		// Prefetches with no callback, so results are only cached, not drawn: 5 × 3 × 2 = 30
		// combinations, minus 3 monthly level ones, 27 at most.
		for (int t = 0; t < (int)LeaderboardType.GetNames(typeof(LeaderboardType)).Length; t++)
		{
			for (int v = 0; v < (int)LeaderboardVision.GetNames(typeof(LeaderboardVision)).Length; v++)
			{
				for (int l = 0; l < LeaderboardLength.GetNames(typeof(LeaderboardLength)).Length; l++)
				{
					var typed = (LeaderboardType)t;
					var vised = (LeaderboardVision)v;
					var leng = (LeaderboardLength)l;

					if (typed == LeaderboardType.Level && leng == LeaderboardLength.Monthly) continue;

					if (leaderboards[typed,vised,leng] == null)
					{
						GetLeaderboard(typed, vised, leng, null);
					}
				}
			}
		}
	}

	public void SetLeaderboardVision(int newVision)
	{
		vision = (LeaderboardVision)newVision;

		ShowLeaderboard(leaderboardType, vision, leaderboardLength);
	}

	public void ShowLeaderboard(int statType)
	{
		ShowLeaderboard((LeaderboardType)statType, vision, leaderboardLength);
	}

    public void ShowLeaderboard(bool monthly)
    {
        ShowLeaderboard(leaderboardType, vision, (LeaderboardLength)(monthly ? 1 : 0));
        // Monthly hides the level button, since monthly level requests fall back to kills.
        levelButton.SetActive(!monthly);
    }

	public void ShowLeaderboard(LeaderboardType statType, LeaderboardVision vision, LeaderboardLength length)
	{
		// A monthly level request falls back to kills, matching the skip in the prefetch loop.
		if (statType == LeaderboardType.Level && length == LeaderboardLength.Monthly) statType = LeaderboardType.Kills;
		int requestId = ++showRequestId;
		
		// A board not cached yet is fetched first and drawn when the result arrives, unless another
		// board was chosen meanwhile; failures are only logged and nothing is drawn.
		if(leaderboards[statType,vision,length] == null)
		{
			GetLeaderboard(statType, vision, length, () =>
			{
				if (requestId != showRequestId) return;
				ShowLeaderboard(statType, vision, length, leaderboards[statType, vision, length]);
			});
			return;
		}
		else
		{
			ShowLeaderboard(statType, vision, length, leaderboards[statType, vision, length]);
		}
	}

	/// <summary>
	/// Fills the cache for one combination with the PlayFab request matching the scope: top 100, 24
	/// around the player, or up to 100 friends. Each request asks for linked accounts so the Steam
	/// name can be shown.
	/// </summary>
	public void GetLeaderboard(LeaderboardType statType, LeaderboardVision vision, LeaderboardLength length, System.Action onDone)
	{
		switch (vision)
		{
			case LeaderboardVision.Top:
				var peerRequest = new GetLeaderboardRequest
				{
					StatisticName = GetStatisticName(statType, length),
					MaxResultsCount = 100,
					ProfileConstraints = new PlayerProfileViewConstraints
					{
						ShowLinkedAccounts = true
					}
				};

				PlayFabClientAPI.GetLeaderboard(peerRequest, result =>
				{
					OnResult(result.Leaderboard);
				}, OnError);

				break;
			case LeaderboardVision.Adjecent:
				var request = new GetLeaderboardAroundPlayerRequest
				{
					StatisticName = GetStatisticName(statType, length),
					MaxResultsCount = 24,
					ProfileConstraints = new PlayerProfileViewConstraints
					{
						ShowLinkedAccounts = true
					}
				};
				PlayFabClientAPI.GetLeaderboardAroundPlayer(request, result =>
				{
					OnResult(result.Leaderboard);
				}, OnError);
				break;
			case LeaderboardVision.Friends:
				var friendRequest = new GetFriendLeaderboardRequest
				{
					StatisticName = GetStatisticName(statType,length),
					MaxResultsCount = 100,
					ProfileConstraints = new PlayerProfileViewConstraints
					{
						ShowLinkedAccounts = true
					}
				};
				PlayFabClientAPI.GetFriendLeaderboard(friendRequest, result =>
				{
					OnResult(result.Leaderboard);
				}, OnError);
				break;
		}

		void OnResult(List<PlayerLeaderboardEntry> players)
		{
			// Stores the list, then calls onDone if given. An error only logs, leaving the entry
			// null and skipping onDone, so a later show request fetches again.
			leaderboards[statType, vision, length] = players;
			onDone?.Invoke();
		}

		void OnError(PlayFabError error)
		{
			Debug.LogError("Error getting leaderboard " + error.ErrorMessage);
		}
	}

	/// <summary>
	/// Records the drawn keys as current, so the single-setting overloads keep the other two
	/// choices.
	/// </summary>
	void ShowLeaderboard(LeaderboardType statType, LeaderboardVision vision, LeaderboardLength length, List<PlayerLeaderboardEntry> players)
	{
		leaderboardType = statType;
		this.vision = vision;
		leaderboardLength = length;

		leaderboardHeaderText.text = statType.ToString();

		for (int i = 0; i < spawnedObjects.Count; i++)
		{
			Destroy(spawnedObjects[i]);
		}
		spawnedObjects.Clear();

		for (int i = 0; i < players.Count; i++)
		{
			// The displayed name is the username of the entry's linked Steam account.
			LinkedPlatformAccountModel steamName = players[i].Profile.LinkedAccounts.Find(p => p.Platform == LoginIdentityProvider.Steam);
			// PlayFab positions start at 0, so the first entry shows rank 1.
			int rank = players[i].Position + 1;
			// Marks the local player's row by comparing PlayFab ids.
			bool isSelf = players[i].PlayFabId == Landfall.Network.PhotonServerConnector .PlayFabID;
			

			GameObject g = Instantiate(cellPrefab, contentParent);

			g.SetActive(true);
			g.GetComponent<LeaderboardUICell>().Configure(steamName.Username, players[i].StatValue, rank, isSelf);

			spawnedObjects.Add(g);
		}
	}

	/// <summary>
	/// Maps a statistic and period to the PlayFab statistic name; monthly appends a suffix, e.g.
	/// Wins monthly gives "PlayerMatchWinsMonthly".
	/// </summary>
	private string GetStatisticName(LeaderboardType type, LeaderboardLength length)
	{
		string stat = "";

		switch (type)
		{
			case LeaderboardType.Kills:
				stat = "PlayerKills";
				break;
			case LeaderboardType.Deaths:
				stat = "PlayerDeaths";
				break;
			case LeaderboardType.Losses:
				stat = "PlayerMatchLosses";
				break;
			case LeaderboardType.Wins:
				stat = "PlayerMatchWins";
				break;
			case LeaderboardType.Level:
				stat = "PlayerLevel";
				break;
		}

		if(length == LeaderboardLength.Monthly)
		{
			stat += "Monthly";
		}

		return stat;
	}
}
