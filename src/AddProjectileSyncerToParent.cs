/*
 * On Awake, adds a ProjectileSyncWatcher to the parent unless it already has one.
 */
using UnityEngine;

public class AddProjectileSyncerToParent : MonoBehaviour
{
    private void Awake()
    {
        if (!transform.parent.GetComponent<Landfall.Network.ProjectileSyncWatcher>())
        {
            transform.parent.gameObject.AddComponent<Landfall.Network.ProjectileSyncWatcher>();
        }
    }
}
