// Stand-in for the World Streamer package (global namespace, as in the package): WorldMover, found
// by its tag, which keeps the objects to move when the world is shifted back to the origin. The
// world is never shifted here; the objects are only kept.
using System.Collections.Generic;
using UnityEngine;

public class WorldMover : MonoBehaviour
{
    public const string WORLDMOVERTAG = "WorldMover";

    private List<Transform> m_objectsToMove = new List<Transform>();

    public void AddObjectToMove(Transform objectToMove)
    {
        m_objectsToMove.Add(objectToMove);
    }
}
