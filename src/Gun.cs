/*
 * Runs a held firearm: it spawns projectiles, tracks the magazine, reloads from the owner's
 * inventory and applies attachment stat modifiers. Awake caches components and barrels, and
 * LookForAttachments later swaps in attachment barrels, moving the muzzle particles to them a few
 * frames later. Update advances the fire-rate counters, continues bursts, decays the first-shot
 * spread and fires for a standalone input handler. Shoot spends the accumulated counter in whole
 * rateOfFire steps, spawning one projectile per barrel per step and configuring every
 * ProjectileHit. It then applies recoil, shake and sound, writes the ammo back to the inventory
 * and passes a ShootWrapper to the network callback. The reload coroutines move ammo from the
 * inventory into bullets after waiting half of reloadTime.
 */
using Landfall.Network;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
public class Gun : TABGWeapon
{
    /// <summary>
    /// AimSFX casts this to float and sends it as the "GunCategory" sound parameter, so reordering
    /// members changes the value sent.
    /// </summary>
    public enum gunTypes
    {
        AssaultRifle,
        LMG,
        Pistol,
        Rifle,
        Shotgun,
        SMG,
        Sniper,
        CrossBow,
        MiniGun,
        HeavyGun,
        Spell
    }
    [HideInInspector]
    public int currentFireMode = 3; //Different Numbers are different fire modes | Single = 0, Burst = 1. Full Auto = 2,
    /// <summary>
    /// ChangeFireMode skips any mode whose flag is false. With all three false it logs an error and
    /// returns -1 without changing the mode.
    /// </summary>
    public bool hasSingleFire = true;
    public bool hasBurst = true;
    public bool hasFullAuto = true;

    /// <summary>
    /// Overwritten from AttachmentStats in LookForAttachments and multiplied into each
    /// ProjectileHit.damage.
    /// </summary>
    private float damageMultiplier = 1f;
    /// <summary>
    /// Base capacity. MagSize scales it by the holder's magSizeMultiplier, but
    /// AddBulletToCurrentMag clamps against this unscaled value.
    /// </summary>
    public int bulletsInMag = 30;

    [SerializeField]
    private gunTypes gunType = gunTypes.Pistol;

    /// <summary>
    /// These are replaced from AttachmentStats. Spread scales RandomizeRotation spread, fire rate
    /// scales counter growth in Update, and bullet speed scales MoveTransform.startForce.
    /// </summary>
    private float spreadMultiplier = 1f;
    private float fireRateMultiplier = 1f;
    private float bulletSpeedMultiplier = 1f;
    private float bulletSizeMultiplier = 1f;
    /// <summary>
    /// Pushed into recoil.projectileMultiplier only when lastBurstProjectile is spawned. Other
    /// spawns reset it to 1.
    /// </summary>
    public float projectileRecoilMultiplier = 1f;

    public bool alwaysAllowHoldToFireGun = false;
    /// <summary>
    /// When true, the last bullet spawned in a Shoot call gets its ProjectileSyncWatcher
    /// initialised, and WeaponNeedsExtraInfo returns true, so the wrapper carries the barrel pose.
    /// </summary>
    public bool networkSyncProjectile = false;
    /// <summary>
    /// rateOfFire is the counter threshold per firing step. A reload waits reloadTime * 0.5 /
    /// reloadSpeedMultiplier, e.g. 0.5 * 0.5 / 1 = 0.25 s.
    /// </summary>
    public float rateOfFire = 0.1f,
        reloadTime = 0.5f;
    private float healingMultiplierr = 0f;
    /// <summary>
    /// One entry per barrel. Each firing step spawns one projectile and removes one bullet per
    /// entry.
    /// </summary>
    Transform[] shootPositions = new Transform[1];

    /// <summary>
    /// Used only when useSpreadCurve is set: it is evaluated at a random 0..1 and scales that
    /// projectile's spread.
    /// </summary>
    public AnimationCurve spreadCurve = AnimationCurve.Linear(0, 0, 1, 1);
    /// <summary>
    /// Added only when not aiming down sights; ADS shots start from zero.
    /// </summary>
    public float hipSpreadValue = 2;
    /// <summary>
    /// Subtracted from the base spread while dual wielding, e.g. hip 2 becomes 1.5. With ADS the
    /// base goes to -0.5.
    /// </summary>
    float dualWeildSpread = 0.5f;

    //Wind Up
    public float windUpPerShot = 0.15f, maxWindUp = 1.5f, minWindUp = 1.0f, WindUpRemovedPerSec = 0.05f;
    /// <summary>
    /// Multiplies counter growth, so a wound-up gun reaches rateOfFire sooner and fires faster.
    /// </summary>
    private float windUpMultiplier = 1f;

    /// <summary>
    /// lastBurstProjectile replaces projectile whenever burstsLeft is 0 at spawn time, which covers
    /// the last shot of a burst and any shot outside a burst.
    /// </summary>
    public GameObject projectile, lastBurstProjectile;
    /// <summary>
    /// Shot count per burst; Shoot copies it into burstsLeft when a burst starts.
    /// </summary>
    public int burst;
    /// <summary>
    /// Update fires the next burst shot once counter_Burst exceeds this. Every Shoot resets
    /// counter_Burst to 0.
    /// </summary>
    public float rateOfBurst;
    /// <summary>
    /// Decremented once per firing step. Reload(Player) clears it so a burst does not continue
    /// after reloading.
    /// </summary>
    private int burstsLeft;
    /// <summary>
    /// Starts parallel to shootPositions, then DelayCheckForParts replaces it with the relocated or
    /// cloned particles.
    /// </summary>
    ParticleSystem[] muzzlePart = new ParticleSystem[1] { null };

    [HideInInspector]
    public int bullets;

    /// <summary>
    /// Lets the out-of-bullets events fire once per magazine. Both reload coroutines set it back to
    /// true.
    /// </summary>
    private bool PlayOutOfBulletsEvent = true;
    [HideInInspector]
    public bool reloading = false;

    HoldableObject m_holdableObject;
    Landfall.Network.NetworkPlayer m_NetworkOwner;

    [HideInInspector]
    public Rigidbody rig;
    Recoil recoil;

    /// <summary>
    /// Set from the attachment; it picks the suppressed shot sound in Shoot.
    /// </summary>
    bool supressed;

    AddScreenShake shake;
    [HideInInspector]
    public float counter, counter_Burst = 0f;
    /// <summary>
    /// When set, Update pins firstShotMultiplier at 1, so the first shot gets no spread reduction.
    /// </summary>
    public bool ignoreFirstShotMultiplier = false;
    public float extraSpread = 0;
    public bool useSpreadCurve = false;
    public bool hasWindUp = false;
    public bool OnlyInvokeOutOfBulletEvents = false;
    /// <summary>
    /// Countdown set by DontShootFor and reduced in Update. Local shots are refused while it is
    /// positive.
    /// </summary>
    private float cantShootFor = -1;
    GunSFX sfx;

    /// <summary>
    /// A positive delay routes the matching event through a coroutine; zero or less invokes it at
    /// once.
    /// </summary>
    public float ShootEventDelayNumber = 0f;
    public UnityEvent shootEvent;

    public float OutOfBulletsEventDelayNumber = 0f;
    public UnityEvent outOfBulletsEvent;

    public float ReloadEventDelayNumber = 0f;
    public UnityEvent reloadEvent;
    public UnityEvent doneReloadingEvent;
    public UnityEvent FirstShotOfBurstEvent;

    public UnityEvent startADSEvent;
    public UnityEvent stopADSEvent;

    [HideInInspector]
    public float reloadAmount = 0f;

    public GameObject m_ammoType;
    private Pickup m_ammoPickup;
    private string m_WeaponType;

    /// <summary>
    /// Returns -1 when no ammo type, or no Pickup on it, was found in Awake.
    /// </summary>
    public int AmmoItemIndex
    {
        get
        {
            if (m_ammoPickup == null)
                return -1;
            return m_ammoPickup.m_itemIndex;
        }
    }
    ParticleSystem shellParticle;
    [Header("--PARTICLES--")]
    public float shellDelay = 0.1f;
    /// <summary>
    /// Scales spread. Each Shoot adds 0.5, clamped to 1, and Update eases it toward 0, so the first
    /// shot after a pause starts at 0 and the next has 0.5.
    /// </summary>
    float firstShotMultiplier;
    /// <summary>
    /// Called with each spawned projectile root, before it is pulled back and configured.
    /// </summary>
    public System.Action<GameObject> SpawnProjectileAction;

    GenericInputHandler inputHandler;
    /// <summary>
    /// True when a GenericInputHandler is present. Update then fires on its space input, and shots
    /// are allowed during a reload.
    /// </summary>
    bool standalone = false;

    AttachmentShootPosition[] attachmentShootPosition;
    /// <summary>
    /// Stored per shot so burst follow-ups from Update reuse the aim state of the shot that started
    /// the burst.
    /// </summary>
    bool LastShotWasADS = false;

    /// <summary>
    /// Marks every ProjectileHit as damageSelfOnly and sets hitSelf on its RaycastTrail, which must
    /// be present on the same object.
    /// </summary>
    public bool hitSelf;
    public bool lookForMultipleBaseBarrels;
    /// <summary>
    /// Cached AttachmentStats, read per projectile for material, trail colour, suppression and the
    /// added effect.
    /// </summary>
    private AttachmentStats attachment;
    private GameObject newEffect;
    public BulletEffectType currentBulletEffectType;

    /// <summary>
    /// Clamps to bulletsInMag, not MagSize, so a magazine scaled above its base size cannot be
    /// topped up past base capacity this way.
    /// </summary>
    internal void AddBulletToCurrentMag()
    {
        bullets++;
        bullets = Mathf.Clamp(bullets, 0, bulletsInMag);
    }

    /// <summary>
    /// Overwrites rather than adds, so a later call replaces any time still left.
    /// </summary>
    internal void DontShootFor(float chargeUpTime)
    {
        cantShootFor = chargeUpTime;
    }
    void Awake()
    {
        // Shell ejection particles are optional; Shoot plays them only when found.
        ShellParticle shellParticl = GetComponentInChildren<ShellParticle>();
        if (shellParticl)
        {
            shellParticle = shellParticl.GetComponent<ParticleSystem>();
        }
        rig = GetComponent<Rigidbody>();
        sfx = GetComponent<GunSFX>();
        recoil = GetComponent<Recoil>();
        shake = GetComponent<AddScreenShake>();
        // With several barrels, each ShootPosition gets the first ParticleSystem found under it as
        // its muzzle flash.
        if (lookForMultipleBaseBarrels)
        {
            ShootPosition[] ShootPos = GetComponentsInChildren<ShootPosition>();
            shootPositions = new Transform[ShootPos.Length];
            muzzlePart = new ParticleSystem[ShootPos.Length];
            for (int i = 0; i < shootPositions.Length; i++)
            {
                muzzlePart[i] = ShootPos[i].GetComponentInChildren<ParticleSystem>();
                shootPositions[i] = ShootPos[i].transform;
            }
        }
        else
        {
            // The single-barrel path needs a ShootPosition child, and takes the first
            // ParticleSystem anywhere under the gun.
            shootPositions[0] = GetComponentInChildren<ShootPosition>().transform;
            muzzlePart[0] = GetComponentInChildren<ParticleSystem>();
        }
        if (m_ammoType)
        {
            m_ammoPickup = m_ammoType.GetComponent<Pickup>();
        }
        
        // The lower-cased prefab name of this item's loot entry is what WeaponNeedsExtraInfo
        // matches against, so the gun needs a Pickup with a valid item index.
        Pickup component = GetComponent<Pickup>();
        ItemDataEntry dataEntry = LootDatabase.Instance.GetDataEntry(component.m_itemIndex);
        m_WeaponType = dataEntry.prefab.name.ToLower();
        m_holdableObject = GetComponent<HoldableObject>();

        inputHandler = GetComponent<GenericInputHandler>();
        if (inputHandler)
        {
            standalone = true;
        }
    }
    void Start()
    {
        // Announces the new gun to the spawn-weapon hook, if one exists.
        GM_SpawnWeaponAction.instance?.spawnGunAction?.Invoke(gameObject);
        // A gun that spawns in a player's hands with an empty magazine and a known ammo type
        // starts reloading immediately.
        if (m_holdableObject.m_player && bullets == 0 && m_ammoType)
        {
            ReloadGun();
        }
        // Sets the counters below rateOfFire so the first shot waits 0.2 s of scaled time. With
        // rateOfFire 0.1, counter starts at -0.1.
        if (bullets != 0)
        {
            counter = rateOfFire - 0.2f;
            counter_Burst = rateOfFire - 0.2f;
        }
        // Doubles the muzzle flash scale on guns held by players this client does not control.
        if (m_holdableObject && m_holdableObject.m_player)
        {
            if (!m_holdableObject.m_player.m_hasControl.hasControl)
            {
                if (muzzlePart != null && muzzlePart[0])
                {
                    muzzlePart[0].transform.localScale *= 2;
                }
            }
        }
    }

    public void LookForAttachments()
    {
        // The single-barrel lookup is replaced by all attachment shoot positions when the gun has
        // several base barrels.
        attachmentShootPosition = new AttachmentShootPosition[1];
            attachmentShootPosition[0] = GetComponentInChildren<AttachmentShootPosition>();
        if (lookForMultipleBaseBarrels)
        {
            attachmentShootPosition = GetComponentsInChildren<AttachmentShootPosition>();
        }
        // Only runs when an attachment actually provides a shoot position; otherwise the Awake
        // barrels stay.
        if (attachmentShootPosition != null && attachmentShootPosition.Length > 0 && attachmentShootPosition[0] != null)
        {
            if (!lookForMultipleBaseBarrels)
            {
                // Takes every shoot position on the attachment that owns the first one, so a
                // single-barrel gun can gain extra barrels.
                attachmentShootPosition = attachmentShootPosition[0].GetComponentInParent<WeaponAttatchment>().GetComponentsInChildren<AttachmentShootPosition>();
            }
            // Must run before shootPositions is replaced, because the coroutine captures the
            // current default barrels to find the original muzzle particles.
            MoveParticleSystems();

            Transform[] newShootPositions = new Transform[attachmentShootPosition.Length];
            for (int i = 0; i < attachmentShootPosition.Length; i++)
            {
                newShootPositions[i] = attachmentShootPosition[i].transform;
            }
            shootPositions = newShootPositions;
        }

        // When a scope is present, the rail is switched on; the search includes inactive children.
        if (GetComponentInChildren<ScopeADS>())
        {
            Railing railing = GetComponentInChildren<Railing>(true);
            if (railing)
            {
                railing.gameObject.SetActive(true);
            }
        }

        // Stats are copied only when an AttachmentStats exists; without one the multipliers keep
        // their previous values.
        AttachmentStats attachmentStats = GetComponentInChildren<AttachmentStats>();
        attachment = attachmentStats;
        if (attachmentStats)
        {
            damageMultiplier = attachmentStats.damageMultiplier;
            bulletSizeMultiplier = attachmentStats.bulletSizeMultiplier;
            spreadMultiplier = attachmentStats.spreadMultiplier;
            fireRateMultiplier = attachmentStats.fireRateMultiplier;
            bulletSpeedMultiplier = attachmentStats.bulletSpeedMultiplier;
            recoil.hiddenMultiplier = attachmentStats.recoilMultiplier;
            healingMultiplierr = attachmentStats.healingMultiplier;
            supressed = attachmentStats.suppressor;
        }
    }
    /// <summary>
    /// Makes the particle relocation happen only once per gun; later LookForAttachments calls skip
    /// it.
    /// </summary>
    bool hasMovedParts = false;
    void MoveParticleSystems()
    {
        if (hasMovedParts)
            return;
        hasMovedParts = true;
        StartCoroutine(DelayCheckForParts(shootPositions));
    }
    
    /// <summary>
    /// Yields twice so attachment objects exist before searching. Every ParticleSystem within 0.1
    /// units of the first default barrel is reused for attachment barrel 0 and cloned for each
    /// further barrel. Each one is then moved to its barrel, and muzzlePart becomes that list.
    /// </summary>
    IEnumerator DelayCheckForParts(Transform[] defaultShootPositions)
    {
        yield return new WaitForSeconds(0);
        yield return new WaitForSeconds(0);
        System.Collections.Generic.List<ParticleSystem> newParticles = new System.Collections.Generic.List<ParticleSystem>();

        ParticleSystem[] muzzles = GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < attachmentShootPosition.Length; i++)
        {
            foreach (ParticleSystem ps in muzzles)
            {
                if (Vector3.Distance(ps.transform.position, defaultShootPositions[0].position) < 0.1f)
                {
                    ParticleSystem newPart = ps;
                    if (i != 0)
                    {
                        newPart = Instantiate(ps, ps.transform.position, ps.transform.rotation, ps.transform.parent);
                    }
                    newParticles.Add(newPart);
                    // The first attachment barrel's removeMuzzle flag hides every relocated
                    // particle, not only its own.
                    if (attachmentShootPosition[0].removeMuzzle)
                    {
                        newPart.gameObject.SetActive(false);
                    }
                    // The target is stored in the gun's local space, so the move stays correct if
                    // the gun moves before the next frame.
                    StartCoroutine(MovePartAfterOneFrame(newPart.transform, transform.InverseTransformPoint(attachmentShootPosition[i].transform.position)));
                }
            }
        }
        muzzlePart = newParticles.ToArray();
    }

    IEnumerator MovePartAfterOneFrame(Transform toMove, Vector3 localPos)
    {
        yield return new WaitForSeconds(0);
        // Converts back with the gun's transform as it is when the coroutine resumes.
        toMove.transform.position = transform.TransformPoint(localPos);
    }

    /// <summary>
    /// Lets Shoot tell whether it is being called on consecutive frames, which is how held fire is
    /// recognised.
    /// </summary>
    int frameNRofLastShot = 0;
    int currentBurstID;
    void Update()
    {
        if (cantShootFor > 0)
        {
            cantShootFor -= Time.deltaTime;
        }
        // A local dual-wielded gun starts reloading on its own once empty.
        if (player == Player.localPlayer)
        {
            if (isDualWeilding && !reloading && bullets <= 0)
            {
                ReloadGun();
            }
        }
        
        
        if (m_holdableObject.isHeld && m_holdableObject.m_player)
        {
            if (m_holdableObject.m_player == Player.localPlayer)
            {
                // Trims a magazine that now exceeds MagSize, for example after a smaller size
                // multiplier, and syncs the inventory. A single remaining bullet is exempt.
                if (bullets > MagSize() && bullets != 1)
                {
                    bullets = MagSize();
                    m_holdableObject.m_player.m_inventory.SetWeaponAmmo(weaponSlot, slot01, bullets);
                }
            }
            // The counters only advance while a player holds the gun. The rate stat receives the
            // distance of health from 100, e.g. health 70 passes 30.
            counter += Time.deltaTime * fireRateMultiplier * windUpMultiplier * m_holdableObject.m_player.stats.GetRateOfFire(Mathf.Abs(m_holdableObject.m_player.m_playerDeath.health - 100));
            counter_Burst += Time.deltaTime * fireRateMultiplier * windUpMultiplier * m_holdableObject.m_player.stats.GetRateOfFire(Mathf.Abs(m_holdableObject.m_player.m_playerDeath.health - 100));

            if (hasWindUp)
            {
                if (windUpMultiplier > minWindUp)
                {
                    // Lerp toward minWindUp with factor deltaTime * WindUpRemovedPerSec, so the
                    // default 0.05 decays slowly.
                    windUpMultiplier = Mathf.Lerp(windUpMultiplier, minWindUp, Time.deltaTime * WindUpRemovedPerSec);
                }
            }
        }
        if (burstsLeft > 0)
        {
            if (counter_Burst > rateOfBurst)
            {
                // Burst follow-ups pass burstShot, which skips the counter gate. They usually do
                // not land on the frame after the last shot, so Shoot resets counter to rateOfFire
                // and fires one step.
                Shoot(null, LastShotWasADS, null, true, null, false, false, currentBurstID);
            }
        }
        
        if (ignoreFirstShotMultiplier || isDualWeilding)
        {
            firstShotMultiplier = 1;
        }
        else if (firstShotMultiplier > 0)
        {
            // Eases toward 0 at factor deltaTime * 5, so spread recovers within a fraction of a
            // second after firing stops.
            firstShotMultiplier = Mathf.Lerp(firstShotMultiplier, 0, Time.deltaTime * 5);
        }
        if (inputHandler)
        {
            if (inputHandler.space)
            {
                Attack();
            }
        }
    }

    public void Attack()
    {
        // Hip fire with no shooter, no network callback and no direction override.
        this.Shoot(null, false, null, false, null, false, false, -1);
    }

    public void Shoot(Transform shooter, bool ADS, System.Action<Landfall.Network.ShootWrapper> networkShootAction = null, bool burstShot = false, ShootDirectionWrapper directionWrapper = null, bool forceShoot = false, bool isFirstShot = false, int burstID = -1)
    {
        // Shots for players this client does not control skip the cooldown, reloading and ammo
        // checks, so replicated shots are not dropped by local state.
        bool isRemote = false;
        if (m_holdableObject && m_holdableObject.m_player)
        {
            isRemote = !m_holdableObject.m_player.m_hasControl.hasControl;
        }
        // Every shot except a burst follow-up waits until counter reaches rateOfFire.
        if (counter < rateOfFire && !burstShot)
        {
            return;
        }
        if (!isRemote)
        {
            if (cantShootFor > 0f)
            {
                return;
            }
            if (reloading && !standalone)
            {
                return;
            }
            // An empty gun clicks only on the frame fire is pressed. forceShoot lets the shot
            // continue with no bullets; bullets then goes negative and is clamped back to 0 later.
            if (bullets <= 0 && m_ammoType)
            {
                if (TABGInput.PlayerActions.Instance.Fire.WasPressed)
                {
                    sfx.PlayEmptySound();
                }
                if (!forceShoot)
                {
                    return;
                }
            }
        }
        // Only a shot that starts a burst arms burstsLeft; follow-ups leave it alone.
        if (burst > 0 && !burstShot && currentFireMode == WeaponFireMode.burst)
        {
            burstsLeft = burst;
        }

        if (shellParticle) { shellParticle.Play(); }
        // A value of 1 here means this call fires the last round of the magazine.
        if (bullets == 1 && m_OutOfBulletsAction != null)
        {
            m_OutOfBulletsAction();
        }
        // Fires once per magazine. When OnlyInvokeOutOfBulletEvents is set, the final shot raises
        // only the out-of-bullets event and skips shootEvent.
        if (PlayOutOfBulletsEvent && bullets == 1)
        {
            if (OnlyInvokeOutOfBulletEvents == false)
            {
                if (0f < ShootEventDelayNumber)
                {
                    StartCoroutine(ShootEventdelay());
                }
                else
                {
                    shootEvent.Invoke();
                }
            }
            if (0f < OutOfBulletsEventDelayNumber)
            {
                StartCoroutine(OutOfBulletsEventdelay());
            }
            else
            {
                outOfBulletsEvent.Invoke();
            }
            PlayOutOfBulletsEvent = false;
        }
        else
        {
            if (0f < ShootEventDelayNumber)
            {
                StartCoroutine(ShootEventdelay());
            }
            else
            {
                shootEvent.Invoke();
            }
        }

        // burstsLeft is checked before this call's steps decrement it. With burst 3, the starting
        // call sets 3 and its step leaves 2, so the follow-up call that sees 2 raises the event.
        if (burstsLeft == (burst - 1))
        {
            FirstShotOfBurstEvent.Invoke();
        }

        // A first shot in burst mode draws a new random burst ID. Other calls adopt the ID passed
        // in, so Attack leaves it at -1 and follow-ups reuse currentBurstID.
        if (isFirstShot && currentFireMode == WeaponFireMode.burst)
        {
            currentBurstID = UnityEngine.Random.Range(0, 1000000000);
            burstID = currentBurstID;
        }
        else
        {
            currentBurstID = burstID;
        }

        if (m_OnBurstStartAction != null && !burstShot && currentFireMode == WeaponFireMode.burst)
        {
            m_OnBurstStartAction();
        }
        player?.ShootAction?.Invoke(gameObject);
        // Restarts the burst timer so the next follow-up waits a full rateOfBurst.
        counter_Burst = 0f;

        for (int i = 0; i < muzzlePart.Length; i++)
        {
            if (muzzlePart[i])
            { 
                muzzlePart[i].Play();
            }
        }

        // btemp is the projectile ownership flag: true for a locally controlled holder or a gun
        // with no HoldableObject, false for a HoldableObject without a player.
        bool btemp = false;
        if (m_holdableObject)
        {
            if (m_holdableObject.m_player)
            {
                btemp = m_holdableObject.m_player.m_hasControl.hasControl;
            }
        }
        else
        {
            btemp = true;
        }

        GameObject bullet = null;

        // Outside held fire on consecutive frames, leftover time is discarded and exactly one step
        // is fired. With held fire, counter 0.35 and rateOfFire 0.1 give three steps in one call.
        if (isFirstShot || Time.frameCount != frameNRofLastShot + 1)
        {
            counter = rateOfFire;
        }
        frameNRofLastShot = Time.frameCount;
        int bulletNR = 0;
        // Number of projectiles this call spawns, e.g. floor(0.35 / 0.1) = 3 steps times 2 barrels
        // = 6.
        int totalBullets = (Mathf.FloorToInt(counter / rateOfFire) * shootPositions.Length);
        List<ProjectileHit> projectileHitList = new List<ProjectileHit>();
        while (counter >= rateOfFire)
        {
            if (m_OnShootAction != null)
            {
                m_OnShootAction();
            }
            counter -= rateOfFire;
            if (burstsLeft > 0)
            {
                burstsLeft--;
            }
            if (hasWindUp)
            {
                if (windUpMultiplier < maxWindUp)
                {
                    windUpMultiplier += windUpPerShot;
                }
            }

            for (int i = 0; i < shootPositions.Length; i++)
            {
                // A bullet is taken per barrel even when no projectile prefab is set.
                bullets--;
                if (projectile)
                {
                    Vector3 position = shootPositions[i].position;
                    Quaternion rotation = shootPositions[i].rotation;
                    // Replicated shots carry the spawn pose, which replaces the local barrel pose.
                    if (directionWrapper != null)
                    {
                        if (directionWrapper.ContainsPositionData)
                        {
                            position = directionWrapper.Position;
                            rotation = directionWrapper.Direction;
                        }
                    }

                    if(burstsLeft == 0 && lastBurstProjectile)
                    {
                        recoil.projectileMultiplier = projectileRecoilMultiplier;
                        bullet = Instantiate(lastBurstProjectile, position, rotation);
                    }else
                    {
                        recoil.projectileMultiplier = 1f;
                        bullet = Instantiate(projectile, position, rotation);
                    }

                    if (SpawnProjectileAction != null)
                    {
                        SpawnProjectileAction(bullet);
                    }
                    // Pulls the spawn point 0.05 units back along its forward direction.
                    bullet.transform.position += bullet.transform.forward * -0.05f;
                    if (m_holdableObject.m_player)
                    {
                        // Tags the projectile with the owner's network index when the holder has a
                        // NetworkPlayer.
                        m_NetworkOwner = m_holdableObject.m_player.GetComponent<Landfall.Network.NetworkPlayer>();
                        if (m_NetworkOwner != null)
                        {
                            byte index = m_NetworkOwner.Index;
                            bullet.AddComponent<NetworkOwner>().Init(index, m_NetworkOwner.transform);
                        }
                    }
                    // These components are switched on for the spawned instance.
                    CountEvent component = bullet.GetComponent<CountEvent>();
                    if (component)
                    {
                        component.enabled = true;
                    }
                    TrejectoryCalculator component2 = bullet.GetComponent<TrejectoryCalculator>();
                    if (component2)
                    {
                        component2.enabled = true;
                    }
                    Pickup component3 = bullet.GetComponent<Pickup>();
                    if (component3)
                    {
                        component3.shouldNotBeCulled = true;
                    }
                    // A projectile may hold several hits, such as pellets; each one is configured
                    // separately.
                    ProjectileHit[] componentsInChildren = bullet.GetComponentsInChildren<ProjectileHit>();
                    int num4 = componentsInChildren.Length;
                    for (int j = 0; j < num4; j++)
                    {
                        if (hitSelf)
                        {
                            componentsInChildren[j].damageSelfOnly = true;
                            componentsInChildren[j].GetComponent<RaycastTrail>().hitSelf = true;
                        }
                        player?.SpawnProjectileAction?.Invoke(componentsInChildren[j], this);
                        player?.SpawnProjectileFromGunAction?.Invoke(componentsInChildren[j], gameObject);
                        projectileHitList.Add(componentsInChildren[j]);
                        MoveTransform component4 = componentsInChildren[j].GetComponent<MoveTransform>();
                        if (component4 && m_holdableObject.m_player)
                        {
                            // Launch force scales by both the player's and the attachment's bullet
                            // speed multipliers.
                            component4.startForce *= m_holdableObject.m_player.stats.bulletSpeedMultiplier * bulletSpeedMultiplier;
                        }
                        // IDs run across the whole call. Two steps, one barrel and 8 pellets give
                        // a batch size of 16 with IDs 0 to 15, assuming every projectile has the
                        // same pellet count.
                        componentsInChildren[j].bulletBatchID = bulletNR;
                        componentsInChildren[j].bulletBatchSize = totalBullets * num4;
                        bulletNR++;

                        if (attachment)
                        {
                            // Attachment visuals go on the object referenced by the hit's
                            // PublicGameObject; material, colour and suppression are skipped
                            // without it.
                            PublicGameObject publicGameObject = componentsInChildren[j].GetComponent<PublicGameObject>();
                            GameObject gameObject = null;
                            if (publicGameObject)
                            {
                                gameObject = publicGameObject.publicGameObject;
                            }
                            if (gameObject)
                            {
                                if (attachment.bulletMaterial)
                                {
                                    MeshRenderer meshRenderer = gameObject.GetComponentInChildren<MeshRenderer>();
                                    if (meshRenderer)
                                    {
                                        meshRenderer.sharedMaterial = attachment.bulletMaterial;
                                    }
                                }
                                if (attachment.setColor)
                                {
                                    BulletTrail bulletTrail = gameObject.GetComponentInChildren<BulletTrail>();
                                    if (bulletTrail)
                                    {
                                        bulletTrail.SetColor(attachment.trailGradient);
                                    }
                                }
                                if (attachment.suppressor)
                                {
                                    BulletTrail bulletTrail2 = gameObject.GetComponentInChildren<BulletTrail>();
                                    if (bulletTrail2)
                                    {
                                        bulletTrail2.supressed = true;
                                    }
                                }
                            }
                            if (attachment.addedEffect)
                            {
                                // The added effect is parented to the hit so it travels with the
                                // projectile; newEffect keeps only the latest one.
                                newEffect = Instantiate(attachment.addedEffect,  componentsInChildren[j].transform.position, componentsInChildren[j].transform.rotation);
                                newEffect.transform.parent = componentsInChildren[j].transform;

                            }
                        }

                        float dualWeildMult = 1f;
                        if (isDualWeilding)
                        {
                            // Dual wielding cuts damage by 15%: 40 with damageMultiplier 1 becomes
                            // 34.
                            dualWeildMult *= 0.85f;
                        }
                        componentsInChildren[j].damage *= damageMultiplier * dualWeildMult;
                        componentsInChildren[j].healingMultiplier = healingMultiplierr;
                        componentsInChildren[j].gunThatShotMe = base.transform;
                        componentsInChildren[j].SetOwnership(btemp);
                        if (player && player.m_sitting.isSeated)
                        {
                            // A seated shooter's projectiles ignore the seat's root object.
                            componentsInChildren[j].AddIgnoredRoot(player.m_sitting.currentSeat.transform.root);
                        }
                        RaycastTrail component5 = componentsInChildren[j].GetComponent<RaycastTrail>();
                        if (component5)
                        {
                            // All three trail types receive the same layer mask.
                            component5.mask = -2015477761;
                        }
                        BouncyRayCastTrail component6 = componentsInChildren[j].GetComponent<BouncyRayCastTrail>();
                        if (component6)
                        {
                            component6.mask = -2015477761;
                        }
                        RaycastAllTrail component7 = componentsInChildren[j].GetComponent<RaycastAllTrail>();
                        if (component7)
                        {
                            component7.mask = -2015477761;
                        }
                        SpawnerHolder spawnerHolder = componentsInChildren[j].GetComponent<SpawnerHolder>();
                        // Shooter is only passed by external callers; Attack and burst follow-ups
                        // pass null, so the spawner is left as it was.
                        if (spawnerHolder && shooter)
                        {
                            spawnerHolder.spawner = shooter;
                        }
                    }
                    LastShotWasADS = ADS;
                    RandomizeRotation[] componentsInChildren2 = bullet.GetComponentsInChildren<RandomizeRotation>();
                    float num5 = 0f;
                    if (!ADS)
                    {
                        num5 = hipSpreadValue;
                    }
                    if (isDualWeilding)
                    {
                        num5 -= dualWeildSpread;
                    }
                    // Spread is added onto each RandomizeRotation, and only when a player holds
                    // the gun. Hip 2 while dual wielding with spreadAdd 0, multipliers 1 and
                    // firstShotMultiplier 0.5 adds 0.75.
                    for (int l = 0; l < componentsInChildren2.Length; l++)
                    {
                        float num6 = extraSpread + num5;
                        if (useSpreadCurve)
                        {
                            num6 = spreadCurve.Evaluate(UnityEngine.Random.value) * num6;
                        }
                        if (m_holdableObject.m_player)
                        {
                            componentsInChildren2[l].spread += (num6 + m_holdableObject.m_player.stats.spreadAdd) * m_holdableObject.m_player.stats.spreadMultiplier * firstShotMultiplier * spreadMultiplier;
                        }
                            
                    }
                }
            }
        }
        // The local hook always receives every hit from this call. The network hook is raised only
        // for guns held by players other than the local one.
        player?.ShootProjectilesAction?.Invoke(projectileHitList.ToArray(), this, currentBurstID);
        if (player && player != Player.localPlayer)
        {
            player?.networkShootAction?.Invoke(projectileHitList.ToArray(), directionWrapper, currentBurstID);
        }

        if (recoil)
        {
            recoil.AddRecoil(ADS);
        }
        if (shake)
        {
            // Screen shake is halved while aiming down sights.
            if (ADS)
            {
                shake.DoShake(0.5f);
            }
            else
            {
                shake.DoShake(1f);
            }
        }
        if (sfx){
            if (!supressed)
            {
                // Sound plays at the first barrel only.
                sfx.PlayShootSound(shootPositions[0].gameObject);
            }
            else
            {
                sfx.PlaySupressedSound(shootPositions[0].gameObject);
            }
        }

        bullets = Mathf.Clamp(bullets, 0, 100000);
        if (m_holdableObject && m_holdableObject.m_player)
        {
            m_holdableObject.m_player.m_inventory.SetWeaponAmmo(weaponSlot, slot01, bullets);
        }

        // Only the last bullet spawned can be synced. A wrapper with SyncIndex int.MaxValue skips
        // initialisation. A local owner without a wrapper gets a random negative index, and a
        // remote owner without one logs an error.
        ProjectileSyncWatcher projectileSyncWatcher = null;
        if(networkSyncProjectile && bullet != null) {
            int syncIndex = UnityEngine.Random.Range(int.MinValue, 0);
            projectileSyncWatcher = bullet.GetComponent<ProjectileSyncWatcher>();
            if(projectileSyncWatcher != null) {
                if(directionWrapper != null) {
                    if(directionWrapper.SyncIndex != int.MaxValue)
                        projectileSyncWatcher.Init(directionWrapper.SyncIndex, btemp);
                } else if(btemp) {
                    projectileSyncWatcher.LocalInit(syncIndex);
                }else {
                    Debug.LogError("Wants to remote Sync projectile but no directioWrapper?");
                }
            }
        }
        ShootWrapper networkWrap;
        // Weapons needing extra info send the first barrel's pose; others send a plain gun
        // wrapper. Both include the sync watcher and bullet effect.
        if(WeaponNeedsExtraInfo()) {
            networkWrap = new ShootWrapper(shootPositions[0].position, shootPositions[0].rotation, projectileSyncWatcher, currentBulletEffectType);
        }else {
            networkWrap = new ShootWrapper(true, WeaponType.Gun, projectileSyncWatcher, currentBulletEffectType);
        }

        if (networkShootAction != null)
        {
            networkShootAction(networkWrap);
        }

        // Each shot raises the spread factor by 0.5 up to 1, so the second rapid shot already has
        // full spread.
        firstShotMultiplier = Mathf.Clamp(firstShotMultiplier + 0.5f, 0f, 1f);
    }

    /// <summary>
    /// The names are compared with the lower-cased prefab name stored in Awake.
    /// </summary>
    bool WeaponNeedsExtraInfo() {
        if(networkSyncProjectile)
            return true;

        switch(m_WeaponType)
        {
            case "rocket launcher":
                return true;
            case "mgl":
                return true;
        }
        return false;
    }

    /// <summary>
    /// Starts a reload limited to b rounds and always returns 0.
    /// </summary>
    public int ReloadGun(int b)
    {
        if (!m_ammoType)
        {
            return 0;
        }
        StartCoroutine(Reload(player, b));
        return 0;
    }
    public int ReloadGun()
    {
        if (!m_ammoType)
        {
            return 0;
        }
        StartCoroutine(Reload(player));
        // Computed right after the coroutine starts but before it removes ammo. With 50 in the
        // inventory, MagSize 30 and 10 bullets it returns 30; with 5 in the inventory it returns
        // -15.
        return player.m_inventory.HowManyExistsInInventoryOfType(m_ammoPickup.m_itemIndex) - (MagSize() - bullets);
    }

    /// <summary>
    /// Guards run in order: no ammo in the inventory, already reloading, or a full magazine end it
    /// before any event fires.
    /// </summary>
    public IEnumerator Reload(Player player)
    {
        int ammo = player.m_inventory.HowManyExistsInInventoryOfType(m_ammoPickup.m_itemIndex);
        if (ammo <= 0)
        {
            yield break;
        }
        if (reloading)
        {
            yield break;
        }
        if (bullets >= MagSize() && MagSize() != 0)
        {
            yield break;
        }

        if(m_OnReloadAction != null)
        {
            m_OnReloadAction();
        }
        if (m_holdableObject && m_holdableObject.m_player && m_holdableObject.m_player.m_weaponHandler)
        {
            // The weapon handler hears the bullet count before the refill, at the start and again
            // after the wait.
            m_holdableObject.m_player.m_weaponHandler.OnStartReload(bullets, bulletsInMag);
        }

        int bulletsToAdd = MagSize() - bullets;
        reloadAmount = (float)bulletsToAdd / (float)MagSize();
        if (sfx){
            sfx.PlayReloadSound();
        }
        if (burstsLeft > 0)
        {
            burstsLeft = 0;
        }
        if (0f < ReloadEventDelayNumber)
        {
            StartCoroutine(ReloadEventdelay());
        }
        else
        {
            reloadEvent.Invoke();
        }
        PlayOutOfBulletsEvent = true;
        // Takes only what is needed: 50 available and 20 needed takes 20; 8 available takes all 8.
        if (ammo > bulletsToAdd)
        {
            ammo = Mathf.FloorToInt(bulletsToAdd);
        }
        reloading = true;
        float reloadSpeed = 1f;
        if (m_holdableObject.m_player)
        {
            reloadSpeed = m_holdableObject.m_player.stats.reloadSpeedMultiplier;
        }
        yield return new WaitForSeconds(reloadTime * 0.5f / reloadSpeed);
        // Whatever count RemoveItem returns is what is added to the magazine.
        int toAdd = player.m_inventory.RemoveItem(m_ammoPickup.m_itemIndex, ammo, Pickup.EquipSlots.None);
        if (m_holdableObject && m_holdableObject.m_player && m_holdableObject.m_player.m_weaponHandler)
        {
            m_holdableObject.m_player.m_weaponHandler.OnReload(bullets, bulletsInMag);
        }
        if (toAdd > 0)
        {
            this.bullets += toAdd;
            player.m_inventory.SetWeaponAmmo(weaponSlot, slot01, Mathf.FloorToInt(bullets));
        }
        
        reloading = false;
        if (m_DoneReloadIngAction != null)
        {
            m_DoneReloadIngAction();
        }
        doneReloadingEvent.Invoke();
        if (m_holdableObject.m_player)
        {
            m_holdableObject.m_player.m_player2dSFX.PlayReloadDone(this.transform.position);
        }
        reloadAmount = 0;
        yield break;
    }
    /// <summary>
    /// floor(bulletsInMag * magSizeMultiplier) clamped to 1..1,000,000: 30 * 1.5 = 45, and 30 *
    /// 0.01 rounds down to 0 and is raised to 1.
    /// </summary>
    int MagSize()
    {
        float t = 1f;
        if (m_holdableObject.m_player)
        {
            t = m_holdableObject.m_player.stats.magSizeMultiplier;
        }
        return Mathf.Clamp(Mathf.FloorToInt((float)bulletsInMag * t), 1, 1000000);
    }
    /// <summary>
    /// Trusts the ammo argument instead of counting the inventory, and adds bulletsToAdd directly.
    /// Unlike Reload(Player), it does not clear bursts, set reloadAmount, notify the weapon handler
    /// or raise doneReloadingEvent.
    /// </summary>
    public IEnumerator Reload(Player player, int ammo)
    {
        if (ammo <= 0)
        {
            yield break;
        }
        if (reloading)
        {
            yield break;
        }
        if (bullets >= MagSize() && MagSize() != 0)
        {
            yield break;
        }
        int bulletsToAdd = MagSize() - bullets;

        if (bulletsToAdd > ammo)
        {
            bulletsToAdd = ammo;
        }
        if (sfx){
            sfx.PlayReloadSound();
        }

        if (0f < ReloadEventDelayNumber)
        {
            StartCoroutine(ReloadEventdelay());
        }
        else
        {
            reloadEvent.Invoke();
        }
        PlayOutOfBulletsEvent = true;

        if(m_OnReloadAction != null)
        {
            m_OnReloadAction();
        }

        reloading = true;
        float reloadSpeed = 1f;
        if (m_holdableObject.m_player)
        {
            reloadSpeed = m_holdableObject.m_player.stats.reloadSpeedMultiplier;
        }
        yield return new WaitForSeconds(reloadTime * 0.5f / reloadSpeed);
        player.m_inventory.RemoveItem(m_ammoPickup.m_itemIndex, bulletsToAdd, Pickup.EquipSlots.None);

        this.bullets += bulletsToAdd;
        reloading = false;
        player.m_inventory.SetWeaponAmmo(weaponSlot, slot01, this.bullets);
        
        if(m_DoneReloadIngAction != null)
        {
            m_DoneReloadIngAction();
        }
        if (m_holdableObject.m_player)
        {
            m_holdableObject.m_player.m_player2dSFX.PlayReloadDone(this.transform.position);
        }
        yield break;
    }
    public void ReturnBulletsInMag(Pickup.EquipSlots equipSlot, Inventory invetory)
    {
        if (!m_ammoType)
        {
            return;
        }
        // Returns the count stored in the inventory for that slot, not the bullets field, as ammo
        // items, then zeroes both.
        invetory.AddItem(m_ammoType.GetComponent<Pickup>(), invetory.GetWeaponAmmo(equipSlot, this.slot01));
        invetory.SetWeaponAmmo(equipSlot, this.slot01, 0);
        this.bullets = 0;
    }

    /// <summary>
    /// Steps one mode down, skipping disabled ones. Landing on a disabled single-fire mode, or
    /// going below 0, wraps to auto and recurses with changeByForce false to check again. That
    /// recursion ends because at least one mode is enabled.
    /// </summary>
    public int ChangeFireMode(bool changeByForce = true)
    {
        if (!hasSingleFire && !hasBurst && !hasFullAuto)
        {
            Debug.LogError("WHAT UP FAM. YOU THOUGH YOU WOULD GIVE YOUR GUN NO FIRE MODES. THINK AGAIN");
            return -1;
        }
        // Gives a small upward velocity change as feedback on each switch.
        rig.AddForce(Vector3.up * 2f, ForceMode.VelocityChange);
        if (changeByForce)
        {
            currentFireMode--;
        }
        if (((currentFireMode == WeaponFireMode.auto && !hasFullAuto)))
        {
            currentFireMode--;
        }
        if (currentFireMode == WeaponFireMode.burst && !hasBurst)
        {
            currentFireMode--;
        }
        if (currentFireMode == WeaponFireMode.semi && !hasSingleFire)
        {
            currentFireMode = WeaponFireMode.auto;
            ChangeFireMode(false);
        }
        if (currentFireMode < 0)
        {
            currentFireMode = WeaponFireMode.auto;
            ChangeFireMode(false);
        }
        return currentFireMode;
    }

    /// <summary>
    /// Each call starts its own coroutine, so quick shots queue several delayed invocations. The
    /// delay value is read when the coroutine starts.
    /// </summary>
    IEnumerator ShootEventdelay()
    {
        yield return new WaitForSeconds(ShootEventDelayNumber);
        shootEvent.Invoke();
        yield break;
    }

    IEnumerator OutOfBulletsEventdelay()
    {
        yield return new WaitForSeconds(OutOfBulletsEventDelayNumber);
        outOfBulletsEvent.Invoke();
        yield break;
    }

    IEnumerator ReloadEventdelay()
    {
        yield return new WaitForSeconds(ReloadEventDelayNumber);
        reloadEvent.Invoke();
        yield break;
    }

    /// <summary>
    /// Multicast callbacks; the Add methods append with += and nothing removes a single subscriber.
    /// </summary>
    private System.Action m_OnReloadAction;
    private System.Action m_OnShootAction;
    private System.Action m_OnBurstStartAction;
    private System.Action m_DoneReloadIngAction;
    private System.Action m_OutOfBulletsAction;

    public void AddReloadAction(System.Action action)
    {
        this.m_OnReloadAction += action;
    }

    public void AddShootAction(System.Action action)
    {
        this.m_OnShootAction += action;
    }
    public void AddBurstStartAction(System.Action action)
    {
        this.m_OnBurstStartAction += action;
    }

    public void AddOutOfBulletsAction(System.Action action)
    {
        this.m_OutOfBulletsAction += action;
    }

    public void AddDoneReloadingAction(System.Action action)
    {
        this.m_DoneReloadIngAction += action;
    }

    public void AimSFX(bool stoppingAim)
    {
        if(stoppingAim == false)
        {
            // A one-shot sound event at the world origin, different for starting and stopping aim,
            // with gunType as the "GunCategory" parameter.
            FMODUnity.RuntimeManager.PlayOneShot("{6c05016f-40ad-4438-b350-3f8232d61858}", new Vector3(0, 0, 0), 1, 1, "GunCategory", (float)gunType, false);
        }
        else
        FMODUnity.RuntimeManager.PlayOneShot("{9372c24b-05a0-4f45-9fcc-c3e2f158bb83}", new Vector3(0, 0, 0), 1, 1, "GunCategory", (float)gunType, false);
    }

    private void OnDestroy()
    {
        // Drops every subscriber so a destroyed gun keeps no references to them.
        m_DoneReloadIngAction = null;
        m_OutOfBulletsAction = null;
        m_OnShootAction = null;
        m_OnBurstStartAction = null;
        m_OnReloadAction = null;
    }
}
