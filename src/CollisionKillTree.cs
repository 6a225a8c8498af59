/*
 * Lets a fast rigidbody knock down destructible trees. Start hooks a CollisionAction onto the
 * parent Rigidbody so its collisions call Col, while FixedUpdate keeps the velocities of the last
 * two physics steps. On a hit faster than 10 units per second against a TerrainCollidable that has
 * a DestructibleObject, Col restores the body's earlier motion and spawns the destruction effect.
 * It plays a sound and swaps the standing tree for a falling physics copy that shrinks away after
 * 3 seconds. It then hides the original and reports it to PropDestructionSyncer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CollisionKillTree : MonoBehaviour
{
    Rigidbody rig;
    private string detachTreeFMODEvent = "{368e5dd3-7167-4d65-a815-897d3d2eed02}";
    private string treeImpactVelocityParameter = "TreeImpactVelocity";

    public GameObject destrObj;

    /// <summary>
    /// lastVel holds the previous step's velocity and lastVel2 the one before it; Col uses
    /// lastVel2, the motion from before the impact slowed the body.
    /// </summary>
    Vector3 lastVel;
    Vector3 lastVel2;
    Vector3 lastAngVel;
    Vector3 lastAngVel2;

    // Start is called before the first frame update
    void Start()
    {
        rig = GetComponentInParent<Rigidbody>();

        rig.gameObject.AddComponent<CollisionAction>().enterAction += Col;
    }

    void Col(Collision col)
    {
        if (lastVel2.magnitude > 10f)
        {
            TerrainCollidable comp = col.transform.GetComponentInParent<TerrainCollidable>();
            if (comp && comp.transform.GetComponent<DestructibleObject>())
            {
                // Setting the velocity back to its pre-impact value lets the body carry on instead
                // of being stopped by the tree; SetValues repeats this over the next frames and
                // physics steps.
                rig.velocity = lastVel2;
                rig.angularVelocity = lastAngVel2;
                StartCoroutine(SetValues(lastVel2, lastAngVel2));
                GameObject dObj = Instantiate(destrObj, comp.transform.position, Quaternion.identity);
                GameObject spawnedTree = Instantiate(comp.gameObject);
                var instance = FMODUnity.RuntimeManager.CreateInstance(detachTreeFMODEvent);
                // The sound parameter uses lastVel, one step newer than the velocity used for the
                // speed check.
                instance.setParameterByName(treeImpactVelocityParameter, lastVel.magnitude);
                instance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject.transform.position));
                instance.start();
                instance.release();

                spawnedTree.transform.position = comp.transform.position;
                spawnedTree.transform.rotation = comp.transform.rotation;

                spawnedTree.transform.SetParent(dObj.transform);
                // The copy drops its TerrainCollidable, so it no longer carries the component Col
                // looks for.
                Destroy(spawnedTree.GetComponent<TerrainCollidable>());

                spawnedTree.gameObject.layer = 0;

                Rigidbody r = spawnedTree.AddComponent<Rigidbody>();
                r.interpolation = RigidbodyInterpolation.Interpolate;

                foreach (MeshCollider rs in spawnedTree.GetComponentsInChildren<MeshCollider>())
                {
                    // Unity requires convex MeshColliders on a non-kinematic Rigidbody, so each
                    // one is switched to convex.
                    rs.convex = true;
                }

                RemoveAfterSeconds removeAfterSeconds = spawnedTree.AddComponent<RemoveAfterSeconds>();
                removeAfterSeconds.seconds = 3;
                removeAfterSeconds.shrink = true;

                // Stays null when the copy has no MeshRenderer, which leaves the particle
                // materials unchanged.
                Material[] partMaterials = null; 

                MeshRenderer rend = spawnedTree.GetComponentInChildren<MeshRenderer>();
                if (rend)
                {
                    partMaterials = rend.sharedMaterials;
                }
                
                ParticleSystem[] rndr = dObj.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem particleSystem in rndr)
                {
                    particleSystem.transform.rotation = Quaternion.LookRotation(lastVel2);
                    if (partMaterials != null)
                    {
                        particleSystem.GetComponent<ParticleSystemRenderer>().sharedMaterial = partMaterials[Random.Range(0, partMaterials.Length - 1)];
                    }
                }

                comp.transform.gameObject.SetActive(false);

                PropDestructionSyncer.instance.HitTree(comp.gameObject);
            }
        }
    }

    IEnumerator SetValues(Vector3 vel, Vector3 angVel)
    {
        // WaitForSeconds(0) resumes on a later frame, so the velocity is re-applied over three
        // frames and then two physics steps.
        yield return new WaitForSeconds(0);
        rig.velocity = vel;
        rig.angularVelocity = angVel;

        yield return new WaitForSeconds(0);
        rig.velocity = vel;
        rig.angularVelocity = angVel;

        yield return new WaitForSeconds(0);
        rig.velocity = vel;
        rig.angularVelocity = angVel;

        yield return new WaitForFixedUpdate();

        rig.velocity = vel;
        rig.angularVelocity = angVel;

        yield return new WaitForFixedUpdate();
        rig.velocity = vel;
        rig.angularVelocity = angVel;
    }

    void FixedUpdate()
    {
        lastVel2 = lastVel;
        lastVel = rig.velocity;

        lastAngVel2 = lastAngVel;
        lastAngVel = rig.angularVelocity;
    }
}
