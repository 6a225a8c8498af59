/*
 * Destroys itself as soon as it wakes, so adding it to an object removes it again. Its camera
 * fields are never assigned.
 */
using UnityEngine;

public class DebugVisualScaler : MonoBehaviour
{
    private Camera m_camera;
    private float m_currentCameraSize = -1;
    private ServerCameraMovement m_cameraMovement;

    private void Awake()
    {
        Destroy(this);
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
