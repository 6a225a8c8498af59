/*
 * Stores a ground point for the hip, read and written through GroundPosition. RaycastGround sets
 * it from a straight-down ray of up to 10 units against m_groundMask, and keeps the old value when
 * nothing is hit.
 */
using UnityEngine;

public class Hip : MonoBehaviour
{
    [SerializeField]
    private LayerMask m_groundMask;
    private Vector3 m_groundPosition;
    public Vector3 GroundPosition
    {
        get
        {
            return m_groundPosition;
        }
        set
        {
            m_groundPosition = value;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    void RaycastGround()
    {
        RaycastHit hit;

        if(Physics.Raycast(new Ray(transform.position, -Vector3.up), out hit, 10f, m_groundMask)){
            m_groundPosition = hit.point;
        }
    }
}
