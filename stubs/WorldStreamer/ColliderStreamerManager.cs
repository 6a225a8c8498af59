// Stand-in for the World Streamer package (global namespace, as in the package):
// ColliderStreamerManager, found by its tag, which keeps the collider scenes that register with it.
// The package's ColliderScene is carried in the game's sources (src/ColliderScene.cs), which this
// library cannot name, so a registered scene is kept as the MonoBehaviour it is.
using System.Collections.Generic;
using UnityEngine;

public class ColliderStreamerManager : MonoBehaviour
{
    public const string COLLIDERSTREAMERMANAGERTAG = "ColliderStreamerManager";

    private List<MonoBehaviour> m_colliderScenes = new List<MonoBehaviour>();

    public void AddColliderScene(MonoBehaviour colliderScene)
    {
        m_colliderScenes.Add(colliderScene);
    }
}
