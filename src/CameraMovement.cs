using UnityEngine;

/// <summary>
/// The player's camera rig. While aiming down sights the camera moves onto the held weapon's sight
/// and takes its field of view; otherwise it eases back to its rest position and field of view.
/// </summary>
public class CameraMovement : MonoBehaviour
{
    public float adsSpeed = 15f;

    [HideInInspector]
    public PlayerCamera m_Camera;

    /// <summary>
    /// The camera's culling mask outside aiming and the drop transport.
    /// </summary>
    [HideInInspector]
    public int m_normalMask;

    private Camera m_cam;

    private float m_defaultFOV;

    private WeaponHandler m_weaponHandler;

    public bool ADS { get; set; }

    private void Awake()
    {
        m_Camera = GetComponentInChildren<PlayerCamera>(true);
        m_cam = m_Camera.GetComponent<Camera>();
        m_normalMask = m_cam.cullingMask;
        m_defaultFOV = m_cam.fieldOfView;
        m_weaponHandler = transform.root.GetComponent<WeaponHandler>();
    }

    public void SetADS(bool ads)
    {
        ADS = ads;
    }

    private void LateUpdate()
    {
        Transform cameraTransform = m_Camera.transform;
        Vector3 targetPosition = Vector3.zero;
        float targetFOV = m_defaultFOV;
        if (ADS && m_weaponHandler.gunADS)
        {
            targetPosition = cameraTransform.parent.InverseTransformPoint(m_weaponHandler.gunADS.position);
            if (m_weaponHandler.ADSFOV > 0f)
            {
                targetFOV = m_weaponHandler.ADSFOV;
            }
        }
        float t = Mathf.Clamp01(Time.deltaTime * adsSpeed);
        cameraTransform.localPosition = Vector3.Lerp(cameraTransform.localPosition, targetPosition, t);
        m_cam.fieldOfView = Mathf.Lerp(m_cam.fieldOfView, targetFOV, t);
    }
}
