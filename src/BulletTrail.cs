/*
 * Drives a bullet's trail after it is fired. At Start it reaches the ProjectileHit on the followed
 * target and maps that projectile's damage through three curves to the trail width, the fade time
 * and the bullet model's scale. It also subscribes Hit to the projectile's hitAction. Once a hit
 * has set go and minTime has run out, Update moves a 0-to-1 counter that drives the width curve
 * and two gradients, one for the start colour and one for the end colour. A suppressed trail gets
 * its alpha dimmed, its lifetime shortened and its bullet model hidden. AddColor, TurnSlow and
 * SetColor let other code recolour the trail.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;

public class BulletTrail : MonoBehaviour
{
    private TrailRenderer trailRenderer;
    public Gradient gradient;
    public Gradient gradient2;
    public AnimationCurve curve;
    /// <summary>
    /// Counted down every frame; even after a hit, fading waits until this reaches zero or below.
    /// </summary>
    public float minTime;
    private bool go;
    private float startWidth;
    private float bulletSizeMultiplier;
    public bool mimicEndColorKey;

    public int keyToRecolor = 1;
    /// <summary>
    /// Seconds the fade counter takes to go from 0 to 1; replaced by the damage curve when a
    /// ProjectileHit is found.
    /// </summary>
    public float time = 2f;
    public AnimationCurve damageToWidthCurve;
    public AnimationCurve damageToTimeCurve;
    public AnimationCurve damageToBulletSizeMultiplierCurve;
    public GameObject bullet;

    public UnityEvent hitEvent;

    internal void AddColor(Color color)
    {
        // Unity returns a copy of colorKeys, so each array is edited and then assigned back. Every
        // key gets the same colour, while key positions and alpha keys are kept.
        GradientColorKey[] keys = gradient.colorKeys;
        for (int i = 0; i < keys.Length; i++)
        {
            Color c = color;
            keys[i].color = c;
        }
        gradient.colorKeys = keys;
        GradientColorKey[] keys2 = gradient2.colorKeys;
        for (int i = 0; i < keys2.Length; i++)
        {
            Color c = color;
            keys2[i].color = c;
        }
        gradient2.colorKeys = keys2;
        trailRenderer.startColor = color;
        trailRenderer.endColor = color;
    }

    void Start()
    {
        trailRenderer = GetComponent<TrailRenderer>();

        // If no ProjectileHit is found, startWidth and bulletSizeMultiplier stay 0, so the trail
        // starts with zero width and the bullet is scaled to zero.
        ProjectileHit projectileHit = GetComponent<UnparentAndFollow>().target.GetComponentInParent<ProjectileHit>();
        if (projectileHit)
        {
            projectileHit.hitAction += Hit;
            bulletSizeMultiplier = damageToBulletSizeMultiplierCurve.Evaluate(projectileHit.damage);
            startWidth = damageToWidthCurve.Evaluate(projectileHit.damage);
            time = damageToTimeCurve.Evaluate(projectileHit.damage);
        }

        TrailRenderer component = GetComponent<TrailRenderer>();
        component.startWidth = startWidth;
        if (bullet)
        {
            // Scales the bullet from this object's own scale; for example, scale (1,1,1) with a
            // multiplier of 1.5 gives (1.5,1.5,1.5).
            bullet.transform.localScale = new Vector3(transform.localScale.x * bulletSizeMultiplier, transform.localScale.y * bulletSizeMultiplier, transform.localScale.z * bulletSizeMultiplier);
        }

        if (supressed)
        {
            GradientAlphaKey[] alphaKeys = gradient.alphaKeys;
            for (int i = 0; i < alphaKeys.Length; i++)
            {
                // Multiplying by 0.01 turns an alpha of 1 into 0.01, so the fade gradients are
                // nearly invisible.
                alphaKeys[i].alpha *= 0.01f;
            }
            gradient.alphaKeys = alphaKeys;
            GradientAlphaKey[] alphaKeys2 = gradient2.alphaKeys;
            for (int i = 0; i < alphaKeys2.Length; i++)
            {
                alphaKeys2[i].alpha *= 0.01f;
            }
            gradient2.alphaKeys = alphaKeys2;

            trailRenderer.startColor = new Color(trailRenderer.startColor.r, trailRenderer.startColor.g, trailRenderer.startColor.b, 1f / 255f);
            trailRenderer.endColor = new Color(trailRenderer.endColor.r, trailRenderer.endColor.g, trailRenderer.endColor.b, 1f / 255f);
        }
        // Runs after the suppression step, so the copied end colour replaces the gradient colours
        // and the dimmed alpha stays.
        if (mimicEndColorKey)
        {
            GradientColorKey[] mimicKeys = gradient.colorKeys;
            for (int i = 0; i < mimicKeys.Length; i++)
            {
                // Takes the colour of the last key of the renderer's own colorGradient and copies
                // it into every key of both fade gradients.
                mimicKeys[i].color = trailRenderer.colorGradient.colorKeys[trailRenderer.colorGradient.colorKeys.Length-1].color;
            }
            gradient.colorKeys = mimicKeys;
            GradientColorKey[] mimicKeys2 = gradient2.colorKeys;
            for (int i = 0; i < mimicKeys2.Length; i++)
            {
                mimicKeys2[i].color = trailRenderer.colorGradient.colorKeys[trailRenderer.colorGradient.colorKeys.Length - 1].color;
            }
            gradient2.colorKeys = mimicKeys2;
        }
        if (supressed)
        {
            // Set after all colour work; a suppressed trail keeps points for only 0.1 seconds.
            trailRenderer.time = 0.1f;
            bullet.gameObject.SetActive(false);
        }
    }

    internal void TurnSlow(Gradient gradient)
    {
        // Clear drops the points already drawn, so the new time and gradient apply to a fresh
        // trail. The lifetime becomes 1 second, or 0.1 if suppressed.
        trailRenderer.Clear();
        trailRenderer.time = 1f;
        if (supressed)
        {
            trailRenderer.time = 0.1f;
        }
        SetColor(gradient);
    }

    void OnEnable()
    {
        // Only the counter is reset here, so a re-enabled trail starts its fade from 0.
        counter = 0f;
    }

    public void Hit(RaycastHit hit)
    {
        go = true;
        hitEvent.Invoke();
    }

    float counter;
    void Update()
    {
        minTime -= Time.deltaTime;

        if (minTime > 0)
        {
            return;
        }

        if (!go)
        {
            return;
        }

        // With time = 0.5 at 60 fps, the counter rises by about 0.033 per frame and reaches 1
        // after half a second.
        counter += Time.deltaTime / time;

        // The width curve's value scales the damage-based startWidth, for example 0.5 × 0.2 = 0.1.
        trailRenderer.widthMultiplier = curve.Evaluate(counter) * startWidth;
        trailRenderer.startColor = gradient.Evaluate(counter);
        trailRenderer.endColor = gradient2.Evaluate(counter);
    }

    internal bool supressed = false;

    public void SetColor(Gradient trailColor)
    {
        // SetColor can be called before Start has cached the renderer, so it fetches the renderer
        // itself.
        if (!trailRenderer)
        {
            trailRenderer = GetComponent<TrailRenderer>();
        }

        if (trailRenderer)
        {
            trailRenderer.colorGradient = trailColor;
        }
    }
}
