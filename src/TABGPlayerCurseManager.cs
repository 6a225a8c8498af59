/*
 * Tracks one player's curses, three blessing slots and a count of each blessing held in the bag.
 * Bag counts live in a dictionary keyed by blessing index. The slots live in a fixed array that
 * starts at -1 each, and curses live in a list that may hold duplicates. The getters return the
 * live collections, so a caller's changes alter this state.
 */
using System.Collections.Generic;
using System.Linq;
using Sirenix.Utilities;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

public class TABGPlayerCurseManager
{
    private Dictionary<int, int> m_CursesInBag;
    private List<int> m_Curses;
    private int[] m_Blessings;
    private const int NUMBER_OF_BLESSINGS = 3;

    public TABGPlayerCurseManager()
    {
        m_Curses = new List<int>();
        m_Blessings = new int[NUMBER_OF_BLESSINGS] { -1, -1, -1 };
        m_CursesInBag = new Dictionary<int, int>();
    }

    public void AddBlessingInBag(int blessingIndex)
    {
        if(m_CursesInBag.ContainsKey(blessingIndex))
        {
            // Repeated adds stack; adding the same index twice gives a count of 2.
            m_CursesInBag[blessingIndex]++;
        }
        else
        {
            m_CursesInBag.Add(blessingIndex, 1);
        }
    }

    public void RemoveBlessingFromBag(int blessingIndex)
    {
        if (m_CursesInBag.ContainsKey(blessingIndex))
        {
            // The decrement has no floor, so removing more than was added makes the count
            // negative, and HasBlessingsInBag returns that value. A key whose count reaches zero
            // stays in the dictionary.
            m_CursesInBag[blessingIndex]--;
        }
        else
        {
            Debug.LogError($"Cannot remove blessing: {blessingIndex} From bag!");
        }
    }

    public int HasBlessingsInBag(int blessingIndex)
    {
        if(m_CursesInBag.ContainsKey(blessingIndex))
        {
            return m_CursesInBag[blessingIndex];
        }
        return 0;
    }

    public void ReplaceBlessings(int b1, int b2, int b3)
    {
        // A new array replaces the old one, so an array returned earlier by GetBlessings no longer
        // reflects the slots.
        m_Blessings = new int[] { b1, b2, b3 };
    }

    public void AddBlessing(int index, int newBlessing)
    {
        // The index must be 0, 1 or 2, or the array access throws IndexOutOfRangeException.
        m_Blessings[index] = newBlessing;
    }

    public void AddCurse(int newCurse)
    {
        m_Curses.Add(newCurse);
    }

    public void RemoveCurse(int curseToRemove)
    {
        if(m_Curses.Contains(curseToRemove))
        {
            // List.Remove drops only the first occurrence, so one call removes one copy of a curse
            // that was added twice.
            m_Curses.Remove(curseToRemove);
        }
    }

    public List<int> GetCurses()
    {
        return m_Curses;
    }

    public int[] GetBlessings()
    {
        return m_Blessings;
    }
}
