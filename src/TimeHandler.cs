using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Slow motion and time-scale transitions, such as on death or at the end of a match. The time
/// scale follows the transition's curve over the duration, in real time, and returns to 1 when this
/// handler is destroyed.
/// </summary>
public class TimeHandler : MonoBehaviour
{
    [Serializable]
    public class TimeTransition
    {
        /// <summary>
        /// Time scale over the transition, from 0 (start) to 1 (end).
        /// </summary>
        public AnimationCurve timeScale = AnimationCurve.Linear(0f, 1f, 1f, 1f);
    }

    public void ChangeTimeMode(TimeTransition transition, float duration)
    {
        StopAllCoroutines();
        StartCoroutine(DoTransition(transition, duration));
    }

    private IEnumerator DoTransition(TimeTransition transition, float duration)
    {
        float t = 0f;
        while (t < duration)
        {
            t += Time.unscaledDeltaTime;
            Time.timeScale = transition.timeScale.Evaluate(Mathf.Clamp01(t / duration));
            yield return null;
        }
    }

    private void OnDestroy()
    {
        Time.timeScale = 1f;
    }
}
