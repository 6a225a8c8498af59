/*
 * Drives a gun part with a damped spring. Start subscribes to the Gun's shoot or burst-start
 * action according to shotType. Each shot adds force to velocity, FixedUpdate springs toward
 * WAFireStop's target or the start position, and Update interpolates between the last two physics
 * states for smooth rendering.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WAOBJ : MonoBehaviour {

    public enum ShotType {All, BurstStart}
    public ShotType shotType = ShotType.All;

    [Header("Stats")]
    public float spring = 1;
    public float drag = 0.8f;


    [HideInInspector]
    public Vector3 velocity = Vector3.zero;
    Vector3 startPos;
    public Vector3 defaultPos { get { return startPos; } }
    /// <summary>
    /// The start position in world space, through the parent.
    /// </summary>
    public Vector3 defaultPosWorld { get { return transform.parent.TransformPoint(startPos); } }

    [Header("Shoot")]
    public Vector3 force;
    public float springCap;
    public float shootDelay;


    WAFireStop fireNode;
   

    Vector3 currentState;
    Vector3 previousState;


    bool RemoveSelfIfPickup()
    {
        HoldableObject wPickup = GetComponentInParent<HoldableObject>();

        if (Player.localPlayer && !wPickup.isHeld)
        {
            DestroyImmediate(this);
            return true;
        }
        return false;
    }

    // Use this for initialization
    void Start () {

        if (RemoveSelfIfPickup()) { return; }


        if (shotType == ShotType.All)
        {
            GetComponentInParent<Gun>().AddShootAction(ShootAction);
        }
        if (shotType == ShotType.BurstStart)
        {
            GetComponentInParent<Gun>().AddBurstStartAction(ShootActionBurst);
        }

        fireNode = transform.parent.GetComponentInChildren<WAFireStop>();

        // Both states start at the current position so the first interpolation does not jump.
        currentState = transform.localPosition;
        previousState = transform.localPosition;

        startPos = transform.localPosition;
    }

    public void Stop(Vector3 stopPos)
    {
        currentState = stopPos;
        previousState = stopPos;
    }

    bool isPlayingShots;

    private void FixedUpdate()
    {
        previousState = currentState;

        // The offset is measured from the rendered localPosition, not from currentState.
        Vector3 targetPos = GetTargetPos() - transform.localPosition;

        if (springCap != 0)
        {
            // A springCap of 0 means no cap. Otherwise the offset length is clamped, so a large
            // offset pulls no harder than springCap.
            targetPos = Vector3.ClampMagnitude(targetPos, springCap);
        }

        // Example: an offset of 0.01 with spring 1 and a fixed step of 0.02 adds 0.04 to velocity.
        // Drag then scales velocity by 0.8 each step.
        velocity += targetPos * spring * 200.0f * Time.fixedDeltaTime;
        velocity *= drag;
        currentState += velocity * Time.fixedDeltaTime;
    }

    void Update()
    {
        // The fraction of the fixed step elapsed since the last FixedUpdate: 0.01 s into a 0.02 s
        // step gives 0.5.
        float interpolationFactor = (Time.time - Time.fixedTime) / Time.fixedDeltaTime;

        Vector3 position = Vector3.Lerp(previousState, currentState, interpolationFactor);
        transform.localPosition = position;
    }

    Vector3 GetTargetPos()
    {
        Vector3 pos = Vector3.zero;

        // Vector3.zero from the fire node means no override.
        if (fireNode && fireNode.enabled && fireNode.targetPos != Vector3.zero)
        {
            pos = fireNode.targetPos;
        }
        else
        {
            pos = defaultPos;
        }

        return pos;
    }

    /// <summary>
    /// Registered for burst starts and behaves like ShootAction. shootDelay 0 fires at once.
    /// </summary>
    public void ShootActionBurst()
    {
        if (shootDelay == 0)
        {
            PlayShoot();
        }else
        {
            StartCoroutine(DelayShoot());
        }
    }

    public void ShootAction()
    {
        if(shootDelay == 0)
        {
            PlayShoot();
        }else
        {
            StartCoroutine(DelayShoot());
        }
    }

    IEnumerator DelayShoot()
    {
        yield return new WaitForSeconds(shootDelay);

        PlayShoot();
    }

    public void PlayShoot()
    {
        // The force acts as an instant kick to the spring velocity. The fire node may then hold
        // the part in place.
        velocity += force;

        if (fireNode && fireNode.enabled)
        {
            fireNode.Shoot();
        }
    }

    public void PlayShootSequence()
    {
        // Calls are ignored while a sequence is running.
        if (isPlayingShots)
        {
            return;
        }

        StartCoroutine(ShootSequence());
    }

    IEnumerator ShootSequence()
    {
        isPlayingShots = true;

        Gun g = GetComponentInParent<Gun>();

        // Ten shots, spaced by the Gun's rateOfFire in seconds.
        for (int i = 0; i < 10; i++)
        {
            ShootAction();
            yield return new WaitForSeconds(g.rateOfFire);
        }

        isPlayingShots = false;
    }
}
