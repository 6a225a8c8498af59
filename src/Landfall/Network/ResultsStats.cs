/*
 * Static store for the current match's summary: kills you made, players who killed you, team
 * count, placement and result. Reset clears it and sets both byte counts back to 255, and
 * GameStarted records the start time in unscaled seconds. AddKill and AddDeath stamp entries
 * relative to that start time, and GameEnded turns the placement into a result.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

namespace Landfall.Network
{
    public static class ResultsStats
    {
        public static ResultsStats.Result reslut = ResultsStats.Result.None;
        public static List<ResultsStats.KillInformation> Kills = new List<ResultsStats.KillInformation>();
        public static List<ResultsStats.KillInformation> Killers = new List<ResultsStats.KillInformation>();
        public static void Reset()
        {
            Kills.Clear();
            Killers.Clear();
            reslut = ResultsStats.Result.None;
            Debug.Log("Reset Stats");
            teamCount = 255;
            teamPlacement = 255;
        }
        public enum Result
        {
            None,
            Defeat,
            Victory,
            Disqualification
        }
        public struct KillInformation
        {
            public string PlayerName;
            public int[] GearData;
            public float Timestamp;
            public string steamID;
            public Pickup weaponEntry;

            public KillInformation(string playerName, string steamID, int[] gearData, int weapon)
            {
                this.weaponEntry = null;
                // Stays float.MinValue until AddKill or AddDeath stamps it.
                this.Timestamp = float.MinValue;
                this.weaponEntry = null;
                this.steamID = steamID;
                this.PlayerName = playerName;
                this.GearData = gearData;
                // Weapon IDs missing from the loot database leave weaponEntry null.
                if (LootDatabase.Instance.HasDataEntry(weapon))
                {
                    this.weaponEntry = LootDatabase.Instance.GetDataEntry(weapon).pickup;
                }
            }
        }
        public static byte teamCount = 255; // It says how many teams in the match
        public static byte teamPlacement = 255; // It says the placement you reached
        public static float timeStarted = float.MinValue;
        public static void GameStarted(byte _teamCount)
        {
            timeStarted = Time.unscaledTime;
            teamCount = _teamCount;
        }
        public static void GameEnded(byte teamPlacing)
        {
            
            teamPlacement = teamPlacing;
            // Only first place counts as Victory; every other placement, including 255, becomes
            // Defeat, and Disqualification is not set here.
            reslut = teamPlacement == 1 ? Result.Victory : Result.Defeat;
        }
        public static void AddKill(KillInformation player)
        {
            // The struct arrives as a copy, and that copy is stamped and stored; a kill 65
            // unscaled seconds after GameStarted gets Timestamp 65.
            player.Timestamp = Time.unscaledTime - timeStarted;
            Kills.Add(player);
        }

        public static void AddDeath(KillInformation killer)
        {
            killer.Timestamp = Time.unscaledTime - timeStarted;
            Killers.Add(killer);
        }
    }
}
