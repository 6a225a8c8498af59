/*
 * Fires three ragdoll dummies from a cannon in a timed sequence. StartShooting plays the animation
 * and starts ShootSequence. That coroutine plays every child particle system half a second apart,
 * then launches a dummy three times, 0.7 seconds apart. isShooting blocks a new sequence until the
 * current one ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TargetLauncher : MonoBehaviour
{
    bool isShooting;
    ParticleSystem [] parts;

    public GameObject dummy;
    ShootPosition shootPos;

    Animator anim;

    // Start is called before the first frame update
    void Start()
    {
        parts = GetComponentsInChildren<ParticleSystem>();
        shootPos = GetComponentInChildren<ShootPosition>();

        anim = GetComponentInChildren<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void StartShooting()
    {
        if (isShooting)
        {
            return;
        }

        // The coroutine runs up to its first wait inside StartCoroutine, so isShooting is already
        // true when this returns.
        StartCoroutine(ShootSequence());
        anim.Play("CannonBoop1");
    }

    IEnumerator ShootSequence()
    {
        isShooting = true;

        for (int i = 0; i < parts.Length; i++)
        {
            parts[i].Play();
            yield return new WaitForSeconds(0.5f);
        }

        // With four particle systems, the dummies launch at about 2.7, 3.4 and 4.1 seconds.
        yield return new WaitForSeconds(0.7f);
        SpawnDummy();
        yield return new WaitForSeconds(0.7f);
        SpawnDummy();
        yield return new WaitForSeconds(0.7f);

        SpawnDummy();

        isShooting = false;
    }

    void SpawnDummy()
    {
        GetComponent<AddScreenShake>().DoShake();
        Rigidbody[] bodies = Instantiate(dummy, shootPos.transform.position, shootPos.transform.rotation).GetComponentsInChildren<Rigidbody>();
        
        for(int i = 0; i < bodies.Length; i++)
        {
            // Each body gets its own random offset of up to 3, so the limbs spread apart;
            // VelocityChange ignores mass.
            bodies[i].AddForce((shootPos.transform.forward * 25) + (Vector3.up * 5) + (Random.insideUnitSphere * 3), ForceMode.VelocityChange);
        }
    }
}
