/*
 * Animates local position or scale along a curve over duration seconds. Awake adds the random
 * extra duration once, records the starting values as the base, and starts playback if playOnAwake
 * is set. Each run sets the start scale and waits out firstDelay. Then, each frame, it writes
 * curve(timer/duration) times multiplier onto the enabled axes: added to the base for position,
 * multiplying it for scale. At the end it can restore the start scale, restart when looping, and
 * invoke endEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class CodeAnimationTABG : MonoBehaviour
{
    public bool playOnAwake = true;

    public enum AnimationType
    {
        Scale,
        Position,
    }

    public AnimationType animationType;

    [Header("Animation")]
    public bool looping;
    public AnimationCurve curve;
    public float aditionalRandomDuration;
    public bool useX = true;
    public bool useY = true;
    public bool useZ = true;
    public float duration = 1f, multiplier = 1;
    /// <summary>
    /// Captured in Awake only, so later moves or scales of the transform are not picked up as a new
    /// base.
    /// </summary>
    private float baseX, baseY, baseZ;

    public float firstDelay;
    public bool setToZero;
    public bool ignoreTimeScale = false;

    public UnityEvent endEvent;

    private void Awake()
    {
        duration += UnityEngine.Random.Range(0, aditionalRandomDuration);
        if (animationType == AnimationType.Position)
        {
            baseX = transform.localPosition.x;
            baseY = transform.localPosition.y;
            baseZ = transform.localPosition.z;
        }
        if (animationType == AnimationType.Scale)
        {
            baseX = transform.localScale.x;
            baseY = transform.localScale.y;
            baseZ = transform.localScale.z;
        }
        if(playOnAwake)
            StartCoroutine(Animation());
    }

    /// <summary>
    /// Applies curve(0) to the enabled scale axes; it does nothing for Position.
    /// </summary>
    public void InitAnim()
    {
        if (animationType == AnimationType.Scale)
        {
            float incAmount = curve.Evaluate(0) * multiplier;
            Vector3 pos = transform.localScale;
            if(useX)
                pos.x = incAmount * baseX;
            if(useY)
                pos.y = incAmount * baseY;
            if(useZ)
                pos.z = incAmount * baseZ;
            transform.localScale = pos;
        }
    }

    public void Go()
    {
        StartCoroutine(Animation());
    }

    public Coroutine Play()
    {
        // Returns null instead of starting a coroutine on an inactive object; Go skips this check.
        if (!gameObject.activeInHierarchy)
            return null;
        
        return StartCoroutine(Animation());
    }

    private IEnumerator Animation()
    {
        InitAnim();

        if (firstDelay > 0)
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
        }
        while (firstDelay > 0)
        {
            // This decrements the firstDelay field itself, so the delay is used up by the first
            // run, and later runs or loops start without it.
            firstDelay                  -= ignoreTimeScale ? Mathf.Clamp(Time.unscaledDeltaTime, 0, 0.1f) : Time.deltaTime ;
            yield return null;
        }


        float timer = 0;
        while (timer < duration)
        {
            timer += ignoreTimeScale ? Mathf.Clamp(Time.unscaledDeltaTime, 0, 0.1f) : Time.deltaTime;
            // timer can pass duration on the last frame, so the curve may be read slightly beyond
            // 1. Example: with duration 1, multiplier 2 and a curve value of 0.5 at the midpoint,
            // position becomes base + 1 and scale becomes base * 1.
            float incAmount = curve.Evaluate(timer / duration) * multiplier;
            if (animationType == AnimationType.Position)
            {
                Vector3 pos = transform.localPosition;
                if(useX)
                    pos.x = incAmount + baseX;
                if(useY)
                    pos.y = incAmount + baseY;
                if(useZ)
                    pos.z = incAmount + baseZ;
                transform.localPosition = pos;
            }
            if (animationType == AnimationType.Scale)
            {
                // A zero factor is replaced by 0.001, so during the run the object is never scaled
                // to exactly zero.
                if(incAmount == 0)
                    incAmount = 0.001f;
                Vector3 pos = transform.localScale;
                if(useX)
                    pos.x = incAmount * baseX;
                if(useY)
                    pos.y = incAmount * baseY;
                if(useZ)
                    pos.z = incAmount * baseZ;
                transform.localScale = pos;
            }
            yield return new WaitForEndOfFrame();
        }

        if(setToZero && animationType == AnimationType.Scale)
        {
            float incAmount = curve.Evaluate(0) * multiplier;
            Vector3 pos = transform.localScale;
            if(useX)
                pos.x = incAmount * baseX;
            if(useY)
                pos.y = incAmount * baseY;
            if(useZ)
                pos.z = incAmount * baseZ;
            transform.localScale = pos;
        }

        // Play starts the next loop before endEvent fires, and no loop starts while the object is
        // inactive.
        if(looping)
            Play();
        endEvent.Invoke();
    }
}
