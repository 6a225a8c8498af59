/*
 * Loads world scenes additively when Go is called. The last scene in the build settings is taken
 * as the area scene and loaded through a coroutine. After every requested scene has finished
 * loading, the coroutine resets the streaming instance.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadMainWorldSubScenesAsync : MonoBehaviour
{
    private string m_AreaScene;

    private string[] m_SubScenes;

    private void Awake()
    {
    }

    public void Go()
    {
        FetchScenes();
    }

    private void FetchScenes()
    {
        int sceneCountInBuildSettings = SceneManager.sceneCountInBuildSettings;
        Debug.Log("Fetching Scenes: " + sceneCountInBuildSettings);
        // The area scene must always be the last entry in the build settings, for example index 9
        // when there are 10 scenes.
        m_AreaScene = SceneUtility.GetScenePathByBuildIndex(sceneCountInBuildSettings - 1);
        LoadArea();
    }

    private void LoadArea()
    {
        if (m_AreaScene == null)
        {
            throw new Exception("Area Scene is not found, error!");
        }
        Debug.Log("Loading Area..." + m_AreaScene);
        StartCoroutine(LoadScenesAsync(new string[1] { m_AreaScene }));
    }

    private void LoadSubScenes()
    {
        Debug.Log("Loading Subscenes...");
        StartCoroutine(LoadScenesAsync(m_SubScenes));
    }

    private IEnumerator LoadScenesAsync(string[] scenePaths)
    {
        // Two zero-length realtime waits push the start of loading back by a couple of frames,
        // whatever the time scale.
        yield return new WaitForSecondsRealtime(0f);
        yield return new WaitForSecondsRealtime(0f);
        int nrOfSubScenes = scenePaths.Length;
        for (int i = 0; i < nrOfSubScenes; i++)
        {
            AsyncOperation loadingOp = SceneManager.LoadSceneAsync(scenePaths[i], LoadSceneMode.Additive);
            // Each load is polled until it is done before the next one starts, so scenes load one
            // at a time and in order.
            while (!loadingOp.isDone)
            {
                yield return new WaitForSecondsRealtime(0f);
            }
        }
        // Runs only after every scene in the list has finished loading.
        SoltanixStreaming.instance.ResetStream();
    }

    private void OnDestroy()
    {
    }
}
