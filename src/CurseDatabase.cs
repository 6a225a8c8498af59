/*
 * Lists every curse and every blessing the altar can summon, in two arrays whose positions are the
 * indices the network sends. The Instance getter loads the asset from Resources once.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[CreateAssetMenu]
public class CurseDatabase : ScriptableObject
{
    [Serializable]
    public class CurseDataEntry
    {
        public Curse curse;
    }

    [SerializeField] private CurseDataEntry[] m_curses = new CurseDataEntry[0];
    [SerializeField] private CurseDataEntry[] m_blessings = new CurseDataEntry[0];

    static CurseDatabase instance;
    public static CurseDatabase Instance
    {
        get
        {
            if (!instance)
            {
                instance = Resources.Load<CurseDatabase>("CurseDatabase");
            }
            return instance;
        }
    }

    public CurseDataEntry GetCurseDataEntry(int index)
    {
        return m_curses[index];
    }

    public CurseDataEntry GetRandomBlessing()
    {
        return m_blessings[Random.Range(0, m_blessings.Length)];
    }

    /// <summary>
    /// Position of the curse with the same name, or -1.
    /// </summary>
    public int GetCurseIndex(Curse curse)
    {
        return Array.FindIndex(m_curses, e => e.curse.curseName == curse.curseName);
    }

    /// <summary>
    /// Position of the blessing with the same name, or -1.
    /// </summary>
    public int GetBlessingIndex(Curse blessing)
    {
        return Array.FindIndex(m_blessings, e => e.curse.curseName == blessing.curseName);
    }
}
