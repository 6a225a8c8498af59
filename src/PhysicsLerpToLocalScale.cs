/*
 * Springs a RectTransform's sizeDelta toward targetScale. Each physics step, or each frame when
 * useFixedUpdate is off, adds the remaining difference to a velocity and damps it by drag. Every
 * frame, the size then moves by that velocity times spring times a delta time capped at 0.05 s.
 * With hardTarget, going past the start-to-target distance bounces and snaps.
 */
using UnityEngine;

public class PhysicsLerpToLocalScale : MonoBehaviour
{
	public OneShotSFX hitTargetSound;

	public float hitFriction = 0.5f;
	public float killVelocity = 0.1f;
	public float spring = 10;
	public float drag = 0.8f;
	public bool hardTarget;
	public Vector2 targetScale;
    public bool useFixedUpdate = true;
    public bool unscaled;

    private Vector2 velocity;

	private Vector2 startScale;
	private float startDistToTarget;

    private RectTransform rectTransform;
    private int soundPlays;


    void Awake()
    {
        rectTransform = transform as RectTransform;
    }

    void Start()
    {
		Initialize();
    }

	/// <summary>
	/// Run this again after changing targetScale so that the overshoot test measures from the
	/// current size.
	/// </summary>
	public void Initialize()
	{
        startScale = rectTransform.sizeDelta;
        startDistToTarget = Vector2.Distance(startScale, targetScale);
    }


    private void UpdateVelocity()
    {
        Vector2 deltaToTargetScale = targetScale - rectTransform.sizeDelta;
        velocity += deltaToTargetScale;
        velocity *= drag;
    }

    void FixedUpdate()
    {
        if (useFixedUpdate)
            UpdateVelocity();
    }

    public void AddForce(Vector2 force)
    {
        velocity += force;
    }

    private Vector2 DeltaPos()
    {
        // The cap keeps long frames from jumping; a 0.2 s frame moves as if it were 0.05 s.
        return velocity * spring * Mathf.Clamp(unscaled ? Time.unscaledDeltaTime : Time.deltaTime, 0, 0.05f);
    }

    void Update()
    {
        if (!useFixedUpdate)
            UpdateVelocity();
        Vector2 deltaScale = DeltaPos();

        rectTransform.sizeDelta += deltaScale;

        // For example, with start (100,100) and target (200,100), the limit is 100, so a size of
        // (205,100) at distance 105 triggers the bounce.
        if (hardTarget && Vector2.Distance(startScale, rectTransform.sizeDelta) > startDistToTarget)
        {
            Debug.Log("SWITCH");
            velocity = -velocity * hitFriction;

            // A rebound slower than killVelocity is stopped outright.
            if (velocity.magnitude < killVelocity)
				velocity = Vector2.zero;

			// soundPlays is never reset, so the hit sound plays at most once in the component's
			// lifetime.
			if(soundPlays < 1 && hitTargetSound)
			{
                hitTargetSound.Play();
                soundPlays++;
			}
            rectTransform.sizeDelta = targetScale;
        }
    }
}
