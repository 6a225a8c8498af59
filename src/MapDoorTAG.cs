/*
 * Opens a map door by playing the CodeAnimationTABG on the same object.
 */
using UnityEngine;

public class MapDoorTAG : MonoBehaviour
{
    public void OpenDoor()
    {
        GetComponent<CodeAnimationTABG>().Play();
    }
}
