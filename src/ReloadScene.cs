using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Goes back to the menu scene, build index 0. Reload is the same for a button.
/// </summary>
public class ReloadScene : MonoBehaviour
{
    public void Reload()
    {
        LoadMenuSceneNow();
    }

    public static void LoadMenuSceneNow()
    {
        SceneManager.LoadScene(0);
    }
}
