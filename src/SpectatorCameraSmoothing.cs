/*
 * For players other than the local one, smooths this object's rotation toward its parent's; on the
 * local player it disables itself.
 */
using UnityEngine;

public class SpectatorCameraSmoothing : MonoBehaviour
{
    private Quaternion currentRot;
    
    void Start()
    {
        if (transform.root.GetComponent<Player>() == Player.localPlayer)
        {
            enabled = false;
        }
    }

    void LateUpdate()
    {
        // At 60 fps the factor is 0.05, so each frame closes about 5% of the remaining gap.
        currentRot = Quaternion.Lerp(currentRot, transform.parent.rotation, Time.deltaTime * 3f);
        transform.rotation = currentRot;
    }
}
