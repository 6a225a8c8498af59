/*
 * Shows one grenade slot's icon and animates its scale with a damped spring toward 1.25 when
 * selected or 0.95 otherwise. Its alpha eases toward 1 or 0.8 in the same way. Both animations use
 * unscaled time, so they keep running when the time scale changes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GrenadeSlotVisualiserSlot : MonoBehaviour
{
    public Image icon;
    public bool selected;
    float velocity;

    CanvasGroup canvasGroup;

    public float spring = 15;
    public float drag = 15;

    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public void Redraw(Inventory.Stack grenade, bool isSelected)
    {
        icon.enabled = grenade.Pickup != null;
        if (grenade.Pickup)
        {
            icon.sprite = grenade.Pickup.icon;
        }

        selected = isSelected;
    }

    void Update()
    {
        // Despite its name, this starts as the current scale, and the spring velocity then moves
        // it.
        float targetScale = transform.localScale.x;

        float targetSize = selected ? 1.25f : 0.95f;

        // Resets a NaN velocity so one bad frame cannot leave the scale stuck at NaN.
        if (float.IsNaN(velocity))
            velocity = 0;

        velocity = FRILerp.Lerp(velocity, (targetSize - transform.localScale.x) * spring, drag, false);

        targetScale += velocity * Time.unscaledDeltaTime;

        // Bounds any spring overshoot to a scale between 0 and 2.
        targetScale = Mathf.Clamp(targetScale, 0, 2f);
        transform.localScale = Vector3.one * targetScale;

        float targetAlpha = (selected ? 1.0f : 0.8f);
        canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, targetAlpha, 30 * Time.unscaledDeltaTime);
    }
}
