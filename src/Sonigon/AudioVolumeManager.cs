/*
 * Moves one sound emitter through the water volumes under this object so it stays at the spot
 * nearest the listener. Awake collects every child AudioVolume. Update runs only while a
 * StudioListener exists and the local player has control. Every updateIntervalSec it takes each
 * box collider's closest point to the listener. When two or more points are close, the emitter
 * glides toward their distance-weighted average; otherwise it glides toward the single nearest
 * point. Counter eases the speed after a switch between these modes, and the first frame that
 * plays snaps the emitter into place and starts its sound.
 */
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using Sonigon;

namespace Sonigon
{
    public class AudioVolumeManager : MonoBehaviour
    {
        [Header("Audio Volume Manager for Water")]
        public AudioVolumeEmitter audioVolumeEmitter;

        public float emitterMoveSpeedClose = 4.5f;
        /// <summary>
        /// This is a distance, not a speed: when the emitter is farther than this from the nearest
        /// point, it moves through the eased ramp.
        /// </summary>
        public float emitterMoveSpeedDistant = 6f;
        /// <summary>
        /// Points are recomputed only at this interval, but movement runs every frame toward the
        /// target from the last interval.
        /// </summary>
        public float updateIntervalSec = 0.06f;

        /// <summary>
        /// Only points closer than this join the average, and each is weighted by this value
        /// divided by its distance.
        /// </summary>
        public float interpolateMultiplePointsDistance = 10f;
        public float interpolateSpeedMultiplier = 0.85f;

        /// <summary>
        /// Counter restarts the ramp after this many seconds. The ramp starts from
        /// initialTransitionMultiplier and returns to it.
        /// </summary>
        public float transitionTimeForCounter = 4f;
        public float initialTransitionMultiplier = 0.01f;

        [Header("Debug")]
        public bool drawDebug;
        public Color debugSphereColor = new Color(1f, 0.92f, 0.016f, 0.25f);

        // Private
        Vector3 listenerPosition;
        StudioListener cachedListener;
        Transform cachedListenerTransform;
        AudioVolume[] audioVolumes;

        List<Vector3> pointPositions = new List<Vector3>();
        List<Vector3> pointsToInterpolate = new List<Vector3>();

        float transitionMultiplier;

        float currentIntervalTime;

        /// <summary>
        /// Seconds the current ease has run; a value above zero means an ease is in progress.
        /// </summary>
        float counterTime;

        float totalWeights;

        Vector3 nearestPoint;

        Vector3 emitterNewPosition;
        Vector3 vectorSumB;
        Vector3 averagePoint;

        bool isInterpolating;
        bool distanceIsZero;
        bool playerIsInsideCollider;

        bool initialized;

        void Awake()
        {
            initialized = false;

            audioVolumes = GetComponentsInChildren<AudioVolume>();

            transitionMultiplier = initialTransitionMultiplier;
        }

        /// <summary>
        /// Finds the FMOD listener once and reuses it. While there is none in the scene it returns
        /// false, which keeps Update idle.
        /// </summary>
        bool CheckListener()
        {
            if(cachedListener != null && cachedListenerTransform != null)
            {
                return true;
            }

            cachedListener = FindObjectOfType<FMODUnity.StudioListener>();

            if(cachedListener != null && cachedListener.transform != null)
            {
                cachedListenerTransform = cachedListener.transform;

                return true;
            }

            return false;
        }

        bool CheckHasControl()
        {
            if (Player.localPlayer != null && Player.localPlayer.m_hasControl != null && Player.localPlayer.m_hasControl.hasControl)
            {
                return true;
            }

            return false;
        }

        bool ShouldPlay()
        {
            if(CheckListener() && CheckHasControl())
            {
                return true;
            }

            return false;
        }
        void Update()
        {
            if (ShouldPlay())
            {
                // currentIntervalTime starts at zero, so the first frame that plays always
                // computes points before the emitter is placed.
                currentIntervalTime -= Time.deltaTime;

                if (currentIntervalTime < 0f)
                {
                    playerIsInsideCollider = false;

                    currentIntervalTime = updateIntervalSec;

                    pointPositions.Clear();
                    pointsToInterpolate.Clear();

                    listenerPosition = cachedListenerTransform.position;

                    for (int i = 0; i < audioVolumes.Length; i++)
                    {
                        // ClosestPoint returns the listener's own position when the listener is
                        // inside the collider, which gives a distance of zero below.
                        Vector3 audioVolumePoint = audioVolumes[i].cachedBoxCollider.ClosestPoint(listenerPosition);

                        pointPositions.Add(audioVolumePoint);

                        if (audioVolumes[i].cachedBoxCollider.bounds.Contains(listenerPosition))
                        {
                            playerIsInsideCollider = true;
                        }
                    }

                    float nearestPointDistance = Mathf.Infinity;

                    // Special distance calculations
                    for (int i = 0; i < pointPositions.Count; i++)
                    {
                        float currentPointDistance = Vector3.Distance(pointPositions[i], listenerPosition);

                        // After any zero distance, the remaining points in this loop are left out
                        // of the average, and a zero never reaches the division.
                        if (currentPointDistance == 0f)
                        {
                            distanceIsZero = true;
                        }

                        if (currentPointDistance < nearestPointDistance)
                        {
                            nearestPointDistance = currentPointDistance;

                            nearestPoint = pointPositions[i];
                        }

                        if ((currentPointDistance < interpolateMultiplePointsDistance) && (!distanceIsZero))
                        {
                            pointsToInterpolate.Add(pointPositions[i]);

                            // Example with the default 10: a point 2 away weighs 5 and a point 5
                            // away weighs 2. With only these two, the average lies two sevenths of
                            // the way from the closer point toward the farther one.
                            float distanceMath = (interpolateMultiplePointsDistance / currentPointDistance);

                            vectorSumB += pointPositions[i] * distanceMath;

                            totalWeights += distanceMath;
                        }
                    }

                    if (pointsToInterpolate.Count >= 2)
                    {
                        averagePoint = vectorSumB / totalWeights;
                    }
                }
                
                // Movement calculations
                if ((pointsToInterpolate.Count >= 2) && (!distanceIsZero) && (!playerIsInsideCollider))
                {
                    // Entering averaging while an ease from the other mode is running restarts the
                    // ramp.
                    if(!isInterpolating && counterTime > 0f)
                    {
                        counterTime = 0f;

                        transitionMultiplier = initialTransitionMultiplier;

                        Counter();
                    }

                    // On the first averaging frame Counter makes counterTime positive, so easing
                    // continues until Counter resets it. Example at 60 fps with the defaults: the
                    // first factor is about 0.0167 * 4.5 * 0.85 * 0.02 ≈ 0.0013.
                    if (!isInterpolating || counterTime > 0f)
                    {
                        Counter();

                        emitterNewPosition = Vector3.Lerp(emitterNewPosition, averagePoint, Time.deltaTime * (emitterMoveSpeedClose * interpolateSpeedMultiplier * transitionMultiplier));
                    }
                    else
                    {
                        emitterNewPosition = Vector3.Lerp(emitterNewPosition, averagePoint, Time.deltaTime * (emitterMoveSpeedClose * interpolateSpeedMultiplier));
                    }

                    isInterpolating = true;
                }
                else
                {
                    float currentNewDistanceToNearest = Vector3.Distance(emitterNewPosition, nearestPoint);

                    if (isInterpolating && counterTime > 0f)
                    {
                        counterTime = 0f;

                        transitionMultiplier = initialTransitionMultiplier;

                        Counter();
                    }

                    // Inside a volume the emitter closes about a third of the gap per frame at 60
                    // fps.
                    if (playerIsInsideCollider)
                    {
                        emitterNewPosition = Vector3.Lerp(emitterNewPosition, nearestPoint, Time.deltaTime * 20f);
                    }
                    else if(isInterpolating || counterTime > 0f || currentNewDistanceToNearest > emitterMoveSpeedDistant)
                    {
                        // Eases after leaving averaging, while an ease is running, or when the
                        // emitter is more than emitterMoveSpeedDistant from the nearest point.
                        Counter();

                        emitterNewPosition = Vector3.Lerp(emitterNewPosition, nearestPoint, Time.deltaTime * (emitterMoveSpeedClose * transitionMultiplier));
                    }
                    else
                    {
                        emitterNewPosition = Vector3.Lerp(emitterNewPosition, nearestPoint, Time.deltaTime * emitterMoveSpeedClose);
                    }

                    isInterpolating = false;
                }

                // Set the position of the emitter
                if (!initialized) // For some reason, doesn't work if we set the position in Awake();
                {
                    initialized = true;

                    // Replaces the Lerp just done from the zero vector, so the sound starts at the
                    // nearest point.
                    emitterNewPosition = nearestPoint;

                    audioVolumeEmitter.cachedTransform.position = emitterNewPosition;

                    audioVolumeEmitter.PlaySound();
                }
                else
                {
                    audioVolumeEmitter.cachedTransform.position = emitterNewPosition;
                }

                // Reset vars
                vectorSumB = Vector3.zero;
                // The sums build up inside the loop, so they must be zero before the next
                // interval.
                totalWeights = 0f;
                distanceIsZero = false;
            }
        }

        /// <summary>
        /// The multiplier rises by 0.01 per call, whatever the frame time. At 60 fps, about 240
        /// calls take it from 0.01 to roughly 2.41 before both values reset.
        /// </summary>
        void Counter()
        {
            counterTime += Time.deltaTime;

            transitionMultiplier += 0.01f;

            if (counterTime > transitionTimeForCounter)
            {
                counterTime = 0f;

                transitionMultiplier = initialTransitionMultiplier;
            }
        }
    }
}
