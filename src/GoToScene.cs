/*
 * Loads the named scene, disconnecting from the network first when goOffline is set.
 */
using Landfall.Network;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GoToScene : MonoBehaviour
{
    public string sceneName = "";

    public bool goOffline;

    [Button]
    public void GoToSceneByName()
    {
        if (goOffline)
        {
            PhotonServerConnector.GoOffline();
        }

        SceneManager.LoadScene(sceneName);
    }
}
