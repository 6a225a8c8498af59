/*
 * A free-flying mover: while enabled it takes control away from the root's HasControl and moves
 * this object relative to the local player's camera, using WASD, Space or E, and Ctrl or Q.
 * Control is restored on disable. Key presses add to a velocity each frame, and FixedUpdate damps
 * it.
 */
using UnityEngine;

public class GodCam : MonoBehaviour
{
    public Vector3 velocity = Vector3.zero;

    HasControl hasControl;

    private void OnEnable()
    {
        // The HasControl is looked up once on the root and cached for later enables and disables.
        if (!hasControl)
            hasControl = transform.root.GetComponent<HasControl>();
        hasControl.hasControl = false;
    }

    private void OnDisable()
    {
        hasControl.hasControl = true;
    }

    // Update is called once per frame
    void Update()
    {
        float speed = 1;

        if (Input.GetKey(KeyCode.LeftShift))
        {
            // Holding Shift doubles the push added each frame.
            speed = 2;
        }

        if (Input.GetKey(KeyCode.W))
        {
            velocity += Player.localPlayer.m_playerCamera.transform.forward * speed;
        }

        if (Input.GetKey(KeyCode.S))
        {
            velocity += -Player.localPlayer.m_playerCamera.transform.forward * speed;
        }

        if (Input.GetKey(KeyCode.A))
        {
            velocity += -Player.localPlayer.m_playerCamera.transform.right * speed;
        }

        if (Input.GetKey(KeyCode.D))
        {
            velocity += Player.localPlayer.m_playerCamera.transform.right * speed;
        }

        if (Input.GetKey(KeyCode.Space) || Input.GetKey(KeyCode.E))
        {
            velocity += Vector3.up * speed;
        }

        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.Q))
        {
            velocity += -Vector3.up * speed;
        }

        // The velocity is scaled by 0.2 and frame time, so a velocity of 50 moves the object 10
        // units per second.
        transform.position += velocity * Time.deltaTime * 0.2f;
    }

    private void FixedUpdate()
    {
        // Damping runs at the physics step: with no key held, velocity drops to about 36% after 20
        // steps (0.95^20 ≈ 0.358).
        velocity *= 0.95f;
    }
}
