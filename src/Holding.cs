/*
 * Carries a main-hand object and an optional off-hand object, and joints the hand rigidbodies to
 * them. StartHolding puts the first object in the main slot and a second one in the off-hand slot.
 * While standing, it starts coroutines that pin the object to grabbingBaseTransform and move each
 * hand to its grip point until ConfigurableJoints exist. Update ends this grab phase once every
 * needed joint exists. From then on, FixedUpdate (standing) or LateUpdate (seated) calls
 * HoldObjectInPlace, which builds a target pose from the object's offsets and drives its PID. Drop
 * destroys the joints and clears all holding state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class Holding : MonoBehaviour
{
    /// <summary>
    /// Main-hand slot, filled by the first StartHolding; heldObjectOffHand takes a second object
    /// while this slot is filled.
    /// </summary>
    public HoldableObject heldObject;
    public HoldableObject heldObjectOffHand;
    public Transform baseTransform;
    /// <summary>
    /// Pose source during the grab phase (HoldweaponStill); baseTransform is the pose source
    /// afterwards.
    /// </summary>
    Transform grabbingBaseTransform;

    private Rigidbody rightHand;
    private Rigidbody leftHand;

    /// <summary>
    /// Set by ConnectRig once a hand is jointed; Update and Grab treat a non-null joint as meaning
    /// that hand is done.
    /// </summary>
    [HideInInspector]
    public ConfigurableJoint leftHandJoint;
    [HideInInspector]
    public ConfigurableJoint rightHandJoint;

    public float grabForce;

    private float strength = 1f;

    /// <summary>
    /// Shared by all grab coroutines: they run while it is true. When Update or Drop clears it,
    /// they end and HoldObjectInPlace takes over.
    /// </summary>
    [HideInInspector]
    public bool isGrabbing;
    Transform rotaionTarget;

    bool hasMainHandWeapon;
    Player m_player;
    WeaponHandler weapons;
    private Sitting sitting;
    private PlayerDeath death;

    public LayerMask mask;
    Strength str;
    PID leftHandPID;
    PID rightHandPID;
    StandingDataHandler standingData;
    [EventRef]
    public string soundEvent;

    Skydiving skydiving;

    bool isgmode;
    public bool isGMode
    {
        get { return isgmode; }
        // Forced to false while the player is down or dead; GangstaModeHandler is told only when
        // the stored value actually changes.
        set
        {
            if (m_player.m_playerDeath.isDown || m_player.m_playerDeath.dead)
            {
                value = false;
            }
            bool isGModebool = isgmode;
            isgmode = value;
            if (isGModebool != isgmode)
            {
                GlobalInstance<GangstaModeHandler>.Instance.UpdateSound(m_player);
            }
        }
    }

    ProgressBar progress;

    Swimming swimming;
    Player player;

    private void Awake()
    {
        player = GetComponent<Player>();
        death = GetComponent<PlayerDeath>();
        sitting = GetComponent<Sitting>();
        weapons = GetComponent<WeaponHandler>();
        standingData = GetComponent<StandingDataHandler>();
        str = GetComponent<Strength>();
        if (!baseTransform)
        {
            // Required children: HoldingBaseTransform (unless assigned), GrabbingBaseTransform,
            // HandRight, HandLeft and RotationTarget; a missing one throws here.
            baseTransform = GetComponentInChildren<HoldingBaseTransform>().transform;
        }
        grabbingBaseTransform = GetComponentInChildren<GrabbingBaseTransform>().transform;
        rightHand = GetComponentInChildren<HandRight>().GetComponent<Rigidbody>();
        leftHand = GetComponentInChildren<HandLeft>().GetComponent<Rigidbody>();
        rotaionTarget = GetComponentInChildren<RotationTarget>().transform;
        // Overwrites any inspector value with the Map layer.
        mask = LayerMask.GetMask(new string[] { "Map" });
        leftHandPID = leftHand.GetComponent<PID>();
        rightHandPID = rightHand.GetComponent<PID>();
        m_player = GetComponent<Player>();
        progress = transform.GetComponentInChildren<ProgressBar>();

        swimming = GetComponent<Swimming>();
        skydiving = GetComponent<Skydiving>();
    }

    void Start()
    {
        // Sends the initial mode once, so the handler's sound matches before any change.
        GlobalInstance<GangstaModeHandler>.Instance.UpdateSound(m_player);
    }

    // Update is called once per frame
    void Update()
    {
        if (sitting.isSeated)
        {
            return;
        }
        if (death.dead || !heldObject)
        {
            return;
        }
        // Cached for HoldObjectInPlace, where it gates the snap and feeds the PID.
        strength = str.strength;

        // The grab phase ends when each hand is either jointed or has no grip on the held object,
        // and the same holds for the off-hand object if there is one; it also ends as soon as the
        // player has transcended. Example: an object with only rightHandPos needs just
        // rightHandJoint. An off-hand object's left grip was set to its right grip in
        // StartHolding.
        if ((rightHandJoint || !heldObject.rightHandPos) && (leftHandJoint || !heldObject.leftHandPos) && (!heldObjectOffHand || (rightHandJoint || !heldObjectOffHand.rightHandPos) && (leftHandJoint || !heldObjectOffHand.leftHandPos))
            || m_player.m_interactionHandler.hasTranscended)
        {
            if (isGrabbing)
            {
                isGrabbing = false;
            }
        }
    }

    private void LateUpdate()
    {
        if (sitting.isSeated)
        {
            // Seated objects follow the camera rig, so they are posed in LateUpdate, after all
            // Update calls; standing objects are posed during physics in FixedUpdate.
            if (!isGrabbing || m_player.m_interactionHandler.hasTranscended)
            {
                if (heldObject)
                {
                    HoldObjectInPlace(heldObject.rig, heldObject, false);
                }
                if (heldObjectOffHand)
                {
                    HoldObjectInPlace(heldObjectOffHand.rig, heldObjectOffHand, true);
                }
            }
        }
    }

    private void FixedUpdate()
    {
        if (death.dead)
        {
            return;
        }
        if (!sitting.isSeated)
        {
            // While grabbing, HoldweaponStill controls the pose instead, unless the player has
            // transcended.
            if (!isGrabbing || m_player.m_interactionHandler.hasTranscended)
            {
                if (heldObject)
                {
                    HoldObjectInPlace(heldObject.rig, heldObject, false);
                }
                if (heldObjectOffHand)
                {
                    HoldObjectInPlace(heldObjectOffHand.rig, heldObjectOffHand, true);
                }
            }
        }
    }

    void HoldObjectInPlace(Rigidbody rigi, HoldableObject held, bool offHand)
    {
        // Stops the object drifting behind the torso while the player has control and
        // animationState is neither 5 nor 6.
        if (player.m_hasControl.hasControl)
        {
            if(player.anim.animationState != 5 && player.anim.animationState != 6){
            float forwardMod;
            // State 1 lowers the threshold from 0.2 to 0, so only objects behind the torso plane
            // are corrected.
            if (player.anim.animationState == 1)
            {
                forwardMod = 0;
            }
            else
            {
                forwardMod = 1;
            }
            Vector3 currentLocalPos = player.Torso.transform.InverseTransformPoint(rigi.transform.position);
            // Applies only when not looking steeply down (camera forward y above -0.4). Since z is
            // below 0.2 here, the clamp always gives 0.6, so local (0.1, 0.5, -0.3) becomes (0.1,
            // 0.2, 0.6), and both hands jump to the object.
            if (currentLocalPos.z < 0.2f * forwardMod && player.m_playerCamera.transform.forward.y > -0.4f)
            {
                currentLocalPos.z = Mathf.Clamp(currentLocalPos.z, 0.6f, 10);
                currentLocalPos.y = 0.2f; 
                rigi.MovePosition(player.Torso.transform.TransformPoint(currentLocalPos));
                rightHand.transform.position = rigi.transform.position;
                leftHand.transform.position = rigi.transform.position;
            }
            }
        }

        // Offsets are local to the chosen base transform and are turned into world values below.
        Vector3 holdingPos = held.holdingPosition;
        Vector3 holdingRot = held.holdingRotation;
        Vector3 upRot = held.holdingUpRotation;
        if (sitting.isSeated)
        {
            holdingPos += held.sittingOffset;
        }
        // Transcended: zero the x and y of the holding direction and the x and z of the up
        // direction, and push 0.3 farther forward.
        if (m_player.m_interactionHandler.hasTranscended)
        {
            holdingRot.x = 0;
            holdingRot.y = 0;
            upRot.x = 0;
            upRot.z = 0;
            holdingPos.z += 0.3f;
        }
        // The off-hand mirrors across local x, so holdingPosition (0.3, -0.1, 0.5) becomes (-0.3,
        // -0.1, 0.5).
        if (offHand)
        {
            holdingPos.x = -holdingPos.x;
            holdingRot.x = -holdingRot.x;
            upRot.x = -upRot.x;
            upRot.z = -upRot.z;
        }

        Transform baseTra = baseTransform;
        // Seated: narrow the side offset to 30%, aim straight forward and up, and measure from the
        // camera's parent with an extra shift of (0, -0.12, -0.05).
        if (sitting.isSeated)
        {
            holdingPos.x *= 0.3f;
            holdingRot = Vector3.forward;
            upRot = Vector3.up;
            baseTra = m_player.m_playerCamera.transform.parent.transform;
            holdingPos = baseTra.TransformPoint(holdingPos + new Vector3(0, -0.12f, -0.05f));
        }
        else
        {
            holdingPos = baseTra.TransformPoint(holdingPos);
        }
        Vector3 holdingRotation = baseTra.TransformDirection(holdingRot);

        Vector3 upRotation = baseTra.TransformDirection(upRot);
        // This mode rebuilds the position and up direction from the raw holdingPosition, replacing
        // the seated and transcended changes above and redoing the off-hand mirroring; the
        // rotation direction is kept.
        if (isGMode)
        {
            if (offHand)
            {
                Vector3 newHoldingPos = held.holdingPosition;
                newHoldingPos.x = -newHoldingPos.x;
                // Up points to the base's right for the off-hand and to its left for the main
                // hand, tilting each object sideways.
                upRotation = baseTra.TransformDirection(Vector3.right);

                if (sitting.isSeated)
                {
                    Vector3 adjustedPos = newHoldingPos; // Copy existing local position

                    // Seated dual wield: half the forward reach and a fixed height of -0.1; a
                    // single seated off-hand keeps the raw position.
                    if (m_player.m_weaponHandler.isDualWeilding)
                    {
                        adjustedPos.z *= 0.5f; 

                        adjustedPos.y = -0.1f;
                    }

                    holdingPos = baseTra.TransformPoint(adjustedPos);
                }

                else
                {
                    // Standing off-hand: lift 0.2 and move 0.2 to the left, measured from
                    // baseTransform.
                    holdingPos = baseTransform.TransformPoint(newHoldingPos + (Vector3.up * 0.2f) + (Vector3.left * 0.2f));
                }
            }
            else
            {
                upRotation = baseTra.TransformDirection(Vector3.left);

                if (sitting.isSeated)
                {
                    Vector3 adjustedPos = held.holdingPosition; // Copy existing local position

                    if (m_player.m_weaponHandler.isDualWeilding)
                    {
                        adjustedPos.z *= 0.5f;

                        adjustedPos.y = -0.1f;
                    }
                    else
                    {
                        adjustedPos.z *= 1f;

                        // Single seated main hand: height -0.1 and 70% of the side offset, so x
                        // 0.3 becomes 0.21.
                        adjustedPos.y = -0.1f;

                        adjustedPos.x *= 0.7f;
                    }

                    holdingPos = baseTra.TransformPoint(adjustedPos);
                }
                else
                {
                    // Standing main hand mirrors the off-hand case: 0.2 up and 0.2 to the right.
                    holdingPos = baseTransform.TransformPoint(held.holdingPosition + (Vector3.up * 0.2f) + (Vector3.right * 0.2f));
                }
            }
        }

        bool progressing = false;
        // Passed to the PID as its progressing flag when a progress bar is running or the player
        // swims.
        if(progress && progress.isProgressing || swimming.isSwimming)
        {
            progressing = true;
        }

        // Teleports the object when it is too far away. The limit is 1 unit standing or 2 seated,
        // times the player's x scale clamped to 1..3, and it applies only when not skydiving and
        // strength exceeds 0.5. Example: scale 2 while standing gives a 2-unit limit.
        if (Vector3.Distance(rigi.position, holdingPos) > (((sitting && sitting.isSeated) ? 2f : 1f)) * Mathf.Clamp(transform.localScale.x, 1, 3) && !skydiving.enabled && strength > 0.5f)
        {
            rigi.transform.position = holdingPos;
        }

        // Seated objects use the simulated PID, which also gets the seat's inheritVelocityFromRig
        // setting; standing ones use DoPID.
        if (sitting.isSeated)
        {
            held.pid.DoSimulatedPID(holdingPos, holdingRotation, upRotation, strength, progressing, sitting.currentSeat.inheritVelocityFromRig, m_player);
        }
        else
        {
            held.pid.DoPID(holdingPos, holdingRotation, upRotation, strength, progressing);
        }
    }

    public void StartHolding(HoldableObject holdableObject, bool hasOffHand)
    {
        // Multiplies the object's current scale by the player's x scale.
        holdableObject.transform.localScale *= transform.localScale.x;

        holdableObject.isHeld = true;
        holdableObject.OnHold(m_player);
        bool forOffhand = false;
        // The first object fills the main slot; any later object, while that slot is filled, goes
        // to the off-hand.
        if (!hasMainHandWeapon)
        {
            hasMainHandWeapon = true;
            heldObject = holdableObject;
            if (!sitting.isSeated)
            {
                if (heldObject.rightHandPos)
                {
                    StartCoroutine(GrabAfterAAfewFrames(true, rightHand, heldObject, false));
                }
                // The left hand grips the main object only when no off-hand object is expected.
                if (heldObject.leftHandPos && !hasOffHand)
                {
                    StartCoroutine(GrabAfterAAfewFrames(false, leftHand, heldObject, false));
                }
            }
        }
        else
        {
            forOffhand = true;
            heldObjectOffHand = holdableObject;
            // The off-hand object's left grip becomes its right-hand grip; ConnectRig mirrors it
            // later.
            heldObjectOffHand.leftHandPos = heldObjectOffHand.rightHandPos;
            if (!sitting.isSeated && heldObjectOffHand.rightHandPos)
            {
                StartCoroutine(GrabAfterAAfewFrames(false, leftHand, heldObjectOffHand, true));
            }
        }
        holdableObject.isOffhand = forOffhand;

        // Standing: start the grab phase and pin the object until it ends. Seated: no hands are
        // attached; the object becomes kinematic without interpolation and, if it has
        // SetRigidbodySettings, switches to its sitting layers.
        if (!sitting.isSeated)
        {
            isGrabbing = true;
            StartCoroutine(HoldweaponStill(forOffhand, holdableObject));
        }
        else
        {
            holdableObject.rig.isKinematic = true;
            holdableObject.rig.interpolation = RigidbodyInterpolation.None;
            SetRigidbodySettings settings = holdableObject.GetComponent<SetRigidbodySettings>();
            if (settings)
            {
                settings.SetRigidbodyLayers(SetRigidbodySettings.Situation.Sitting, true);
            }
        }
    }

    IEnumerator GrabAfterAAfewFrames(bool mainHand, Rigidbody hand, HoldableObject held, bool offHand)
    {
        // Two frame ends pass before reaching, so HoldweaponStill has already pinned the object at
        // its grab pose.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        StartCoroutine(Grab(mainHand, hand, held, offHand));
    }

    IEnumerator Grab(bool mainHand, Rigidbody hand, HoldableObject held, bool offHand)
    {
        isGrabbing = true;
        // Each frame, moves the hand toward its grip until ConfigurableJoint exists for it; the
        // loop itself ends only when isGrabbing is cleared or the object is destroyed.
        while (isGrabbing && held != null)
        {
            if (mainHand)
            {
                if (!rightHandJoint && !m_player.m_interactionHandler.hasTranscended)
                {
                ReachForPoint(rightHand, rightHand.transform.GetChild(0).position, held.rightHandPos, false, held.rig, held, offHand);
                    // The hand's collider stays off while it reaches.
                    rightHand.GetComponentInChildren<Collider>().enabled = false;
                }
            }
            else
            {
                if (!leftHandJoint && !m_player.m_interactionHandler.hasTranscended)
                {
                ReachForPoint(leftHand, leftHand.transform.GetChild(0).position, held.leftHandPos, true, held.rig, held, offHand);
                    leftHand.GetComponentInChildren<Collider>().enabled = false;
                }
            }
            yield return null;
        }
        // Both hand colliders come back when any grab loop ends.
        leftHand.GetComponentInChildren<Collider>().enabled = true;
        rightHand.GetComponentInChildren<Collider>().enabled = true;
    }

    IEnumerator HoldweaponStill(bool offHand, HoldableObject held)
    {
        // During the grab phase, sets the transform directly every frame, placing the object at
        // its offset from grabbingBaseTransform (mirrored for the off-hand).
        while (isGrabbing && held != null)
        {
            Vector3 adjustedHoldingPos = held.holdingPosition;
            if (offHand)
            {
                adjustedHoldingPos.x = -adjustedHoldingPos.x;
            }
            held.rig.transform.position = grabbingBaseTransform.TransformPoint(adjustedHoldingPos);
            held.rig.transform.rotation = Quaternion.LookRotation(grabbingBaseTransform.TransformDirection(heldObject.holdingRotation));
            yield return null;
        }
    }

    public void Drop()
    {
        if (rightHandJoint)
        {
            // DestroyImmediate makes the joint fields compare as null at once, so checks later in
            // the same frame see the hands as free; Destroy would leave them non-null until the
            // frame ends.
            DestroyImmediate(rightHandJoint);
        }
        if (leftHandJoint)
        {
            DestroyImmediate(leftHandJoint);
        }

        List<HoldableObject> heldObjects = new List<HoldableObject>();
        if (heldObject)
        {
            heldObjects.Add(heldObject);
        }
        if (heldObjectOffHand)
        {
            heldObjects.Add(heldObjectOffHand);
        }
        if (heldObject)
        {
            heldObject.OnDrop();
        }

        // Restores free physics: gravity on, no drag, and no physic material on any child
        // collider.
        for (int i = 0; i < heldObjects.Count; i++)
        {
            heldObjects[i].holder = null;
            heldObjects[i].isHeld = false;
            heldObjects[i].rig.useGravity = true;
            heldObjects[i].rig.drag = 0f;
            heldObjects[i].rig.angularDrag = 0f;
            foreach (var col in heldObjects[i].GetComponentsInChildren<Collider>())
            {
                col.material = null;
            }
        }

        weapons.leftWeapon = null;
        weapons.rightWeapon = null;

        heldObject = null;
        heldObjectOffHand = null;

        // Reset so that the next StartHolding fills the main slot again.
        hasMainHandWeapon = false;
        isGrabbing = false;
    }

    void ReachForPoint(Rigidbody rigToReach, Vector3 forcePosition, Transform targetPositionTransform, bool isLeft, Rigidbody rigToGrab, HoldableObject held, bool offHand)
    {
        if (targetPositionTransform == null)
        {
            return;
        }
        // This line shows only in the editor's Scene view.
        Debug.DrawLine(forcePosition, targetPositionTransform.position - (forcePosition - rigToReach.position));
        // Moves the hand so its first child, its grip point, lands on the target: a hand at
        // (0,0,0) with its child at (0,0,0.1) and target (1,0,0) moves to (1,0,-0.1).
        rigToReach.MovePosition(targetPositionTransform.position - (forcePosition - rigToReach.position));
        // The distance uses the child position from before the move; under 0.5 units, the hand is
        // jointed.
        if (Vector3.Distance(targetPositionTransform.position, forcePosition) < 0.5f)
        {
            ConnectRig(rigToReach, rigToGrab, targetPositionTransform, isLeft, held, offHand);
        }
    }

    void ConnectRig(Rigidbody startRig, Rigidbody targetRig, Transform targetPositionTransform, bool isLeft, HoldableObject held, bool offHand)
    {
        // No joint is made without a target body or while the player is dead or down, so the grab
        // loop keeps reaching.
        if (!targetRig)
        {
            return;
        }
        if (m_player.m_playerDeath.dead || m_player.m_playerDeath.isDown)
        {
            return;
        }
        ConfigurableJoint joint = startRig.gameObject.AddComponent<ConfigurableJoint>();
        if (offHand)
        {
            // Mirrors the grip by negating its local yaw; this changes the grip transform itself.
            targetPositionTransform.localRotation = Quaternion.Euler(targetPositionTransform.localEulerAngles.x, -targetPositionTransform.localEulerAngles.y, targetPositionTransform.localEulerAngles.z);
        }
        startRig.transform.rotation = targetPositionTransform.rotation;
        // Snaps the hand's rotation to the grip, then shifts the hand so its grip child sits
        // exactly on the grip point.
        startRig.transform.position += targetPositionTransform.position - startRig.transform.GetChild(0).position;
        joint.connectedBody = targetRig;
        joint.projectionMode = JointProjectionMode.PositionAndRotation;
        // Position is locked to the object; rotation is limited.
        joint.xMotion = ConfigurableJointMotion.Locked;
        joint.yMotion = ConfigurableJointMotion.Locked;
        joint.zMotion = ConfigurableJointMotion.Locked;
        joint.angularXMotion = ConfigurableJointMotion.Limited;
        joint.angularYMotion = ConfigurableJointMotion.Limited;
        joint.angularZMotion = ConfigurableJointMotion.Limited;
        // SoftJointLimit and SoftJointLimitSpring are structs, so each is edited as a copy and
        // assigned back. Twist angles set the low and high X limits, and swing angles the Y and Z
        // limits; swingSpring goes to the X limit spring and twistSpring to the Y/Z one.
        SoftJointLimit limit = joint.highAngularXLimit;
        limit.limit = held.twistAngles.y;
        joint.highAngularXLimit = limit;
        limit.limit = held.twistAngles.x;
        joint.lowAngularXLimit = limit;
        limit.limit = held.swingAngles.x;
        joint.angularYLimit = limit;
        limit.limit = held.swingAngles.y;
        joint.angularZLimit = limit;
        SoftJointLimitSpring spring = joint.angularXLimitSpring;
        spring.spring = held.swingSpring;
        joint.angularXLimitSpring = spring;
        spring.spring = held.twistSpring;
        joint.angularYZLimitSpring = spring;
        // Anchor at the hand's grip child, in the hand's local space.
        joint.anchor = startRig.transform.InverseTransformPoint(startRig.transform.GetChild(0).position);
        // Storing the joint marks this hand as done for Grab and Update.
        if (isLeft)
        {
            leftHandJoint = joint;
        }
        else
        {
            rightHandJoint = joint;
        }
    }

    public void SetGangstaMode(bool gangstaMode)
    {
        // Goes through the property, so the dead/down rule and the sound update apply.
        isGMode = gangstaMode;
    }
}
