using UnityEngine;

namespace TABG
{
    /// <summary>
    /// Horizontal mouse look of the controlling player: turns this transform, the yaw root of the
    /// look rig, around world up.
    /// </summary>
    public class RotateByMouseInput : MonoBehaviour
    {
        public float sensitivity = 1f;

        private HasControl hasControl;

        private void Start()
        {
            hasControl = transform.root.GetComponent<HasControl>();
        }

        private void Update()
        {
            if (!hasControl.hasControl || Player.IsInterface())
            {
                return;
            }
            transform.Rotate(Vector3.up * Input.GetAxis("Mouse X") * sensitivity * GrenadeWheel.sensitivityMultiplier, Space.World);
        }
    }
}
