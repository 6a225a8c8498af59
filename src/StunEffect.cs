using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screen stun: each stun adds to an amount, capped per call, that wears off at decay per second;
/// the overlay image is opaque while the amount is 1 or more and fades out below that.
/// </summary>
public class StunEffect : MonoBehaviour
{
    public Image image;

    public float decay = 1f;

    private float amount;

    public void Stun(float strength, float maxAmount)
    {
        amount = Mathf.Clamp(amount + strength, 0f, maxAmount);
    }

    private void Update()
    {
        amount = Mathf.MoveTowards(amount, 0f, Time.deltaTime * decay);
        Color color = image.color;
        color.a = Mathf.Clamp01(amount);
        image.color = color;
    }
}
