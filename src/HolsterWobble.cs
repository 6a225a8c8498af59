/*
 * Detaches a holstered item from the rigidbody hierarchy it sits under, then each late frame pins
 * it back to the pose it had relative to its old parent. Start sizes the item from its child mesh
 * bounds and scales both damper fields by a factor from 1 to 2. LateUpdate does the one-time
 * detach on its first call that finds a Rigidbody, and destroys the object if none is found.
 */
using UnityEngine;

public class HolsterWobble : MonoBehaviour
{
    private float spring = 25f;
    private float damper = 30f;
    private float angularSpring = 10f;
    private float angularDamper = 5f;

    float weaponSizeMultiplier;

    Vector3 myPos;

    Vector3 myTargetLocalPos;
    Vector3 vel;
    Vector3 forwardVel;
    Vector3 upVel;
    Vector3 currentForward;
    Vector3 currentUp;
    Vector3 targetLocalForward;
    Vector3 targetLocalUp;

    Rigidbody rig;

    Transform target;
    void Start()
    {
        myPos = transform.position;

        // Sums the bounds diagonals of all child meshes rather than taking the largest, so several
        // small meshes add up.
        float maxSize = 0;
        foreach (MeshRenderer m in GetComponentsInChildren<MeshRenderer>())
        {
            maxSize += m.bounds.size.magnitude;
        }

        foreach (Collider c in GetComponentsInChildren<Collider>())
        {
            // Every child collider is moved to layer 28.
            c.gameObject.layer = 28;
        }

        // InverseLerp clamps to 0..1 and Lerp maps that to 1..2; for example a summed size of 4
        // gives 0.5 and then a multiplier of 1.5, while any size of 7 or more gives 2.
        weaponSizeMultiplier = Mathf.InverseLerp(1, 7, maxSize);

        weaponSizeMultiplier = Mathf.Lerp(1, 2, weaponSizeMultiplier);

        // Only the damper values are scaled; the spring values stay as declared.
        angularDamper *= weaponSizeMultiplier;
        damper *= weaponSizeMultiplier;
    }
    void LateUpdate()
    {
        if (target == null)
        {
            // GetComponentInParent also checks this object itself before walking up the hierarchy.
            rig = GetComponentInParent<Rigidbody>();
            if (rig != null)
            {
                myTargetLocalPos = transform.localPosition;

                // Forward and up are stored in the parent's local space so the original
                // orientation can be rebuilt once the object is no longer a child.
                targetLocalForward = transform.parent.InverseTransformDirection(transform.forward);
                targetLocalUp = transform.parent.InverseTransformDirection(transform.up);

                target = transform.parent;
                // Unparenting is why the pose is reapplied by hand every frame afterwards.
                transform.SetParent(null);

                // Lets the rigidbody recompute its center of mass now that this object and its
                // colliders no longer belong to it.
                rig.ResetCenterOfMass();
            }
        }
        // Still null means no Rigidbody was found above, so the object removes itself rather than
        // staying unattached.
        if (target == null)
        {
            Destroy(gameObject);
            return;
        }
        // Rebuilds world position and rotation from the stored local values, so the item follows
        // the old parent exactly.
        transform.position = target.TransformPoint(myTargetLocalPos);
        transform.rotation = Quaternion.LookRotation(target.TransformDirection(targetLocalForward), target.TransformDirection(targetLocalUp));
    }
}
