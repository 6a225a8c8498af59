/*
 * Moves the camera gently around its starting local position. It combines slow Perlin-noise drift
 * with a spring that mouse movement can push. All timing uses unscaled time, so the motion
 * continues while the game's time scale is zero.
 */
using UnityEngine;

public class CameraIdleMovement : MonoBehaviour
{
    Vector3 startPos;
    Vector3 velocityPos;
    Vector3 velocity;
    // Start is called before the first frame update
    void Start()
    {
        startPos = transform.localPosition;
    }

    // Update is called once per frame
    void Update()
    {
        // Spring step: the offset pulls the velocity back toward zero and mouse input adds to it.
        // The 0.8 per-frame damping stops it oscillating for long.
        velocity += -velocityPos * 10f;
        velocity.y += Input.GetAxis("Mouse Y") * 0.1f;
        velocity.x += Input.GetAxis("Mouse X") * 0.1f;
        velocity *= 0.8f;
        velocityPos += velocity * Time.unscaledDeltaTime * 0.1f;

        float size = 0.05f;

        // Each noise term moves along the camera's up or right axis by at most 0.05 units, sampled
        // at slightly different rates so the two axes don't move in step.
        transform.localPosition = startPos +
            transform.up * Mathf.PerlinNoise(Time.unscaledTime * 0.1f, Time.unscaledTime * 0.1f) * size +
            transform.right * Mathf.PerlinNoise(Time.unscaledTime * 0.12f, Time.unscaledTime * 0.12f) * size +
            velocityPos;

        // A small lerp each frame pulls the result back toward the start position.
        transform.localPosition = Vector3.Lerp(transform.localPosition, startPos, Time.unscaledDeltaTime * 0.05f);
    }
    private void FixedUpdate()
    {
    }
}
