/*
 * Keeps the camera's position override: SetPos moves the camera and records the point in parent
 * space, and LateUpdate drops that record once the camera is no longer being placed. The profile
 * methods only set targetProfile.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class PlayerCamera : MonoBehaviour
{
    public enum PostProfiles
    {
        Default,
        UI
    }

    public PlayerCamera.PostProfiles targetProfile;
   

    private Transform mainCam;

    public bool wasMoved;
    
    internal Vector3 currentPos;

    internal Camera cam;
    void Start()
    {
        cam = GetComponent<Camera>();
    }

    void Update()
    {
    }
    /// <summary>
    /// wasMoved skips exactly one LateUpdate after SetPos, so currentPos survives that frame. After
    /// that, any nonzero local position resets currentPos to zero.
    /// </summary>
    public void LateUpdate()
    {
        if (wasMoved)
        {
            wasMoved = false;
            return;
        }
        if (transform.localPosition != Vector3.zero)
        { 
            currentPos = Vector3.zero;
        }
    }

    public void SetPos(Vector3 setPos)
    {   
        transform.position = setPos;
        currentPos = transform.parent.InverseTransformPoint(setPos);
        wasMoved = true;
    }

    public void SetDefaultPost()
    {
        targetProfile = PlayerCamera.PostProfiles.Default;
    }
    public void SetUIPost()
    {
        targetProfile = PlayerCamera.PostProfiles.UI;
    }
}
