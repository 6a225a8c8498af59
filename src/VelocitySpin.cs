/*
 * Spins the object by rotation scaled by multiplier and by curve at the elapsed time, and sets a
 * uniform scale from scaleCurve.
 */
using UnityEngine;

public class VelocitySpin : MonoBehaviour
{
    public float multiplier = 1;
    public Vector3 rotation;
    public AnimationCurve curve;
    public AnimationCurve scaleCurve;

    private float counter;
	// Use this for initialization
	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Clamped to 0.02 s so a long frame cannot jump along the curves.
        float deltaTime = Mathf.Clamp(Time.deltaTime, 0, 0.02f);

        counter += deltaTime;
        transform.Rotate(rotation * multiplier * curve.Evaluate(counter) * deltaTime * 60, Space.Self);
        transform.localScale = Vector3.one * scaleCurve.Evaluate(counter);
    }
}
