/*
 * Keeps one player's health and moves the player through alive, downed and dead. Damage arrives
 * through TakeDamage, is scaled by a global factor and the player's health stats, and is
 * subtracted from health; outside network matches, health at or below zero calls Kill, while
 * DamagePlayer only plays feedback. Kill works in two stages: a standing player is downed, and
 * only a forced Kill of a downed player reaches Die. In network matches Heal passes the new value
 * to the network player instead of writing health, and neither TakeDamage nor Update calls Kill.
 * Other components listen through the public delegates and AddOnDamageEvent.
 */
using Landfall.Network;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;

public class PlayerDeath : MonoBehaviour
{
    /// <summary>
    /// Set only by Die here and cleared by Ressurect or SetAliveState; while it is true, TakeDamage
    /// ignores every hit and Kill stops right after its frame guard.
    /// </summary>
    public bool dead;
    private bool isFrozen;
    /// <summary>
    /// While true, Update drains muscleFunction by one per second until it reaches zero.
    /// </summary>
    public bool terminalState;
    /// <summary>
    /// Static, so one value scales damage for every player; at 0.65 a raw hit of 100 becomes 65
    /// before the health-stat divisor.
    /// </summary>
    public static float globalDmgMultiplier = 0.65f;
    private DamageEffects damageEffects;
    private RagdollHandler ragdoll;
    private Transform hip;
    private HasControl hasControl;
    private Holding holding;
    /// <summary>
    /// Set by GetDowned; while it is true the next accepted Kill goes to Die instead of downing,
    /// and regeneration stops.
    /// </summary>
    public bool isDown;
    public bool isBeingHelpedUp;
    public float secondsOfDownLeft;
    private float downDmgCounter;
    /// <summary>
    /// AssignNewHealth keeps it between -1 and 100, but a network down can set 300 and non-lethal
    /// hits keep it at 0.9 or more.
    /// </summary>
    public float health = 100f;
    public float muscleFunction = 1f;
    private WobbleShake shake;
    public Player player;
    private SendImpulse m_downedEffect;
    public UnityEvent debugDeathEvent;
    private Player2dSFX SFX;
    private Landfall.Network.NetworkPlayer m_netPlayer;
    private Eyes eyes;
    public TimeHandler.TimeTransition downTimeCurve;
    private Standing standing;
    private static bool m_IsNetworkMatch;
    private Sitting sitting;
    public ParticleSystem healingPart;
    public ParticleSystem bodyHealingPart;
    public ParticleSystem bodyHealingPartFull;
    /// <summary>
    /// Scales the gap below 100 by the health stats, e.g. health 60, healthAdd 0.5 and
    /// healthMultiplier 2 give 40 × 1.5 × 2 = 120.
    /// </summary>
    internal float MissingHP()
    {
        return (100f - health) * (1f + player.stats.healthAdd) * player.stats.healthMultiplier;
    }

    /// <summary>
    /// Raised by DoDamage each time this player's own hit marker fires, with the hit position,
    /// damage and multiplier.
    /// </summary>
    public Action<Vector3, float, float> dealDamageAction;
    private float regCounter;
    /// <summary>
    /// Built up by AddOnDamageEvent and invoked at the end of every TakeDamage that gets past its
    /// early returns, after health has changed.
    /// </summary>
    private Action<Vector3, ForceWrapper, byte, bool> m_OnDamageEvent;
    /// <summary>
    /// True while an ImmuneCounterCoroutine is running; TakeDamage then returns before any effect
    /// or health change.
    /// </summary>
    private bool m_Immune;
    /// <summary>
    /// Raised by TakeDamage (only with damage feedback on) and by DamagePlayer, before health
    /// changes.
    /// </summary>
    public Action<Vector3, Vector3, bool, Rigidbody> TakeDamageAction;
    /// <summary>
    /// Same arguments as TakeDamageAction, but raised only for hits whose network owner reports
    /// IsMine.
    /// </summary>
    public Action<Vector3, Vector3, bool, Rigidbody> IsNetownerTakeDamageAction;
    private void Awake()
    {
        this.InitReferences();
    }
    /// <summary>
    /// Caches sibling and child components; a Hip component must exist in the children because its
    /// transform is read straight from the lookup. Each instance also rewrites the shared
    /// network-match flag from the connector.
    /// </summary>
    private void InitReferences()
    {
        PlayerDeath.m_IsNetworkMatch = Landfall.Network.PhotonServerConnector.IsNetworkMatch;
        Player2dSFX componentInChildren = base.GetComponentInChildren<Player2dSFX>();
        if (componentInChildren)
        {
            // Routes this player's own hits into DoDamage, which drives life steal and
            // dealDamageAction.
            componentInChildren.hitmarkAction += new Action<Vector3, float, float, Damagable, float, StatusEffect>(this.DoDamage);
        }
        this.sitting = base.GetComponent<Sitting>();
        this.damageEffects = base.GetComponent<DamageEffects>();
        this.ragdoll = base.GetComponent<RagdollHandler>();
        this.standing = base.GetComponent<Standing>();
        this.hip = base.GetComponentInChildren<Hip>().transform;
        this.hasControl = base.GetComponent<HasControl>();
        this.holding = base.GetComponent<Holding>();
        this.shake = base.transform.root.GetComponentInChildren<WobbleShake>();
        this.player = base.GetComponent<Player>();
        this.SFX = base.GetComponentInChildren<Player2dSFX>();
        this.eyes = base.GetComponentInChildren<Eyes>(true);
    }
    private void Start()
    {
        
        // Null when the object has no NetworkPlayer; Kill, GetDowned and SyncNetworkHealth check
        // it before use.
        this.m_netPlayer = base.GetComponent<Landfall.Network.NetworkPlayer>();
        if (InventoryUI.instance != null)
        {
            // The downed pulse effect lives on the inventory UI; it stays null when the UI or its
            // Downedtexttag is missing, and every use checks it.
            Downedtexttag componentInChildren = InventoryUI.instance.GetComponentInChildren<Downedtexttag>();
            if (componentInChildren != null)
            {
                this.m_downedEffect = componentInChildren.GetComponent<SendImpulse>();
                
            }
        }
    }

    /// <summary>
    /// With life steal, heals dmg × lifeStealAdd, e.g. 40 damage at 0.25 calls Heal(10), which then
    /// divides by the health stat before applying.
    /// </summary>
    private void DoDamage(Vector3 hitPos, float dmg, float multiplier, Damagable damagable, float healing, StatusEffect statusEffect = null)
    {
        if (this.player.stats.lifeStealAdd > 0f)
        {
            this.Heal(dmg * this.player.stats.lifeStealAdd);
        }
        Action<Vector3, float, float> action = this.dealDamageAction;
        if (action != null)
        {
            action(hitPos, dmg, multiplier);
        }
    }
    public void ShowHealing(float healing)
    {
        // At full health only the full-body particles emit, one per whole point of healing.
        if (this.health >= 100f)
        {
            if (this.bodyHealingPartFull != null)
            {
                this.bodyHealingPartFull.Emit((int)healing);
            }
            return;
        }
        if (this.healingPart != null && this.hasControl && this.hasControl.hasControl)
        {
            // The cast happens before doubling, so 3.7 healing emits 6 screen particles; only the
            // controlled player gets these.
            this.healingPart.Emit((int)healing * 2);
        }
        if (this.bodyHealingPart != null)
        {
            this.bodyHealingPart.Emit((int)healing);
        }
    }
    /// <summary>
    /// Does nothing at 100 health or more. Offline the new value goes through AssignNewHealth,
    /// which shows particles and clamps to 100; in a network match health is left as it is and only
    /// a request is sent.
    /// </summary>
    public void Heal(float healing)
    {
        if (this.health >= 100f)
        {
            return;
        }
        healing /= this.player.stats.Health();
        if (!PlayerDeath.m_IsNetworkMatch)
        {
            this.AssignNewHealth(this.health + healing, false);
            return;
        }
        this.SyncNetworkHealth(this.health + healing);
    }
    private void Update()
    {
        // Offline, Update finishes a downed player who has no health left with a forced Kill,
        // because TakeDamage's own Kill(false) cannot get a downed player past Die.
        if (this.isDown && !this.dead)
        {
            this.downDmgCounter += Time.deltaTime;
            if (this.health <= 0f && !PlayerDeath.m_IsNetworkMatch)
            {
                this.Kill(true);
                if (m_netPlayer)
                    m_netPlayer.DieLocal();
            }
        }
        // Regeneration ticks only for the local player while standing, each time the counter
        // passes one second; the counter resets to zero, so leftover time is dropped.
        if (this.player && this.player == Player.localPlayer && !this.isDown && this.player.stats.regenerationAdd != 0f)
        {
            this.regCounter += Time.deltaTime;
            if ((double)this.regCounter > 1.0)
            {
                this.regCounter = 0f;
                if (this.player.stats.regenerationAdd > 0f)
                {
                    this.Heal(this.player.stats.regenerationAdd);
                }
                else
                {
                    // Negative regeneration becomes a push opposite the facing direction. It is
                    // dealt as self damage so it passes the network guard, and it is non-lethal
                    // and without feedback, so it can lower health to 0.9 but cannot kill. E.g. -2
                    // gives a length of 1.3 before the stat divisor.
                    this.TakeDamage(this.player.yRot.transform.forward * this.player.stats.regenerationAdd, this.player.yRot.transform.position + this.player.yRot.transform.forward, false, null, false, true, null, null, false, false, true);
                }
            }
        }
        if (this.terminalState)
        {
            float num = this.muscleFunction;
            if (num <= 0f)
            {
                return;
            }
            this.muscleFunction = num - Time.deltaTime * 1f;
        }
    }
    public void AddOnDamageEvent(Action<Vector3, ForceWrapper, byte, bool> a)
    {
        this.m_OnDamageEvent += a;
    }
    /// <summary>
    /// Each call starts its own timer that clears immunity when it ends, so with overlapping calls
    /// immunity ends when the first timer finishes.
    /// </summary>
    public void MakeImmuneFor(float time)
    {
        base.StartCoroutine(this.ImmuneCounterCoroutine(time));
    }
    private IEnumerator ImmuneCounterCoroutine(float time)
    {
        this.m_Immune = true;
        yield return new WaitForSeconds(time);
        this.m_Immune = false;
        yield break;
    }
    /// <summary>
    /// Most parameters choose which side effects run: giveDMGFeedback gates shake, screen effects,
    /// sound and TakeDamageAction; lethal false floors health at 0.9; dontReturnToSender is only
    /// passed on to the damage event.
    /// </summary>
    public void TakeDamage(Vector3 damage, Vector3 hitPoint, bool downDamage = false, Rigidbody hitRig = null, bool shouldDamageTimer = false, bool dealSelfDamage = false, ForceWrapper wrapper = null, InternalNetworkOwner netOwner = null, bool giveDMGFeedback = true, bool lethal = true, bool dontReturnToSender = false)
    {

        if (this.dead)
        {
            return;
        }
        // && binds tighter than ||, so immunity alone rejects the hit; otherwise, in a network
        // match, the locally controlled player only takes down damage or self damage here.
        if (this.hasControl.hasControl && PlayerDeath.m_IsNetworkMatch && !downDamage && !dealSelfDamage || m_Immune)
        {
            return;
        }

        // In a network match, hits count only once the game has started, and in Deception mode
        // only when the local player is an impostor, whichever player is being hit.
        if (PlayerDeath.m_IsNetworkMatch)
        {
            if (ClientGameHandler.CurrentGameState != GameState.Started)
                return;
            if (PhotonServerHandler.instance.CurrentGameMode == GameMode.Deception && !PhotonServerHandler.instance.LocalPlayer.IsImpostor)
            {
                return;
            }
        }
        // E.g. a raw length of 100 with healthMultiplier 1 and healthAdd 0.3 becomes 100 × 0.65 /
        // 1.3 = 50.
        damage *= globalDmgMultiplier;
        damage /= (float)((float)player.stats.healthMultiplier + player.stats.healthAdd);
        // The 60 limit applies to the scaled length; larger hits call ragdoll Fall for 0.2
        // seconds.
        if (damage.magnitude > 60f)
        {
            this.ragdoll.Fall(0.2f, false);
        }
        // Shake, screen and sound feedback run only for the player this client controls.
        if (this.hasControl.hasControl)
        {
            if (this.isDown)
            {
                // Self damage to a downed local player stops here, before any health change.
                if (dealSelfDamage)
                {
                    Debug.LogError((object)"Local player should have killed himself now accidently when downed! Did it work?");
                    return;
                }
            }

            if (!shake || !giveDMGFeedback)
            {

            }
            else
            {
                shake.AddShakeWorld(damage * 0.2f, 0.7f, Vector3.zero, 1f);
            }

            // Down damage pulses the downed UI and shows the screen effect at ten times the
            // damage.
            if (downDamage && this.hasControl && this.hasControl.hasControl)
            {
                
                if (this.m_downedEffect)
                {
                    m_downedEffect.Pulse();
                }
                if (this.hasControl.hasControl && giveDMGFeedback)
                {
                    this.damageEffects.TakeDamage(damage * 10f, true);
                }
            }
            else
            {
                if (this.hasControl.hasControl)
                {
                    if (giveDMGFeedback)
                        this.damageEffects.TakeDamage(damage, false);
                }
                if (this.SFX)
                {
                    if (giveDMGFeedback)
                        this.SFX.TakeDamage();
                }
            }
        }
        // Blinks on every hit that got this far, even without feedback.
        this.eyes.Blink();
        if (giveDMGFeedback && this.TakeDamageAction != null)
        {
            this.TakeDamageAction(damage, hitPoint, downDamage, hitRig);
        }

        if (giveDMGFeedback && netOwner != null && netOwner.IsMine() && this.IsNetownerTakeDamageAction != null)
        {
            this.IsNetownerTakeDamageAction(damage, hitPoint, downDamage, hitRig);
        }
        // Only the length counts; direction matters only to effects and listeners.
        if (shouldDamageTimer)
        {
            this.health -= damage.magnitude;
        }
        else
        {
            this.health -= damage.magnitude;
        }
        // Non-lethal hits clamp health to at least 0.9, which also lifts a health already below
        // that: health 1 hit for 5 ends at 0.9, not -4.
        if (lethal == false)
        {
            this.health = Mathf.Clamp(this.health, 0.9f, 100000f);
        }

        if (this.health <= 0f)
        {
            if (this.SFX)
            {
                if (giveDMGFeedback && this.hasControl.hasControl)
                {
                    this.SFX.PlayHeartBeat();
                }
            }
            // Offline, Kill(false) downs a standing player; for a player already downed, Die
            // refuses the unforced call, so Update does the kill.
            if (!PhotonServerConnector.IsNetworkMatch)
            {
                this.Kill(false);
            }

        }
        if (m_OnDamageEvent != null)
        {
            Vector3 left = Vector3.zero;
            byte sourceID = byte.MaxValue;
            byte actorNr = byte.MaxValue;
            // Listeners always receive a wrapper: a default one with a zero vector and both ids at
            // 255 when the caller passed none. The owner id is 255 when no owner is given.
            if (wrapper == null)
            {
                wrapper = new ForceWrapper(left, sourceID, actorNr);
            }
            byte ownerID = netOwner == null ? byte.MaxValue : netOwner.OwnerID;
            this.m_OnDamageEvent(damage, wrapper, ownerID, dontReturnToSender);
        }
    }
    /// <summary>
    /// Invoked by Die before health, gear and the dead flag change.
    /// </summary>
    public Action DieAction { get; internal set; }
    public Action<Player> DieActionWithPlayer { get; internal set; }

    /// <summary>
    /// Set by Kill and cleared at the end of the frame, so Kill acts at most once per frame.
    /// </summary>
    bool m_iDiedThisFrame;

    IEnumerator DontDieWhenDeadBecauseHealthShit()
    {
        yield return new WaitForEndOfFrame();
        m_iDiedThisFrame = false;
    }
    /// <summary>
    /// Writes health and both flags directly, with no clamping, events or effects, and resets the
    /// ragdoll's notRagdollMultiplier to 1 and timeToFall to -1.
    /// </summary>
    public void SetAliveState(bool setDead, bool setDown, float setHealth)
    {
        if (dead != setDead)
        {
            this.player.m_weaponHandler.CurrentWeapon = this.player.m_weaponHandler.CurrentWeapon;
        }
        this.health = setHealth;
        this.dead = setDead;
        this.isDown = setDown;
        this.ragdoll.notRagdollMultiplier = 1f;
        this.ragdoll.timeToFall = -1f;
    }
    /// <summary>
    /// Returns unless force is true and the player is not already dead, so only a forced Kill on a
    /// downed player gets here.
    /// </summary>
    private void Die(bool force = false)
    {
        if (this.dead || !force)
        {
            return;
        }
        if (DieAction != null)
        {
            DieAction();
        }
        if (DieActionWithPlayer != null)
        {
            DieActionWithPlayer(this.player);
        }

        // Health is zeroed and armor and helmet are removed; the local player also gets a large
        // screen hit and a two-second death lockout screen.
        this.health = 0f;
        this.player.m_characterGearHandler.RemoveGear(Gear.GearType.ARMOR);
        this.player.m_characterGearHandler.RemoveGear(Gear.GearType.HELMET);
        if (this.player == Player.localPlayer)
        {
            this.damageEffects.TakeDamage(Vector3.up * 50f, true);
            if (this.SFX)
            {
                this.SFX.TakeDamage();
            }
            InventoryUI.PlayLockoutScreen(UILockedOutScreen.LockedDoorMode.Death, 2f);
        }
        this.dead = true;
        // notRagdollMultiplier drops to 0, and the fetched RemoveAfterSeconds gets 10 seconds.
        this.ragdoll.notRagdollMultiplier = 0f;
        RemoveAfterSeconds removeAfterSeconds = base.gameObject.FetchComponent<RemoveAfterSeconds>();
        removeAfterSeconds.seconds = 10f;
        this.sitting.GetOut();
    }
    /// <summary>
    /// The frame guard is taken before the dead check, so even a Kill on a dead player blocks other
    /// Kill calls that frame.
    /// </summary>
    public void Kill(bool networkForce = false)
    {
        if (m_iDiedThisFrame)
        {
            return;
        }
        m_iDiedThisFrame = true;
        StartCoroutine(DontDieWhenDeadBecauseHealthShit());
        if (player && player.m_holding)
            player.m_holding.isGMode = false;
        
        if (dead == true)
        {
            return;
        }

        // Every accepted Kill, whether it downs or kills, fires the debug event and the debug
        // prefab's Win.
        this.debugDeathEvent.Invoke();
        DebugPrefab debugPrefab = InventoryUI.instance != null ? InventoryUI.instance.GetComponent<DebugPrefab>() : null;

        if (debugPrefab)
        {
            debugPrefab.Win();
        }
        if (!this.isDown)
        {
            this.GetDowned();
        }
        else
        {
            if (this.isDown)
            {
                this.Die(networkForce);
            }
        }
        // Either stage grants one second of immunity, so TakeDamage ignores hits right after
        // downing.
        MakeImmuneFor(1);
        // The controlled player hears damage and death sounds; other players and dummies get their
        // own death sound at the head.
        if (this.SFX && this.hasControl.hasControl)
        {
            this.SFX.TakeDamage();
            this.SFX.Die();
            return;
        }
        if (this.SFX && !this.hasControl.isDummy)
        {
            this.SFX.DieOtherPlayer(this.player.m_head.gameObject);
            return;
        }
        if (this.SFX && this.hasControl.isDummy)
        {
            this.SFX.DieDummy(this.player.m_head.gameObject);
        }
    }

    public void GetDowned()
    {
        if (this.player == Player.localPlayer)
        {
            // The weapon is unequipped offline or when a team mate is still fully alive; the
            // inventory closes either way.
            if (m_netPlayer && m_netPlayer.GetVeryAliveTeamMateCount() > 0 || !Landfall.Network.PhotonServerConnector.IsNetworkMatch)
            {
                this.player.m_inventory.WeaponSlot01.EquipWeapon(null);
                this.player.m_weaponHandler.CurrentWeapon = Pickup.EquipSlots.None;
            }
            InventoryUI.SetInventoryState(false);
        }
        this.isDown = true;
        this.ragdoll.Fall(2f, false);
        // In a network match with a living team mate, the downed player gets 300 health, above the
        // usual cap, which later hits wear down.
        if (Landfall.Network.PhotonServerConnector.IsNetworkMatch && (bool)(m_netPlayer) && (m_netPlayer.GetVeryAliveTeamMateCount() > 0) && Landfall.Network.PhotonServerConnector.IsNetworkMatch)
        {
            this.health = 300f;
        }
    }
    /// <summary>
    /// Brings the player back standing at 15 health; immunity, weapons and gear are left untouched.
    /// </summary>
    public void Ressurect()
    {
        this.health = 15f;
        this.isDown = false;
        this.dead = false;
        this.ragdoll.notRagdollMultiplier = 1f;
        this.isBeingHelpedUp = false;
    }
    /// <summary>
    /// Plays feedback only; health never changes here. The vector has length dmg along dir, and its
    /// fall threshold of 80 applies to the unscaled length, unlike TakeDamage's.
    /// </summary>
    public void DamagePlayer(float dmg, Vector3 dir)
    {
        Vector3 vector = dir.normalized * dmg;
        if (this.hasControl.hasControl || this.hasControl.hasVisualControl)
        {
            this.damageEffects.TakeDamage(vector, false);
            if (this.SFX)
            {
                this.SFX.TakeDamage();
            }
            if (this.isDown && this.m_downedEffect)
            {
                this.m_downedEffect.Pulse();
            }
        }
        if (vector.magnitude > 80f)
        {
            this.ragdoll.Fall(0.5f, false);
        }
        this.eyes.Blink();
        Action<Vector3, Vector3, bool, Rigidbody> takeDamageAction = this.TakeDamageAction;
        if (takeDamageAction == null)
        {
            return;
        }
        takeDamageAction(vector, Vector3.zero, false, null);
    }
    /// <summary>
    /// E.g. health 90 and newHealth 120 with damage false shows 30 healing, and health ends at 100;
    /// values below -1 are raised to -1.
    /// </summary>
    public void AssignNewHealth(float newHealth, bool damage)
    {
        if (newHealth > this.health && !damage)
        {
            this.ShowHealing(newHealth - this.health);
        }
        this.health = newHealth;
        this.health = Mathf.Clamp(this.health, -1f, 100f);
    }
    /// <summary>
    /// Without a network player the request is dropped and health stays as it is.
    /// </summary>
    public void SyncNetworkHealth(float newHealth)
    {
        if (this.m_netPlayer)
        {
            m_netPlayer.RequestNewHealthState(newHealth);
        }
    }
    /// <summary>
    /// After the delay the damage lands as lethal down damage with feedback and a zero hit point.
    /// </summary>
    private IEnumerator DelayDamage(Vector3 damage, float delay)
    {
        yield return new WaitForSeconds(delay);
        this.TakeDamage(damage, Vector3.zero, true, null, true, false, null, null, true, true, false);
        yield break;
    }
}
