/*
 * Shows blessings in fixed visualizer slots: AddGloria starts the slot's Init coroutine and
 * RemoveGloria hides the slot's root.
 */
using UnityEngine;

public class GloriaHandler : MonoBehaviour
{
    public BlessingVisualizerInstance[] blessings = new BlessingVisualizerInstance[3];

    private int currentGlorias = 0;

    private static TABGMaterialDatabase m_MaterialDataBase;

    public void AddGloria(Curse blessing, int slot)
    {
        try
        {
            // An exception while starting, such as an out-of-range slot index, is logged instead
            // of thrown.
            StartCoroutine(blessings[slot].Init(blessing));
        }
        catch
        {
            Debug.LogError("Seems like we got a shapes error");
        }
    }

    public void RemoveGloria(int index)
    {
        blessings[index].root.SetActive(false);
    }
}
