/*
 * Tracks each team's kills, remaining lives and players during a match, and ranks teams by kills.
 * TeamStandings keeps one TeamWrapper per byte team index and pushes the configured life count
 * onto the teams it holds when InitLives is called. Each TeamWrapper counts its own kills and
 * deaths and rebuilds a short name from its players' names whenever its roster changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Landfall.Network
{
    public class TeamStandings
    {
        public int NumberOfLives { get; private set; }
        public ushort KillsToWin { get; private set; }

        private List<TeamWrapper> teams;

        public TeamStandings()
        {
            teams = new List<TeamWrapper>();
        }

        public void InitKillsToWin(ushort kills)
        {
            KillsToWin = kills;
        }

        /// <summary>
        /// Only teams already added receive the life count; a team added afterwards keeps LivesLeft
        /// at 0 until SetLives is called on it.
        /// </summary>
        public void InitLives(int lives)
        {
            NumberOfLives = lives;

            for (int i = 0, count = teams.Count; i < count; i++)
            {
                teams[i].SetLives(NumberOfLives);
            }
        }

        /// <summary>
        /// An existing entry for the index is returned unchanged, so repeated calls never add a
        /// duplicate team.
        /// </summary>
        public TeamWrapper AddTeam(byte t)
        {
            TeamWrapper team = GetTeamWithIndex(t);
            if (team != null)
            {
                return team;
            }

            team = new TeamWrapper(t);
            teams.Add(team);
            return team;
        }

        public void RemoveTeam(byte t)
        {
            TeamWrapper team = GetTeamWithIndex(t);
            if (team != null)
            {
                teams.Remove(team);
            }
        }

        public TeamWrapper GetTeamWithIndex(byte index)
        {
            return teams.Find(t => t.TeamIndex == index);
        }

        public int GetNumberOfTeams()
        {
            return teams.Count;
        }

        /// <summary>
        /// localTeam is a 1-based rank: with kills 5, 9 and 2 and the local team on 5, the sort
        /// gives 9, 5, 2 and localTeam is 2.
        /// </summary>
        public List<TeamWrapper> GetTopTeams(int nrOfTopTeams, int localTeamIndex,
            out int localTeam)
        {
            List<TeamWrapper> sorted = teams.OrderByDescending(t => t.Kills).ToList();
            int size = sorted.Count;
            // If the local team is absent, the rank stays at the team count, which is the same
            // value as last place.
            localTeam = sorted.Count;
            for (int i = 0; i < size; i++)
            {
                TeamWrapper w = sorted[i];
                if (w.TeamIndex == localTeamIndex)
                {
                    localTeam = i + 1;
                    break;
                }
            }

            List<TeamWrapper> result = new List<TeamWrapper>();

            // Clamping keeps the copy loop within the sorted list; a zero or negative request
            // returns an empty list.
            int toFetch = nrOfTopTeams;
            if (toFetch >= size)
            {
                toFetch = size;
            }

            for (int i = 0; i < toFetch; i++)
            {
                result.Add(sorted[i]);
            }

            return result;
        }
    }

    public class TeamWrapper
    {
        public List<TABGPlayerClient> PlayersInTeam { get; private set; }
        public byte TeamIndex { get; private set; }
        public int Kills { get; private set; }
        public int LivesLeft { get; private set; }
        public string TeamName { get; private set; }

        public TeamWrapper(byte index)
        {
            TeamIndex = index;
            PlayersInTeam = new List<TABGPlayerClient>();
        }

        public void AddPlayerToTeam(TABGPlayerClient client)
        {
            PlayersInTeam.Add(client);
            UpdateTeamName();
        }

        public void RemovePlayerFromTeam(TABGPlayerClient client)
        {
            // The name is rebuilt even when the client was not in the team.
            if (PlayersInTeam.Contains(client))
            {
                PlayersInTeam.Remove(client);
            }

            UpdateTeamName();
        }

        public void SetLives(int lives)
        {
            LivesLeft = lives;
        }

        public void AddKill()
        {
            Kills++;
        }

        public void AddDeath()
        {
            // A team given int.MaxValue lives never loses one.
            if (LivesLeft == int.MaxValue)
            {
                return;
            }

            LivesLeft--;
        }

        /// <summary>
        /// Names are sorted first so the result does not depend on join order; each adds its first
        /// two characters, or "AB" if shorter, so "Zed" and "Bo" give "BoZe".
        /// </summary>
        private void UpdateTeamName()
        {
            TeamName = string.Empty;
            List<string> names = PlayersInTeam.Select(p => p.PlayerName).ToList();

            //Update team names locally for each team to avoid creating strings in Update.
            names.Sort();
            foreach (string nickName in names)
            {
                if (nickName.Length < 2)
                {
                    TeamName += "AB";
                }
                else
                {
                    TeamName += nickName.Substring(0, 2);
                }
            }
        }
    }
}
