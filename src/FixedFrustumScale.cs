/*
 * Scales this object with its distance from the local player's camera, based on the scale it had
 * at Awake. It does nothing while there is no player, camera component or camera.
 */
using UnityEngine;

public class FixedFrustumScale : MonoBehaviour {
    #region Fields

    public AnimationCurve scaleFactorOverDistance;
    public float scaleFactor = 0.1f;
    private Vector3 scale;

    #endregion

    #region Methods

    private void Awake() {
        scale = transform.localScale;
    }

    private void LateUpdate() {
        if (Player.localPlayer == null) return;
        if (Player.localPlayer.m_playerCamera == null) return;

        var cam = Player.localPlayer.m_playerCamera.cam;
        if (cam == null) return;
        float distance = Vector3.Distance(transform.position, cam.transform.position);

        // This angle is pi over 2 and its half-tangent is 1, so frustumHeight is 2 times distance.
        // Example: at distance 10 with scaleFactor 0.1 and a curve value of 1, the scale is 2
        // times the original.
        var fovFactorRad = 2 * Mathf.PI / 4f;
        var frustumHeightFactor = Mathf.Tan(fovFactorRad / 2);
        float frustumHeight = 2 * distance * frustumHeightFactor;

        transform.localScale = scale * frustumHeight * scaleFactor * scaleFactorOverDistance.Evaluate(distance);
    }

    #endregion
}
