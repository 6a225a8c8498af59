/*
 * Swings an eye within a small disc around its rest position. Update adds the body's Rigidbody
 * velocity and a pull toward target, or back to rest, into a velocity kept flat against the
 * parent's forward axis. It then limits the eye to movementRadius, and FixedUpdate damps the
 * velocity on every physics step.
 */
using UnityEngine;

namespace ProceduralRobots
{
    /// <summary>Simple look at script for eye track behavior.</summary>
    public class EyeLook : MonoBehaviour
    {
        public float movementRadius = 0.1f;
        private float defaultZ = 0.03f;

        private Vector3 velocity, targetPos, startPos;
        private Rigidbody rig;

        public Transform target;
        private Player player;
        private Transform parent;

        //initialize local variables  
        private void Start()
        {
            rig = transform.root.GetComponentInChildren<Rigidbody>();
            startPos = transform.localPosition;

            player = transform.root.GetComponent<Player>(); // cached
            parent = transform.parent;
        }

        private void Update()
        {
            if(player && player.isSimplified) {
                return;
            }
                        // velocity stuff, makes the eyes swing around when moving / turning
            velocity += Vector3.ProjectOnPlane(rig.velocity, parent.forward) * Time.deltaTime * 2f;

            if (target) velocity += (target.position - transform.position) * Time.deltaTime * 50f;
            else velocity += (parent.TransformPoint(startPos) - transform.position) * Time.deltaTime * 100f;

            velocity = Vector3.ProjectOnPlane(velocity, parent.forward);

            Vector3 newPos = transform.position + velocity * Time.deltaTime;

            // At the edge, the part of velocity along the line to the rest point is removed so the
            // eye slides along the rim, and then the position is clamped to the radius.
            if (Vector3.Distance(parent.TransformPoint(startPos), newPos) > movementRadius)
            {
                velocity = Vector3.ProjectOnPlane(velocity, parent.TransformPoint(startPos) - newPos);
                newPos = transform.position + velocity * Time.deltaTime;
                newPos = Vector3.ClampMagnitude(newPos - parent.TransformPoint(startPos), movementRadius) + parent.TransformPoint(startPos);
            }

            transform.position = newPos;

            // Pins local z to defaultZ after any movement in the other axes.
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, defaultZ);
        }

        private void FixedUpdate()
        {
            // Keeps 70% on each physics step, so after three steps about a third remains.
            velocity *= 0.7f;
        }
    }
}
