/*
 * Springs this object's uniform scale back toward its starting x scale, or toward 1 when
 * force1Scale is set. AddForce kicks the scale velocity to start a jiggle.
 */
using UnityEngine;

public class ScaleJiggle : MonoBehaviour
{
	private void Start()
	{
		this.startScale = base.transform.localScale.x;
		if (this.force1Scale)
		{
			this.startScale = 1f;
		}
	}

	private void Update()
	{
		// Using unscaled time capped at 0.03 seconds keeps the spring bounded after long frames
		// and lets it run while the game is paused.
		float clampedDeltaTime = Mathf.Clamp(Time.unscaledDeltaTime, 0f, 0.03f);
		// Stiffness is 500. For example, a scale of 1.2 against 1.0 gives −100, which lowers the
		// velocity by 3 in a 0.03-second frame, before the drag is applied once per frame.
		float springForce = (this.startScale - base.transform.localScale.x) * 500f;
		this.scaleVelocity += springForce * clampedDeltaTime;
		this.scaleVelocity *= this.drag;
		base.transform.localScale += Vector3.one * this.scaleVelocity * clampedDeltaTime * this.multiplier;
	}

	public void AddForce(float force)
	{
		this.scaleVelocity += force * 1f;
	}

	public float drag = 0.7f;

	public float multiplier = 1f;

	private float startScale;

	private float scaleVelocity;

	public bool force1Scale;
}
