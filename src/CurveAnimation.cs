using System.Collections;
using UnityEngine;

/// <summary>
/// Shows and hides an object by driving its scale, position, UI position or rotation along a
/// curve: PlayIn eases it from where it is to inValue, PlayOut to outValue, and PlayBoop bounces
/// it from inValue toward boopValue and back. Runs on real time, so it also plays while the game
/// is paused.
/// </summary>
public class CurveAnimation : MonoBehaviour
{
    public CurveAnimationType animationType = CurveAnimationType.Scale;

    public Vector3 inValue = Vector3.one;

    public Vector3 outValue = Vector3.zero;

    public Vector3 boopValue = Vector3.one * 1.2f;

    public AnimationCurve inCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    public AnimationCurve outCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    /// <summary>
    /// Starts and ends at 0 and peaks at 1, the point where the value reaches boopValue.
    /// </summary>
    public AnimationCurve boopCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));

    public float inTime = 0.25f;

    public float outTime = 0.25f;

    public float boopTime = 0.25f;

    public CurveAnimationUse currentState = CurveAnimationUse.None;

    public void PlayIn()
    {
        Play(CurveAnimationUse.In);
    }

    public void PlayOut()
    {
        Play(CurveAnimationUse.Out);
    }

    public void PlayBoop()
    {
        Play(CurveAnimationUse.Boop);
    }

    public void Stop()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Stops any animation and clears currentState.
    /// </summary>
    public void ResetAnimationState()
    {
        Stop();
        currentState = CurveAnimationUse.None;
    }

    private void Play(CurveAnimationUse use)
    {
        Stop();
        currentState = use;
        StartCoroutine(Animate(use));
    }

    private IEnumerator Animate(CurveAnimationUse use)
    {
        Vector3 from = use == CurveAnimationUse.Boop ? inValue : GetValue();
        Vector3 to = use == CurveAnimationUse.In ? inValue : (use == CurveAnimationUse.Out ? outValue : boopValue);
        AnimationCurve curve = use == CurveAnimationUse.In ? inCurve : (use == CurveAnimationUse.Out ? outCurve : boopCurve);
        float duration = use == CurveAnimationUse.In ? inTime : (use == CurveAnimationUse.Out ? outTime : boopTime);
        float time = 0f;
        while (time < duration)
        {
            SetValue(Vector3.LerpUnclamped(from, to, curve.Evaluate(time / duration)));
            yield return null;
            time += Time.unscaledDeltaTime;
        }
        SetValue(Vector3.LerpUnclamped(from, to, curve.Evaluate(1f)));
    }

    private Vector3 GetValue()
    {
        switch (animationType)
        {
            case CurveAnimationType.Position:
                return transform.localPosition;
            case CurveAnimationType.RectPosition:
                return ((RectTransform)transform).anchoredPosition;
            case CurveAnimationType.Rotation:
                return transform.localEulerAngles;
            default:
                return transform.localScale;
        }
    }

    private void SetValue(Vector3 value)
    {
        switch (animationType)
        {
            case CurveAnimationType.Position:
                transform.localPosition = value;
                break;
            case CurveAnimationType.RectPosition:
                ((RectTransform)transform).anchoredPosition = value;
                break;
            case CurveAnimationType.Rotation:
                transform.localEulerAngles = value;
                break;
            default:
                transform.localScale = value;
                break;
        }
    }
}
