/*
 * Holds a gun part in its fired position. Shoot, by default only when the gun has no bullets, runs
 * PlayShootSequence. It publishes the current local position as targetPos for holdTime, keeps
 * holding until a reload is reported or the weapon is no longer held, then lerps toward the
 * sibling WAOBJ's position over releaseTime. WAOBJ reads targetPos as its spring target, and
 * Vector3.zero means no override.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WAFireStop : MonoBehaviour
{
    public float holdTime;
    public float releaseTime;
    public bool onlyOnWhenOfBullets = true;
    public bool releaseWaitForReload = true;

    [HideInInspector]
    public Vector3 targetPos;

    private Vector3 defaultPos;
    bool isPlaying;
    bool reloaded;
    bool isHeld;

    Gun gun;

    /// <summary>
    /// When a local player exists and the holdable is not held, the component destroys itself and
    /// returns true so Start skips setup.
    /// </summary>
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

    void Start()
    {
        if (RemoveSelfIfPickup()) { return; }

        defaultPos = transform.parent.GetComponentInChildren<WAOBJ>().transform.localPosition;

        gun = GetComponentInParent<Gun>();
        // The Gun calls ReloadAction on reload, which ends the wait in PlayShootSequence.
        gun.AddReloadAction(ReloadAction);

        HoldableObject wPickup = ((Component)transform).GetComponentInParent<HoldableObject>();
        if (wPickup && wPickup.isHeld)
        {
            isHeld = true;
        }
    }

    void ReloadAction()
    {
        reloaded = true;
    }

    public void Shoot()
    {
        if (isPlaying)
        {
            // A shot that arrives while the sequence is running is dropped.
            Debug.LogError("You are shooting faster than the animation can play. Animation skipped. Please decrease the fire rate or the length of this nodes animation.");
            return;
        }

        if (onlyOnWhenOfBullets)
        {
            // With onlyOnWhenOfBullets, a shot with bullets left does nothing.
            if (gun.bullets > 0)
            {
                return;
            }
        }

        StartCoroutine(PlayShootSequence());
    }

    IEnumerator PlayShootSequence()
    {
        // Cleared so a reload before this shot cannot end the hold early.
        reloaded = false;
        isPlaying = true;

        float t = 0;
        while (t < holdTime)
        {
            targetPos = transform.localPosition;
            t += Time.deltaTime;
            yield return null;
        }

        while (releaseWaitForReload && !reloaded)
        {
            HoldableObject wPickup = GetComponentInParent<HoldableObject>();
            isHeld = wPickup && wPickup.isHeld;
            if (!isHeld)
            {
                // Releases early when the weapon is dropped.
                break;
            }

            targetPos = transform.localPosition;
            yield return null;
        }

        t = 0;
        while (t < releaseTime)
        {
            // Moves from the current position toward the default: halfway through releaseTime, the
            // target is halfway there.
            targetPos = Vector3.Lerp(transform.localPosition, defaultPos, t / releaseTime);
            t += Time.deltaTime;
            yield return null;
        }

        // Zero tells WAOBJ to fall back to its own start position.
        targetPos = Vector3.zero;

        isPlaying = false;
        reloaded = false;
    }
}
