/*
 * Moves this object by the same amount the ADS object under the root has moved from its own start
 * position. The offset is multiplied by camMovementMultiplier and divided by the parent's x scale.
 */
using UnityEngine;

public class ScopeADS : MonoBehaviour
{
	private void Start()
	{
		this.startPos = base.transform.localPosition;
		this.ads = base.transform.root.GetComponentInChildren<ADS>();
		// If no ADS exists under the root, this object never moves.
		if (!this.ads)
		{
			return;
		}
		this.adsStartPos = this.ads.transform.localPosition;
	}

	private void LateUpdate()
	{
		if (!this.ads)
		{
			return;
		}
		this.adsDelta = this.ads.transform.localPosition - this.adsStartPos;
		// Dividing by the parent's scale keeps the world movement matched: a parent scale of 0.5
		// doubles the local offset.
		base.transform.localPosition = this.startPos + this.adsDelta * (1f / base.transform.parent.localScale.x) * this.camMovementMultiplier;
	}

	private ADS ads;

	private Vector3 adsStartPos;

	private Vector3 startPos;

	public float camMovementMultiplier = 1f;

	public Vector3 adsDelta;
}
