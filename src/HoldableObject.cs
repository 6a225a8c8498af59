/*
 * Holds the per-object settings and references that Holding uses to carry this object: local
 * holding offsets and up direction, a seated offset, and joint limits and springs for the hand
 * grips. Awake caches the Rigidbody, the PID and the grip transforms of child RightHandPos and
 * LeftHandPos markers. A missing marker leaves its grip null, which Holding treats as no grip for
 * that hand.
 */
using UnityEngine;

public class HoldableObject : MonoBehaviour
{
    [HideInInspector] public bool isOffhand;
    public Vector3 holdingPosition;
    public Vector3 holdingRotation;
    public Vector3 holdingUpRotation;
    public Vector3 sittingOffset;
    [HideInInspector] public Rigidbody rig;
    [HideInInspector] public Transform leftHandPos;
    [HideInInspector] public Transform rightHandPos;
    [HideInInspector] public PID pid;

    /// <summary>
    /// Copied into the hand ConfigurableJoint's angular limits and limit springs when Holding
    /// attaches a hand.
    /// </summary>
    public Vector2 swingAngles;
    public float swingSpring;
    public Vector2 twistAngles;
    public float twistSpring;
    public bool isHeld;
    DragHandler dragHandler;
    public Transform holder;
    Pickup pickup;

    [HideInInspector]public Player m_player;

    void Awake()
    {
        pid = GetComponent<PID>();
        rig = GetComponent<Rigidbody>();
        RightHandPos handPos = GetComponentInChildren<RightHandPos>();
        if (handPos)
        {
            rightHandPos = handPos.transform;
        }
        LeftHandPos handPos2 = GetComponentInChildren<LeftHandPos>();
        if (handPos2)
        {
            leftHandPos = handPos2.transform;
        }
        dragHandler = GetComponent<DragHandler>();
        pickup = GetComponent<Pickup>();
    }

    public void OnHold(Player player)
    {
        m_player = player;
    }

    public void OnDrop()
    {
        m_player = null;
    }

    // Update is called once per frame
    void Update()
    {
        // Drag is switched fully on while held and off otherwise, every frame, through the
        // DragHandler.
        if (isHeld)
        {
            dragHandler.dragAmount = 1f;
        }
        else
        {
            dragHandler.dragAmount = 0f;
        }
    }
}
