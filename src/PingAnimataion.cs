/*
 * Loops a ping marker. A phase advanced by unscaled time times animationSpeed grows the disc
 * radius from zero to its starting value each cycle. The same phase moves the arrow back along
 * local forward by arrowCurve. The first tenth of each cycle fires a boop on scaleShake.
 */
using Shapes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PingAnimataion : MonoBehaviour
{
	public Disc disc;
	public ScaleShake scaleShake;
	public float boopForce = 1f;
	public AnimationCurve arrowCurve;
    public Transform arrow;
    public float animationSpeed = 1.5f;

	private Vector3 localArrowPos;
	private float targetRadius;

    private float t;

    void Awake()
	{
		targetRadius = disc.Radius;
		localArrowPos = arrow.localPosition;
    }

    void Update()
	{
		t += Time.unscaledDeltaTime * animationSpeed;
		// The fractional part is the phase; animationSpeed 1.5 gives one cycle every 0.667 s.
		float designedT = t % 1;
		if(designedT < 0.1f)
		{
            DoBoop();
        }

		disc.Radius = targetRadius * designedT;

        float arrowT = arrowCurve.Evaluate(designedT);
		arrow.localPosition = localArrowPos - Vector3.forward * arrowT;
	}

    private bool canBoop = true;

    public void DoBoop()
    {
        if(!canBoop)
        {
            return;
        }

        StartCoroutine(BoopCooldown());

        scaleShake.AddForce(boopForce);
    }

    private IEnumerator BoopCooldown()
    {
        canBoop = false;
        // The cooldown is half a cycle, so the several frames inside the first tenth still fire
        // only one boop per cycle.
        yield return new WaitForSecondsRealtime(0.5f / animationSpeed);
        canBoop = true;
    }

}
