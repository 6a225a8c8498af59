/*
 * Turns the local player's input into movement, stance, jump and weapon state each frame. For the
 * controlling player, Update reads the PlayerActions singleton and writes a normalized movement
 * direction plus forward, back, strafe, sprint, crouch and prone flags. It then sends attack,
 * fire-mode and aim requests to WeaponHandler and CameraMovement. For other players,
 * SetMovementFlags, ChangeMovementVector, ChangeADSState, NetworkShoot and NetworkJump set the
 * same state from outside. The fire mode stored by NetworkShoot lets Update keep holding the
 * trigger for full-auto in network matches. Awake must have cached the components before Update
 * runs.
 */
using Landfall.Network;
using System;
using System.Diagnostics;
using TABGInput;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

public class InputHandler : MonoBehaviour
{
    /// <summary>
    /// A Torso must exist among the children, otherwise the chained GetComponent call on a null
    /// result throws.
    /// </summary>
    private void Awake()
    {
        this.swimming = base.GetComponent<Swimming>();
        this.death = base.GetComponent<PlayerDeath>();
        this.sitting = base.GetComponent<Sitting>();
        this.movement = base.GetComponent<MovementHandler>();
        this.wepaonHandler = base.GetComponent<WeaponHandler>();
        this.hasControl = base.GetComponent<HasControl>();
        this.movementData = base.GetComponent<MovementDataHandler>();
        this.weaponHandler = base.GetComponent<WeaponHandler>();
        this.holding = base.GetComponent<Holding>();
        this.cameraMovement = base.GetComponentInChildren<CameraMovement>();
        this.torso = base.GetComponentInChildren<Torso>().GetComponent<Rigidbody>();
        this.m_playerActions = TABGInput.PlayerActions.Instance;
    }

    private WeaponHandler wepaonHandler;

    private MovementDataHandler movementData;

    private WeaponHandler weaponHandler;

    private CameraMovement cameraMovement;

    private PlayerDeath death;

    private HasControl hasControl;

    private MovementHandler movement;

    private Sitting sitting;

    private Holding holding;

    private Swimming swimming;

    private Rigidbody torso;

    public TABGInput.PlayerActions m_playerActions;

    /// <summary>
    /// Set by a local jump and cleared by the first read of DidJump.
    /// </summary>
    private bool m_DidJump;
    /// <summary>
    /// Read-and-clear: after a jump the first read returns true and resets the flag, and a second
    /// read in the same frame returns false.
    /// </summary>
    public bool DidJump
    {
        get
        {
            bool didJump = m_DidJump;
            if (didJump)
            {
                m_DidJump = false;
            }
            return didJump;
        }
    }

    public Vector3 inputMovementDirection;

    public Vector3 lastInputDirection;

    public bool isStrafing;

    /// <summary>
    /// With mouse and keyboard this latches on the sprint press and is only cleared by walking
    /// back, aiming or firing; with other input types it is reset each frame and set while sprint
    /// is held.
    /// </summary>
    public bool isSpringting;

    public bool SprintWastPressed;

    /// <summary>
    /// True only in the frame sprint is released after being held for less than 0.2 seconds.
    /// </summary>
    public bool tappedMoveAbility;

    /// <summary>
    /// Seconds the sprint button has been held continuously; reset to zero in any frame it is not
    /// pressed.
    /// </summary>
    private float holdMoveAbilityTime;

    public bool isWalkingForward;

    public bool isWalkingBackward;

    public bool isCrouching;

    public bool isProne;

    public bool IsHoldingFire { get; private set; }

    public bool IsGMode
    {
        get
        {
            return holding.isGMode;
        }
    }

    public bool IsADS
    {
        get
        {
            return cameraMovement.ADS;
        }
    }

    /// <summary>
    /// Last mode given to NetworkShoot; Update checks it to keep full-auto fire going for remote
    /// players.
    /// </summary>
    private FiringMode m_NetworkFireMode;

    public bool allowStrafe = true;

    public bool noJump;

    /// <summary>
    /// When set, a jump is issued every controlled frame unless noJump is also set.
    /// </summary>
    public bool alwaysJump;

    /// <summary>
    /// Resets only the movement and stance state; tappedMoveAbility, the hold timer, IsHoldingFire
    /// and the pending jump flag are left as they are.
    /// </summary>
    public void Clear()
    {
        this.inputMovementDirection = Vector3.zero;
        this.lastInputDirection = Vector3.zero;
        this.isStrafing = false;
        this.isSpringting = false;
        this.isWalkingForward = false;
        this.isWalkingBackward = false;
        this.isCrouching = false;
        this.isProne = false;
        this.SprintWastPressed = false;
    }

    private void Update()
    {
        // Dead players skip all processing, including the lastInputDirection update at the end.
        if (this.death && this.death.dead)
        {
            return;
        }
        // Only an object whose HasControl reports control reads local input; others rely on the
        // network setters.
        if (this.hasControl != null && this.hasControl.hasControl)
        {
            // Per-frame flags are rebuilt from scratch below; mouse-and-keyboard sprint is kept
            // because it latches.
            this.isWalkingForward = false;
            this.isWalkingBackward = false;
            this.isStrafing = false;
            if (m_playerActions.InputType != MonoInputType.MouseAndKeyboard)
            {
                this.isSpringting = false;
            }
            this.inputMovementDirection = Vector3.zero;
            this.SprintWastPressed = false;
            // While chatting the movement direction stays zero, and the network-fire and
            // last-direction steps further down are skipped too.
            if (TABGChat.inChat)
            {
                return;
            }
            if (m_playerActions.Sprint.WasPressed)
            {
                this.SprintWastPressed = true;
            }
            // Must run before the timer reset below: in the release frame IsPressed is false, so
            // the accumulated time is read here first, e.g. 0.15 seconds of holding gives a tap
            // and 0.5 seconds does not.
            if (m_playerActions.Sprint.WasReleased)
            {
                if (this.holdMoveAbilityTime < 0.2f)
                {
                    this.tappedMoveAbility = true;
                }
                else
                {
                    this.tappedMoveAbility = false;
                }
            }
            else
            {
                this.tappedMoveAbility = false;
            }
            if (m_playerActions.Sprint.IsPressed)
            {
                this.holdMoveAbilityTime += Time.deltaTime;
            }
            else
            {
                this.holdMoveAbilityTime = 0f;
            }
            // Crouch and prone toggle and cancel each other, and neither can be toggled while
            // swimming.
            if (m_playerActions.Crouch.WasPressed && (this.swimming == null || !this.swimming.isSwimming))
            {
                this.isCrouching = !this.isCrouching;
                this.isProne = false;
            }
            if (m_playerActions.Prone.WasPressed && (this.swimming == null || !this.swimming.isSwimming))
            {
                this.isProne = !this.isProne;
                this.isCrouching = false;
            }
            if (m_playerActions.Gangsta.WasPressed)
            {
                this.holding.isGMode = !this.holding.isGMode;
            }
            // Directions are summed and normalized later, so forward plus right becomes a unit
            // diagonal rather than a longer vector.
            if (m_playerActions.MoveUp.IsPressed)
            {
                this.inputMovementDirection += this.movementData.groundedForward;
                this.isWalkingForward = true;
            }
            if (m_playerActions.MoveDown.IsPressed)
            {
                this.inputMovementDirection += this.movementData.groundedBack;
                this.isWalkingBackward = true;
                if (m_playerActions.InputType == MonoInputType.MouseAndKeyboard)
                {
                    this.isSpringting = false;
                }
            }
            // Analog values need to pass 0.3 to count; strafing is only flagged when not also
            // walking forward, which was already decided above.
            if (m_playerActions.MoveRight.Value > 0.3f && this.allowStrafe)
            {
                if (!this.isWalkingForward)
                {
                    this.isStrafing = true;
                }
                this.inputMovementDirection += this.movementData.right;
            }
            if (m_playerActions.MoveLeft.Value > 0.3f && this.allowStrafe)
            {
                if (!this.isWalkingForward)
                {
                    this.isStrafing = true;
                }
                this.inputMovementDirection += this.movementData.left;
            }
            // Sprint can only start while not aiming, strafing, firing or walking backward.
            if (this.cameraMovement == null || !this.cameraMovement.ADS)
            {
                if (!this.isStrafing && !m_playerActions.Fire.IsPressed && !this.isWalkingBackward)
                {
                    // A sprint press first cancels crouch and prone, so the stance check just
                    // below passes and sprint starts in the same frame.
                    if (m_playerActions.Sprint.WasPressed)
                    {
                        this.isCrouching = false;
                        this.isProne = false;
                    }
                    if (!this.isProne && !this.isCrouching)
                    {
                        if (m_playerActions.InputType == MonoInputType.MouseAndKeyboard)
                        {
                            if (m_playerActions.Sprint.WasPressed)
                            {
                                this.isSpringting = true;
                            }
                        }
                        else if (m_playerActions.Sprint.IsPressed)
                        {
                            this.isSpringting = true;
                        }
                    }
                }
            }
            // Normalizing a zero vector leaves it zero, so no input still means no movement.
            this.inputMovementDirection = this.inputMovementDirection.normalized;
            // A jump also ends crouch and prone and queues the flag that DidJump reports.
            if (movement && (alwaysJump || m_playerActions.Jump.WasPressed) && !noJump)
            {
                movement.Jump();
                this.isCrouching = false;
                this.isProne = false;
                m_DidJump = true;
            }
            // Weapon input is ignored with no local player, while an interface or the minimap is
            // open, or while downed; aiming is then switched off.
            if (Player.localPlayer && this.weaponHandler && !Player.IsInterface() && !Landfall.Network.MapHandler.isMiniMap && !death.isDown)
            {
                // When dual wielding, the aim button calls PressAttack and HoldAttack with a first
                // argument of true and the fire button with false, and the camera is never put
                // into ADS here.
                if (weaponHandler.isDualWeilding)
                {
                    if (m_playerActions.AimDownSight.WasPressed)
                    {
                        weaponHandler.PressAttack(true, false);
                    }
                    if (m_playerActions.AimDownSight.IsPressed)
                    {
                        weaponHandler.HoldAttack(true, false);
                    }
                    if (m_playerActions.Fire.WasPressed)
                    {
                        weaponHandler.PressAttack(false, false);
                    }
                    if (m_playerActions.Fire.IsPressed)
                    {
                        weaponHandler.HoldAttack(false, false);
                    }
                    if (m_playerActions.NextFiringMode.WasPressed)
                    {
                        weaponHandler.SwitchFireMode();
                    }
                }
                else
                {
                    if (m_playerActions.AimDownSight.WasPressed)
                    {
                        weaponHandler.AltFireClick();
                    }
                    if (m_playerActions.AimDownSight.WasReleased)
                    {
                        weaponHandler.AltFireRelease();
                    }
                    // Aiming requires not swimming, not prone and not seated, and it cancels
                    // sprint; sitting has no null check, so a Sitting component is required.
                    if (m_playerActions.AimDownSight.IsPressed && (this.swimming == null || !this.swimming.isSwimming) && !this.isProne && !this.sitting.isSeated)
                    {
                        this.isSpringting = false;
                        this.cameraMovement.SetADS(true);
                    }
                    else
                    {
                        this.cameraMovement.SetADS(false);
                    }
                    // The ADS state was just updated above, so the attack receives this frame's
                    // aim state.
                    if (m_playerActions.Fire.WasPressed)
                    {
                        this.isSpringting = false;
                        weaponHandler.PressAttack(true, this.cameraMovement.ADS);
                    }
                    if (m_playerActions.Fire.IsPressed)
                    {
                        this.isSpringting = false;
                        weaponHandler.HoldAttack(true, this.cameraMovement.ADS);
                        // IsHoldingFire is true only while fire is held and the right gun has
                        // bullets left; without a gun it keeps its previous value while fire is
                        // held.
                        if (weaponHandler.rightWeapon && weaponHandler.rightWeapon.gun)
                        {
                            if (weaponHandler.rightWeapon.gun.bullets <= 0)
                            {
                                IsHoldingFire = false;
                            }
                            else
                            {
                                IsHoldingFire = true;
                            }
                        }
                    }
                    else
                    {
                        IsHoldingFire = false;
                    }
                    if (m_playerActions.NextFiringMode.WasPressed)
                    {
                        weaponHandler.SwitchFireMode();
                    }
                }
            }
            else
            {
                cameraMovement.SetADS(false);
            }
        }
        // hasControl is dereferenced here without a check, so the component is required; for
        // remote players in a network match a stored FullAutoStart mode makes the gun hold its
        // attack every frame until NetworkShoot stores another mode.
        if (!hasControl.hasControl && Landfall.Network.PhotonServerConnector.IsNetworkMatch)
        {
            if ((m_NetworkFireMode & FiringMode.FullAutoStart) == FiringMode.FullAutoStart)
            {
                if (this.weaponHandler.rightWeapon != null && this.weaponHandler.rightWeapon.gun)
                {
                    this.weaponHandler.rightWeapon.gun.currentFireMode = WeaponFireMode.auto;
                }
                this.weaponHandler.HoldAttack(true, this.cameraMovement.ADS);
            }
        }
        // Keeps the last non-zero direction, so it survives frames with no movement input.
        if (this.inputMovementDirection != Vector3.zero)
        {
            this.lastInputDirection = this.inputMovementDirection;
        }
    }

    /// <summary>
    /// Sets the replicated stance for a remote player; on a controlled player Update overwrites
    /// these flags in the next frame.
    /// </summary>
    public void SetMovementFlags(bool forward, bool backward, bool strafing, bool sprinting, bool crouching, bool proneing, bool gangstaMode)
    {
        this.isWalkingForward = forward;
        this.isWalkingBackward = backward;
        this.isStrafing = strafing;
        this.isSpringting = sprinting;
        this.isCrouching = crouching;
        this.isProne = proneing;
        this.holding.SetGangstaMode(gangstaMode);
    }

    /// <summary>
    /// Writes the camera's ADS value directly instead of going through SetADS.
    /// </summary>
    public void ChangeADSState(bool ads)
    {
        this.cameraMovement.ADS = ads;
    }

    /// <summary>
    /// The vector is stored as given, without the normalization Update applies.
    /// </summary>
    public void ChangeMovementVector(Vector3 move)
    {
        this.inputMovementDirection = move;
    }

    public ShootWrapper DidShoot()
    {
        return this.weaponHandler.DidShoot();
    }
    /// <summary>
    /// Passed to PressAttack as a callback but does nothing.
    /// </summary>
    private void StopRemoteNetworkShoot()
    {
        
    }

    /// <summary>
    /// Flags are tested in the order Semi, Burst, FullAutoStart and only the first match fires; the
    /// gun's fire mode is set before the press so the attack uses it. For FullAutoStart alone, this
    /// presses once and Update then holds the attack every frame.
    /// </summary>
    public void NetworkShoot(FiringMode mode, ShootDirectionWrapper wrap = null)
    {
        this.m_NetworkFireMode = mode;
        if ((m_NetworkFireMode & FiringMode.Semi) == FiringMode.Semi)
        {
            if (weaponHandler.rightWeapon != null && weaponHandler.rightWeapon.gun)
            {
                weaponHandler.rightWeapon.gun.currentFireMode = WeaponFireMode.semi;
            }
            weaponHandler.PressAttack(true, cameraMovement.ADS, new Action(StopRemoteNetworkShoot), wrap);
        }
        else if ((m_NetworkFireMode & FiringMode.Burst) == FiringMode.Burst)
        {
            if (weaponHandler.rightWeapon != null && weaponHandler.rightWeapon.gun)
            {
                weaponHandler.rightWeapon.gun.currentFireMode = WeaponFireMode.burst;
            }
            weaponHandler.PressAttack(true, cameraMovement.ADS, new Action(StopRemoteNetworkShoot), wrap);
        }
        else if ((m_NetworkFireMode & FiringMode.FullAutoStart) == FiringMode.FullAutoStart)
        {
            if (weaponHandler.rightWeapon != null && weaponHandler.rightWeapon.gun)
            {
                weaponHandler.rightWeapon.gun.currentFireMode = WeaponFireMode.auto;
            }
            weaponHandler.PressAttack(true, cameraMovement.ADS, new Action(StopRemoteNetworkShoot), wrap);
        }
    }

    /// <summary>
    /// Unlike a local jump, this neither clears crouch and prone nor sets the flag read by DidJump.
    /// </summary>
    public void NetworkJump()
    {
        if (movement)
        {
            movement.Jump();
        }
    }
}
