using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Turns the screen black at once and lets it clear over fadeTime, in real time.
/// </summary>
public class BlackScreen : MonoBehaviour
{
    public Image image;

    public float fadeTime = 2f;

    public void Go()
    {
        StopAllCoroutines();
        StartCoroutine(Fade());
    }

    private IEnumerator Fade()
    {
        float t = 0f;
        while (t < fadeTime)
        {
            Color color = image.color;
            color.a = 1f - t / fadeTime;
            image.color = color;
            t += Time.unscaledDeltaTime;
            yield return null;
        }
        Color clear = image.color;
        clear.a = 0f;
        image.color = clear;
    }
}
