/*
 * Pans a server debug camera over the horizontal plane with WASD and zooms its orthographic size
 * with O and L. Holding left shift switches from movement speed to sprint speed. Pan speed is
 * scaled by zoom so that the view moves faster when zoomed out.
 */
using UnityEngine;

public class ServerCameraMovement : MonoBehaviour
{
    //Speed camera moves at
    [SerializeField]
    private float m_movementSpeed = 10;

    [SerializeField]
    private float m_sprintSpeed = 20;

    //Reference to the unity camera for zooming in/out functionality e.i. changing its orthographic size
    private Camera m_camera;

    /// <summary>
    /// Always equals the orthographic size divided by 10; Start and each zoom key keep it in step
    /// with the size.
    /// </summary>
    private float m_zoom = 1;
    public float Zoom { get { return m_zoom; } }
    void Start()
    {
        m_camera = this.GetComponent<Camera>();
        m_zoom = m_camera.orthographicSize / 10;
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 movementVector = new Vector3(0.0f, 0.0f, 0.0f);

        if (Input.GetKey(KeyCode.W))
        {
            movementVector.z += 1 * m_zoom;
        }
        if (Input.GetKey(KeyCode.S))
        {
            movementVector.z -= 1 * m_zoom;
        }
        if (Input.GetKey(KeyCode.A))
        {
            movementVector.x -= 1 * m_zoom;
        }
        if (Input.GetKey(KeyCode.D))
        {
            movementVector.x += 1 * m_zoom;
        }
        if (Input.GetKey(KeyCode.O) && m_camera.orthographicSize > 10)
        {
            // While O is held, every frame shrinks the size by 10, but only while the result stays
            // above zero.
            m_camera.orthographicSize -= 10;
            m_zoom = m_camera.orthographicSize / 10;
        }
        if (Input.GetKey(KeyCode.L))
        {
            m_camera.orthographicSize += 10;
            m_zoom = m_camera.orthographicSize / 10;
        }
        bool isSprinting = false;

        //if shift is held, sprint
        if (Input.GetKey(KeyCode.LeftShift))
        {
            isSprinting = true;
        }

        Vector3 currentPositon = this.transform.position;
        // Zoom enters twice, in the vector and in zoom/100, so speed grows with the square of
        // size. For example, size 100 gives zoom 10, and holding W without sprint gives 10·10·0.1
        // = 10 units per second. Size 200 gives zoom 20 and 20·10·0.2 = 40 units per second.
        currentPositon += movementVector * Time.deltaTime * (isSprinting ? m_sprintSpeed : m_movementSpeed) * (m_zoom / 100);


        this.transform.position = currentPositon;
    }
}
