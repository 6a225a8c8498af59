/*
 * Animates a trail's width and its start and end colors along one curve and two gradients. The
 * animation runs over time seconds, starting again each time the object is enabled.
 */
using UnityEngine;

public class TrailRendererOverTime : MonoBehaviour {

    TrailRenderer trailRenderer;
    public Gradient gradient;
    public Gradient gradient2;
    public AnimationCurve curve;

    float counter;
    public float time = 2;
    void Awake () {
        trailRenderer = GetComponent<TrailRenderer> ();
    }

    void OnEnable () {
        counter = 0;
    }
    void Update () {
        // The counter goes from 0 to 1 over time seconds; with time 2, it reaches 1 after two
        // seconds. It keeps rising past 1 after that.
        counter += Time.deltaTime / time;
        trailRenderer.widthMultiplier = curve.Evaluate (counter);
        trailRenderer.startColor = gradient.Evaluate (counter);
        trailRenderer.endColor = gradient2.Evaluate (counter);

    }

}
