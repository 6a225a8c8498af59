/*
 * Registers this scene root with the collider streamer manager at Start and, if a world mover
 * exists, adds this transform to the objects it moves.
 */
using UnityEngine;

public class ColliderScene : MonoBehaviour {

    public string sceneName;

	void Start () 
    {
        // The tagged manager must exist, because its lookup is not checked; the world mover below
        // is optional.
        GameObject.FindGameObjectWithTag(ColliderStreamerManager.COLLIDERSTREAMERMANAGERTAG).GetComponent<ColliderStreamerManager>().AddColliderScene(this);

        GameObject worldMover = GameObject.FindGameObjectWithTag(WorldMover.WORLDMOVERTAG);
        if (worldMover)
        {
            worldMover.GetComponent<WorldMover>().AddObjectToMove(transform);
        }
    }
}
