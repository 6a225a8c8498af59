/*
 * Switches three configured groups of Streamers between skydiving and grounded settings. Awake
 * caches the parallel-loading and wait-frame values of the tweak list. DoTweakSkydivingStreams
 * disables and unloads the first group, drops the minimum loading range of the second group and
 * speeds up the third. DoTweakGroundedStreams re-enables the groups and restores the cached
 * values.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkydivingStreamTweaker : MonoBehaviour
{
    [SerializeField] private List<Streamer> m_streamersToDisableWhenSkydiving = new List<Streamer>();
    [SerializeField] private List<Streamer> m_streamersToRemoveMinLoadingRangeWhenSkydiving = new List<Streamer>();
    [SerializeField] private List<Streamer> m_streamersToTweakWhenSkydiving = new List<Streamer>();

    private int[] m_cachedMaxParallelLoading;
    /// <summary>
    /// Both arrays line up by index with m_streamersToTweakWhenSkydiving as it was in Awake, so
    /// that list must keep its size and order afterwards.
    /// </summary>
    private int[] m_cachedWaitFrames;

    void Awake()
    {
        m_cachedMaxParallelLoading = new int[m_streamersToTweakWhenSkydiving.Count];
        m_cachedWaitFrames = new int[m_streamersToTweakWhenSkydiving.Count];
        for (int i = 0; i < m_cachedMaxParallelLoading.Length; i++)
        {
            m_cachedMaxParallelLoading[i] = m_streamersToTweakWhenSkydiving[i].maxParallelSceneLoading;
            m_cachedWaitFrames[i] = m_streamersToTweakWhenSkydiving[i].sceneLoadWaitFrames;
        }

    }

    public void DoTweakSkydivingStreams()
    {
        foreach (var streamer in m_streamersToDisableWhenSkydiving)
        {
            streamer.enabled = false;
            // Scenes unloaded here are not reloaded by DoTweakGroundedStreams, which only
            // re-enables the streamer.
            streamer.UnloadAllScenes();
        }
        foreach (var streamer in m_streamersToRemoveMinLoadingRangeWhenSkydiving)
        {
            streamer.useLoadingRangeMin = false;
        }
        foreach (var streamer in m_streamersToTweakWhenSkydiving)
        {
            streamer.maxParallelSceneLoading = 8;
            streamer.sceneLoadWaitFrames = 1;
        }

    }

    public void DoTweakGroundedStreams()
    {
        foreach (var streamer in m_streamersToDisableWhenSkydiving)
        {
            streamer.enabled = true;
        }
        foreach (var streamer in m_streamersToRemoveMinLoadingRangeWhenSkydiving)
        {
            streamer.useLoadingRangeMin = true;
        }

        // Tracks the foreach position so it can index the cached arrays.
        int currentIndex = 0;
        foreach (var streamer in m_streamersToTweakWhenSkydiving)
        {
            streamer.maxParallelSceneLoading = m_cachedMaxParallelLoading[currentIndex];
            streamer.sceneLoadWaitFrames = m_cachedWaitFrames[currentIndex];
            currentIndex++;
        }
    }
}
