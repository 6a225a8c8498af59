/*
 * Plays FMOD sounds for a projectile: a delayed fly-by swoosh near the local player, and an impact
 * sound chosen by ground material ID. Start schedules the swoosh only when a MoveTransform, a
 * swoosh event and a local player exist; BouncyRayCastTrail calls PlaySound on bounces.
 */
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;

public class BulletHitSfx : MonoBehaviour
{
    [EventRef]
    public string Swosh;
    [EventRef]
    public string Ground;
    [EventRef]
    public string Stone;
    [EventRef]
    public string Wood;
    [EventRef]
    public string Metal;
    [EventRef]
    public string Meat;
    [EventRef]
    public string Water;
    [EventRef]
    public string Asphalt;
    MoveTransform moveTrans;
    // Start is called before the first frame update
    void Start()
    {
        moveTrans = GetComponent<MoveTransform>();
        if (moveTrans && Swosh != "" && Player.localPlayer) {
            PlaySwosh();
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void PlaySwosh() {
        Vector3 pPos = Player.localPlayer.m_playerCamera.transform.position;

        // A swoosh plays only if the direction to the camera is within 30 degrees of forward, the
        // camera is at least 2 units away, and the projected line passes within 10 units of it.
        if (Vector3.Angle(pPos - transform.position, transform.forward) > 30) {
            return;
        }

        float dist = Vector3.Distance(pPos, transform.position);

        if (dist < 2) {
            return;
        }

        // Projects the launch direction out to the camera distance to estimate where the shot
        // passes the listener.
        Vector3 targetPos = transform.position + (transform.TransformDirection(moveTrans.startForce).normalized * dist);
        if (Vector3.Distance(targetPos, pPos) > 10) {
            return;
        }

        // Delay is distance over launch speed, and drop is half gravity times delay squared: at 50
        // units and speed 100 the delay is 0.5 s and the drop is 0.125 times gravity.
        float deltaTime = dist / moveTrans.startForce.magnitude;
        float grav = moveTrans.gravity;
        float fallOffset = deltaTime * deltaTime * grav * .5f;

        if (deltaTime == float.NaN || deltaTime < 0 || deltaTime > 100)
        {
            return;
        }
        StartCoroutine(PlaySwoshAfterDelay(deltaTime, targetPos + Vector3.down * fallOffset));
    }

    IEnumerator PlaySwoshAfterDelay(float time, Vector3 playPosition) {
        yield return new WaitForSeconds(time);
        RuntimeManager.PlayOneShot(Swosh, playPosition);
        
    }

    public void PlaySound(int hitMaterialID, Vector3 playPosition) {
        // IDs 0 to 6 map to the seven material events; any other ID plays nothing.
        switch (hitMaterialID)
        {
            case (0):
                RuntimeManager.PlayOneShot(Ground, playPosition);
                break;

            case (1):
                RuntimeManager.PlayOneShot(Stone, playPosition);
                break;

            case (2):
                RuntimeManager.PlayOneShot(Wood, playPosition);
                break;

            case (3):
                RuntimeManager.PlayOneShot(Metal, playPosition);
                break;

            case (4):
                RuntimeManager.PlayOneShot(Meat, playPosition);
                break;

            case (5):
                RuntimeManager.PlayOneShot(Water, playPosition);
                break;

            case (6):
                RuntimeManager.PlayOneShot(Asphalt, playPosition);
                break;

        }
    }
}
