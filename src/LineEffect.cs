using UnityEngine;

/// <summary>
/// Stretches a line, such as a grapple rope, between two transforms every frame. Until the delay
/// has passed the line stays collapsed at its start.
/// </summary>
public class LineEffect : MonoBehaviour
{
	private LineRenderer line;

	private Transform from;

	private Transform to;

	private float counter;

	private void Awake()
	{
		this.line = base.GetComponent<LineRenderer>();
	}

	public void Play(Transform from, Transform to, float delay)
	{
		this.from = from;
		this.to = to;
		this.counter = -delay;
	}

	private void LateUpdate()
	{
		if (!this.from || !this.to)
		{
			return;
		}
		this.counter += Time.deltaTime;
		this.line.SetPosition(0, this.from.position);
		this.line.SetPosition(1, (this.counter < 0f) ? this.from.position : this.to.position);
	}
}
