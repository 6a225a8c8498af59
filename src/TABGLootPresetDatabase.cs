/*
 * An asset listing the special-round modifiers that a match can be started with, each found by the
 * index the server sends. It is loaded on first use from Resources and then cached in a static
 * field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class TABGLootPresetDatabase : ScriptableObject
{
    [SerializeField]
    private List<MatchModifier> m_MatchModifiers = new List<MatchModifier>();

    private static TABGLootPresetDatabase instance;

    public static TABGLootPresetDatabase Instance
    {
        get
        {
            if (!instance)
            {
                // Looks for an asset named TABGLootPresetDatabase in a Resources folder.
                instance = (TABGLootPresetDatabase)Resources.Load("TABGLootPresetDatabase");
            }
            return instance;
        }
    }

    /// <summary>
    /// Null when no modifier has that index.
    /// </summary>
    public MatchModifier GetMatchModifier(byte index)
    {
        return m_MatchModifiers.Find(m => m.Index == index);
    }

    [Serializable]
    public class MatchModifier
    {
        public int Index;
        public string ModifierTitle;
        public string ModifierDescription;
        public Sprite Icon;
    }
}
