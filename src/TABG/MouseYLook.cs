/*
 * Vertical mouse look for the player that has control, while no interface has the focus: the pitch
 * in degrees (positive looks down, as the transform's own x angle) follows the mouse's Y axis at the
 * grenade wheel's sensitivity, stays within the limits, and turns this transform around its local x
 * axis. Other code, such as camera recoil, may add to rotation. Remote players' pitch is set on the
 * transform by the network code instead.
 */
using UnityEngine;

namespace TABG
{
    public class MouseYLook : MonoBehaviour
    {
        public float sensitivity = 1f;
        public float minRotation = -89f;
        public float maxRotation = 89f;

        public float rotation;

        private HasControl hasControl;

        void Start()
        {
            hasControl = GetComponentInParent<HasControl>();
        }

        void Update()
        {
            if ((hasControl != null && !hasControl.hasControl) || Player.IsInterface())
            {
                return;
            }
            rotation -= Input.GetAxis("Mouse Y") * sensitivity * GrenadeWheel.sensitivityMultiplier;
            rotation = Mathf.Clamp(rotation, minRotation, maxRotation);
            transform.localRotation = Quaternion.Euler(rotation, 0f, 0f);
        }
    }
}
