/*
 * Tracks battle pass progress for each pass name. BattlepassStats keeps an array of
 * BattlepassInstanceStats records and finds them by a linear search on passName. Each record turns
 * gained XP into levels through AddXP, using the cost curve in GetXPNeededToLevel, and keeps only
 * the XP left over toward the next level.
 */
using Landfall.TABG;
using PlayFab;
using PlayFab.ClientModels;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Landfall.Network
{
    [System.Serializable]
    public class BattlepassStats  
    {
        public BattlepassInstanceStats[] IntanceStats;

        public BattlepassStats(string selectedPass)
        {
            // A new object starts with exactly one level-0 record, for selectedPass.
            IntanceStats = new BattlepassInstanceStats[1] { new BattlepassInstanceStats(selectedPass) };
        }

        public bool HasPass(string passName)
        {
            for (int i = 0; i < IntanceStats.Length; i++)
            {
                if (IntanceStats[i].passName == passName) return true;
            }

            return false;
        }

        public void AddPass(string passName)
        {
            // The array is rebuilt through a list on every add. AddPass does not check for an
            // existing name, so adding the same name twice gives two records, and the lookups
            // return the first one.
            var listStats = IntanceStats.ToList();
            listStats.Add(new BattlepassInstanceStats(passName));

            IntanceStats = listStats.ToArray();
        }

        public BattlepassInstanceStats GetPass(string passName)
        {
            for (int i = 0; i < IntanceStats.Length; i++)
            {
                if (IntanceStats[i].passName == passName) return IntanceStats[i];
            }

            // The fresh record is not stored in IntanceStats. Later lookups find it only after it
            // is passed to SetStatInstance.
            Debug.Log("Returning new instance of battle pass stats, non recieved from playfab");
            return new BattlepassInstanceStats(passName);
        }

        public void SetStatInstance(BattlepassInstanceStats passInstance)
        {
            var listStats = IntanceStats.ToList();

            // The class does not override Equals, so Contains compares references. Only the very
            // same object is skipped; a different object with the same passName is added.
            if(!listStats.Contains(passInstance))
            {
                listStats.Add(passInstance);
            }

            IntanceStats = listStats.ToArray();
        }
    }
    [System.Serializable]
    public class BattlepassInstanceStats
    {
        public string passName;
        public uint level, xp;

        public BattlepassInstanceStats(string passName)
        {
            this.passName = passName;
            level = 0;
            xp = 0;
        }

        public void AddXP(uint xp)
        {
            this.xp += xp;

            // At most ten levels are gained per call. The loop stops when the remaining XP is less
            // than or equal to the next cost, so an exact match does not level up. Example: adding
            // 10000 at level 0 spends 4800 and reaches level 1, then spends 4896 and reaches level
            // 2, leaving 304 against a cost of 4999.
            for (int i = 0; i < 10; i++)
            {
                uint xpToLevelUp = (uint)Mathf.CeilToInt(GetXPNeededToLevel(level, passName));

                if (this.xp <= xpToLevelUp) break;

                this.xp -= xpToLevelUp;
                level++;
            }
        }

        public static float GetXPNeededToLevel(uint level, string passName)
        {
            // The pass name does not change the result. Level 0 costs (40 + 0) * 120 = 4800, and
            // level 1 costs 40.8 * 120 = 4896.
            return (40f + Mathf.Pow((float)level, 1.05f) * 0.8f) * 120;
        }
    }
}
