using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades the screen to black: the overlay image's alpha follows the curve, in real time.
/// </summary>
public class FadeToBlack : MonoBehaviour
{
    public Image image;

    public AnimationCurve curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    public void Play()
    {
        StopAllCoroutines();
        StartCoroutine(Fade());
    }

    private IEnumerator Fade()
    {
        float length = curve.keys[curve.length - 1].time;
        float t = 0f;
        while (t < length)
        {
            t += Time.unscaledDeltaTime;
            SetAlpha(curve.Evaluate(t));
            yield return null;
        }
    }

    private void SetAlpha(float alpha)
    {
        Color color = image.color;
        color.a = alpha;
        image.color = color;
    }
}
