/*
 * Runs one boss behaviour step that, while active, replays a list of configured sub-actions on the
 * boss unit every frame and ends itself when its chosen completion rule is met. StartAction resets
 * per-run state and sets isActive. Update then calls DoActions and CheckCondition each frame, but
 * only once a local player and a boss unit exist. DoActions writes attack, movement, look and
 * health changes through the parent BossController's bossUnit, and EndAction clears that unit's
 * input. Every timed completion rule shares the counter field, which only ResetValues sets back to
 * zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossControllerAction_Combination : BossControllerAction
{
    /// <summary>
    /// Selects which branch of CheckCondition ends the action; Instant ends it right after the
    /// first pass of DoActions.
    /// </summary>
    public enum CompletionType
    { Instant, Time, TimeAtPoint, DistanceToTarget, ObjectPickedUp }
    public BossControllerAction_CombinationInstance[] actions;
    public CompletionType completionType;

    public GameObject objectToPickUp;
    public Transform targetPoint;

    /// <summary>
    /// Scales how far movement and look targets are pushed along the fixed direction myRand, in
    /// proportion to distance; see GetRandomOffset.
    /// </summary>
    [Range(0f, 1f)]
    public float randomOffset;
    public float completionTime = 5;
    public float distanceToTarget = 5;
    /// <summary>
    /// Random unit-sphere direction picked once in Awake with y zeroed, so it is horizontal and its
    /// length can be below 1.
    /// </summary>
    Vector3 myRand;
    BossController bossController;
    /// <summary>
    /// Seconds accumulated toward completionTime by the timed completion types.
    /// </summary>
    float counter;

    public override void StartAction()
    {
        // Resetting before activating lets Equip and UnityEvent sub-actions fire again and
        // restarts the timer for this run.
        ResetValues();
        isActive = true;
    }

    public override void EndAction()
    {
        isActive = false;
        // Clears the boss unit's input, which MoveTo and the sprint flags write to every frame.
        bossController.bossUnit.input.Clear();
    }

    private void Awake()
    {
        // This object must sit under a BossController, because every later method reads
        // bossController.bossUnit.
        bossController = GetComponentInParent<BossController>();
        myRand = Random.onUnitSphere;
        myRand.y = 0;

        if (objectToPickUp) {
            Pickup pickup = objectToPickUp.GetComponent<Pickup>();
            if (pickup) {
                pickup.ignoreNetworking = true;
            }
        }
    }

    private void Update()
    {
        // Both guards run before isActive is checked, so without a local player or a boss unit the
        // action neither advances nor completes.
        if (!Player.localPlayer)
        {
            return;
        }

        if (!bossController.bossUnit)
        {
            return;
        }


        if (isActive)
        {
            DoActions();
            CheckCondition();
        }
    }

    void ResetValues()
    {
        counter = 0;
        for (int i = 0; i < actions.Length; i++)
        {
            actions[i].hasCalled = false;
        }
    }

    /// <summary>
    /// The timed branches add frame time to counter and call EndAction once it exceeds
    /// completionTime. Example: with the Time type, completionTime 5 and 60 fps, EndAction fires
    /// after about 300 frames.
    /// </summary>
    void CheckCondition() {

        // The ObjectPickedUp counter runs only once objectToPickUp tests false, for example after
        // it has been destroyed, and then waits completionTime more seconds.
        if (completionType == CompletionType.ObjectPickedUp && !objectToPickUp) {
            counter += Time.deltaTime;
            if (counter > completionTime) {
                EndAction();
            }
        }

        // Counter is not reset when the player leaves the radius, so time spent inside it adds up
        // across separate visits; TimeAtPoint behaves the same way.
        if (completionType == CompletionType.DistanceToTarget && Vector3.Distance(Player.localPlayer.m_torso.transform.position, bossController.bossUnit.m_torso.transform.position) < distanceToTarget)
        {
            counter += Time.deltaTime;
            if (counter > completionTime)
            {
                EndAction();
            }
        }

        // Distance is measured on the horizontal plane only: both y values are zeroed, so a target
        // point above or below the boss still counts.
        if (completionType == CompletionType.TimeAtPoint) {
            Vector3 targetPointPos = targetPoint.position;
            Vector3 bossPos = bossController.bossUnit.m_torso.transform.position;
            targetPointPos.y = 0;
            bossPos.y = 0;
            if (Vector3.Distance(targetPointPos, bossPos) < distanceToTarget) {
                counter += Time.deltaTime;
                if (counter > completionTime) {
                    EndAction();
                }
            }
        }

        if (completionType == CompletionType.Instant) {
            EndAction();
        }

        if (completionType == CompletionType.Time) {
            counter += Time.deltaTime;
            if (counter > completionTime) {
                EndAction();
            }
        }
    }

    /// <summary>
    /// Yields twice before putting the weapon hierarchy on layer 30, so the layer is set a frame or
    /// more after the equip in DoActions.
    /// </summary>
    IEnumerator DelaySetLayer(GameObject objToLayer) {
        yield return new WaitForSeconds(0);
        yield return new WaitForSeconds(0);
        objToLayer.SetLayerRecursively(30, -1);
    }

    void DoActions() {

        // A dead boss runs no sub-actions, but CheckCondition still runs and can still end the
        // action.
        if (bossController.bossUnit.m_playerDeath.dead) {
            return;
        }

        // All entries run every frame in array order, so a later GoTo entry overwrites the
        // movement direction and sprint flag written by an earlier one.
        for (int i = 0; i < actions.Length; i++)
        {
            // Attack presses attack on each frame the player's torso is within attackRange; the
            // default range is infinite, so it attacks at any distance.
            if (actions[i].actionType == BossControllerAction_CombinationInstance.ActionType.Attack)
            {
                if (!bossController.bossUnit.m_playerDeath.dead && Vector3.Distance(bossController.bossUnit.m_torso.transform.position, Player.localPlayer.m_torso.transform.position) < actions[i].attackRange) {
                    bossController.bossUnit.m_weaponHandler.PressAttack(true, true);
                }
            }

            if (actions[i].actionType == BossControllerAction_CombinationInstance.ActionType.Equip) {
                // Equip runs once per StartAction unless allowMultipleCalls is set, in which case
                // a new copy is instantiated and picked up every frame.
                if (!actions[i].hasCalled || actions[i].allowMultipleCalls) {
                    Pickup pickup = Instantiate(actions[i].eqiupObject).GetComponent<Pickup>();
                    pickup.ignoreNetworking = true;
                    bossController.bossUnit.GetComponent<InteractionHandler>().PickUp(pickup);
                    bossController.bossUnit.m_weaponHandler.CurrentWeapon = Pickup.EquipSlots.WeaponSlot01;
                    MeleeWeapon wepon = bossController.bossUnit.m_weaponHandler.rightWeapon.gameObject.GetComponent<MeleeWeapon>();
                    if (wepon)
                    {
                        wepon.allowHiLocalPlayer = true;
                        StartCoroutine(DelaySetLayer(bossController.bossUnit.m_weaponHandler.rightWeapon.gameObject));
                    }
                    actions[i].hasCalled = true;
                }
            }

            if (actions[i].actionType == BossControllerAction_CombinationInstance.ActionType.GoToPoint)
            {
                bossController.bossUnit.input.isSpringting = actions[i].sprint;
                MoveTo(actions[i].targetPoint.position, actions[i]);
            }

            if (actions[i].actionType == BossControllerAction_CombinationInstance.ActionType.LookAtPoint)
            {
                LookAtTarget(actions[i].targetPoint.position, actions[i]);
            }

            if (actions[i].actionType == BossControllerAction_CombinationInstance.ActionType.GoToPlayer)
            {
                bossController.bossUnit.input.isSpringting = actions[i].sprint;
                MoveTo(Player.localPlayer.m_torso.transform.position, actions[i]);
            }

            if (actions[i].actionType == BossControllerAction_CombinationInstance.ActionType.LookAtPlayer)
            {
                // Leads the aim by player velocity scaled by distance: with velocity (4,0,0),
                // distance 10 and playerLookPrediction 1, the target shifts 4*10*0.05 = 2 units
                // along x.
                LookAtTarget(Player.localPlayer.m_torso.transform.position + Player.localPlayer.m_torso.rig.velocity * Vector3.Distance(bossController.bossUnit.m_torso.transform.position, Player.localPlayer.m_torso.transform.position) * 0.05f * actions[i].playerLookPrediction, actions[i]);
            }

            if (actions[i].actionType == BossControllerAction_CombinationInstance.ActionType.UnityEvent) {
                if (!actions[i].hasCalled || actions[i].allowMultipleCalls) {
                    actions[i].unityEvent.Invoke();
                    actions[i].hasCalled = true;
                }
            }

            // SetFullHP rewrites health to 100 every active frame. TakeDamagePerSecond passes an
            // upward vector of length dmgPerSecond times frame time, about 0.083 per frame for 5
            // per second at 60 fps.
            switch (actions[i].actionType)
            {
                case BossControllerAction_CombinationInstance.ActionType.SetFullHP:
                    bossController.bossUnit.m_playerDeath.health = 100;
                    break;
                case BossControllerAction_CombinationInstance.ActionType.TakeDamagePerSecond:
                    bossController.bossUnit.m_playerDeath.TakeDamage(Vector3.up * actions[i].dmgPerSecond * Time.deltaTime, Vector3.zero);
                    break;
            }
        }
    }

    /// <summary>
    /// Multiplies moveSpeed on every entry in place, so calls compound: two calls with 0.5 turn a
    /// speed of 1 into 0.25, and StartAction does not restore it.
    /// </summary>
    public void ChangeStats(float movementSpeedChange = 1) {
        for (int i = 0; i < actions.Length; i++) {
            actions[i].moveSpeed *= movementSpeedChange;
        }
    }

    void LookAtTarget(Vector3 pos, BossControllerAction_CombinationInstance action)
    {
        // Adds the fixed lookOffset and a distance-scaled random offset, and passes frame time
        // times lerpSpeed to LookAt as the blend amount.
        bossController.bossUnit.LookAt(pos + action.lookOffset + GetRandomOffset(pos), action.ignoreYLook, Time.deltaTime * action.lerpSpeed);
    }

    void MoveTo(Vector3 pos, BossControllerAction_CombinationInstance action)
    {
        // Draw a line just to show it off during testing
        Debug.DrawLine(bossController.bossUnit.m_torso.transform.position, pos + GetRandomOffset(pos));
        // The direction is normalized before it is scaled by moveSpeed, so speed does not depend
        // on distance; zeroing y afterwards leaves less than moveSpeed when the target is above or
        // below.
        bossController.bossUnit.input.inputMovementDirection = action.moveSpeed * (pos + GetRandomOffset(pos) - bossController.bossUnit.m_torso.transform.position).normalized;
        bossController.bossUnit.input.inputMovementDirection.y = 0;
    }

    Vector3 GetRandomOffset(Vector3 pos)
    {
        // The offset grows with distance: at 20 units with randomOffset 0.5 it is 10 times myRand,
        // and it shrinks toward zero as the boss nears the point.
        return Vector3.Distance(bossController.bossUnit.m_torso.transform.position, pos) * myRand * randomOffset;
    }
}
