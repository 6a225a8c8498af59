/*
 * An asset listing arena scene names. It is loaded on first use from Resources and then cached in
 * a static field. Scenes can be read by index, with an index past the end falling back to the
 * first scene, or chosen at random as a byte index.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu]
public class BrawlSceneDatabase : SerializedScriptableObject
{
    [SerializeField]
    private List<string> m_Scenes;

    private static BrawlSceneDatabase instance;

    public static BrawlSceneDatabase Instance
    {
        get
        {
            if (!instance)
            {
                // Looks for an asset named BrawlSceneDatabase in a Resources folder.
                instance = (BrawlSceneDatabase)Resources.Load("BrawlSceneDatabase");
            }
            return instance;
        }
    }

    public int ItemCount => m_Scenes.Count;

    public string GetSceneFromIndex(int index)
    {
        // An index at or past the end returns the first scene, for example index 5 in a list of 3
        // gives scene 0.
        if (index >= m_Scenes.Count)
        {
            return m_Scenes[0];
        }
        return m_Scenes[index];
    }

    public byte GetRandomScene()
    {
        // Random.Range with ints excludes the upper bound, so the result runs from 0 to Count-1.
        return (byte)Random.Range(0, m_Scenes.Count);
    }

    public void SetScenes(List<string> scenes)
    {
        m_Scenes = scenes;
    }
}
