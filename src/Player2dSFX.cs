/*
 * Plays the FMOD sounds for one player: one-shots for hits, damage, heartbeat, the catapult and
 * deaths, plus a looping wind event for the controlled player. For that player, Start finds the
 * listener object and starts the wind instance. Update then feeds the listener's height above the
 * last terrain raycast hit into the wind event's parameter. EnterTallStructure switches a second
 * parameter and adds a height offset. PlayHit sets its one-shot's pitch from the remaining health
 * and passes the hit on to hitmarkAction subscribers.
 */
using UnityEngine;
using FMOD.Studio;
using FMODUnity;
using Shapes;
using Landfall.Network;
using System;

public class Player2dSFX : MonoBehaviour {

    [EventRef, SerializeField]
    private string deathMiniGame = "{c0168803-8c5c-4b2e-a130-e1dd066e7819}";
    [EventRef, SerializeField]
    private string deathOtherPlayer = "{0b9d8570-7dc6-4529-b0ac-ff083ba5c37e}";
    [EventRef, SerializeField]
    private string deathDummy = "{1e502002-25a0-4966-b67a-5676ec893457}";
    
    [EventRef]
    public string death;
    [EventRef]
    public string HeartBeat;
    [EventRef]
    public string PlayerHit;
    [EventRef]
    public string Damage;
    [EventRef]
    public string Catapult;

    [EventRef, Header("SKIPPED FOR NOW, UNCOMMENTED IN CODE")]
    public string ReloadDone;

    public AnimationCurve hpToPitchCurve;


    private string highWindEvent = "{2b0f3076-abed-43e0-87e4-9838e548e380}";
    private string playerYFmodParameter = "PlayerPositionY";
    private string inTallBuilding = "InTallStructure";

    /// <summary>
    /// Layers the downward terrain ray may hit.
    /// </summary>
    [SerializeField] private LayerMask layer;
    private EventInstance highWindEventInstance;
    private Transform playerPosition;
    private float playerYPosition;
    /// <summary>
    /// Set by EnterTallStructure and added to the listener height in Update.
    /// </summary>
    [HideInInspector] public float addToPlayerHeight;
    /// <summary>
    /// Y of the last terrain hit. It starts at 0 and keeps its old value when a ray misses.
    /// </summary>
    private float currentTerrainHeight;
    private float rayCastTimerInterval = .75f;
    private float rayCastTimerTime;
    /// <summary>
    /// Starts true, so the first Update casts a ray at once.
    /// </summary>
    private bool allowTerrainRaycast = true;

    private GameObject listenerGameobject;
    private Swimming swimming;

    private bool isLocalPlayer;
    /// <summary>
    /// Set after the boss-fight death sound plays, which stops Die from also playing the normal
    /// death sound. Nothing in this class clears it.
    /// </summary>
    private bool deathSoundPlayed;
    /// <summary>
    /// Input to hpToPitchCurve; starts at 100 until a hit reports a real value.
    /// </summary>
    private float remainingHp = 100;

    /// <summary>
    /// Invoked with exactly the arguments PlayHit receives.
    /// </summary>
    public Action<Vector3, float, float, Damagable, float, StatusEffect> hitmarkAction;
    private float dmgThisFrame;

    private void Start() {
        // Only the controlled player sets isLocalPlayer, finds the listener and starts the wind
        // loop.
        if (GetComponentInParent<HasControl>().hasControl) {
            isLocalPlayer = true;

            StudioListener studioListener;
            // The listener is searched among the children of this object's parent, not below this
            // object.
            studioListener = transform.parent.gameObject.GetComponentInChildren<StudioListener>();
            listenerGameobject = studioListener.gameObject;
            highWindEventInstance = RuntimeManager.CreateInstance(highWindEvent);
            highWindEventInstance.start();
        }
        // The Hip transform gives the position for the catapult sound.
        playerPosition = transform.root.GetComponentInChildren<Hip>().transform;
        swimming = transform.root.GetComponent<Swimming>();
    }



    void Update() {
        if (ClientGameHandler.CurrentGameState == GameState.Started) {
            if (isLocalPlayer) {
                // Example: listener at y 40 with addToPlayerHeight 10 gives 50; with terrain last
                // hit at 12, the parameter gets 38.
                playerYPosition = listenerGameobject.transform.position.y + addToPlayerHeight;
                // In a boss fight or while swimming, the height parameter is held at 0.
                if (!BossFightHandler.IN_BOSS_FIGHT && !swimming.isSwimming) {
                    float heightAboveGround = playerYPosition - currentTerrainHeight;
                    highWindEventInstance.setParameterByName(playerYFmodParameter, heightAboveGround, false);
                } else {
                    highWindEventInstance.setParameterByName(playerYFmodParameter, 0f, false);
                }
                // The timer runs before the check, so the frame in which 0.75 s elapse already
                // casts a new ray.
                RayCastTimer();
                if (allowTerrainRaycast) {
                    TerrainCheckRayCast();
                }
            }
            
        } else {
            // Outside the Started state the height parameter is reset to 0.
            highWindEventInstance.setParameterByName(playerYFmodParameter, 0f, false);
        }

        
    }

    /// <summary>
    /// Entering sets the tall-structure parameter to 1 and stores the extra height; leaving sets 0
    /// and clears the extra height.
    /// </summary>
    public void EnterTallStructure(bool enterTallBulding, float addToHeight) {
        if (enterTallBulding) {
            highWindEventInstance.setParameterByName(inTallBuilding, 1f, false);
            addToPlayerHeight = addToHeight;
        } else {
            highWindEventInstance.setParameterByName(inTallBuilding, 0f, false);
            addToPlayerHeight = 0f;
        }
    }

    void LateUpdate() {

    }

    private void TerrainCheckRayCast() {
        RaycastHit hit;
        // The ray points along the listener's own down axis, reaches at most 300 units and ignores
        // triggers.
        Ray ray = new Ray(listenerGameobject.transform.position, listenerGameobject.transform.up * -1f);

        if (Physics.Raycast(ray, out hit, 300, layer, QueryTriggerInteraction.Ignore)) {
            currentTerrainHeight = hit.point.y;
            // After a hit, no ray is cast until RayCastTimer re-enables the flag. After a miss the
            // flag stays true, so the next frame tries again.
            allowTerrainRaycast = false;
        }
    } 
    private void RayCastTimer() {
        rayCastTimerTime += Time.deltaTime;
        if (rayCastTimerTime >= rayCastTimerInterval) {
            allowTerrainRaycast = true;
            rayCastTimerTime = 0f;
        }
    }

    public void PlayCatapult() {
        // Looks Hip up again if this is called before Start has run.
        if (playerPosition == null) {
            playerPosition = transform.root.GetComponentInChildren<Hip>().transform;
        }
        if (playerPosition != null) {
            FMODUnity.RuntimeManager.PlayOneShot(Catapult, playerPosition.position);
        }
    }

    public void PlayHeartBeat() {
        FMODUnity.RuntimeManager.PlayOneShot(HeartBeat);
    }

    public void PlayHit(Vector3 hitPos, float dmg, float multiplier, Damagable damagedPlayer, float healing = 0, StatusEffect statusEffect = null) {
        // Hits on a player who is already dead make no sound and fire no hitmark.
        if (damagedPlayer && damagedPlayer.playerDeath && damagedPlayer.playerDeath.dead) return;
        // Example: health 0.5 and stats.Health() 100 give 50. Without a damagedPlayer, the value
        // from the last hit is reused.
        if (damagedPlayer && damagedPlayer.playerDeath) remainingHp = damagedPlayer.playerDeath.health * damagedPlayer.playerDeath.player.stats.Health();

        // The third argument is the status effect's audioMultiplier (1 without one); the fourth is
        // the curve value at remainingHp.
        RuntimeManager.PlayOneShot(PlayerHit, default, statusEffect != null ? statusEffect.audioMultiplier : 1, hpToPitchCurve.Evaluate(remainingHp));
        hitmarkAction?.Invoke(hitPos, dmg, multiplier, damagedPlayer, healing, statusEffect);

    }

    public void TakeDamage() {
        FMODUnity.RuntimeManager.PlayOneShot(Damage);
    }


    /// <summary>
    /// In a boss fight this plays the minigame death and sets the flag. Otherwise it plays the
    /// normal death, but only if the flag is not set. Outside the Started state it plays nothing.
    /// </summary>
    public void Die() {
        if (ClientGameHandler.CurrentGameState == GameState.Started && BossFightHandler.IN_BOSS_FIGHT) {
            FMODUnity.RuntimeManager.PlayOneShot(deathMiniGame);
            deathSoundPlayed = true;
        } else if (ClientGameHandler.CurrentGameState == GameState.Started && !BossFightHandler.IN_BOSS_FIGHT && !deathSoundPlayed) {
            FMODUnity.RuntimeManager.PlayOneShot(death);
        }
    }

    /// <summary>
    /// The sound is attached to the given object so it follows it. It is skipped in boss fights and
    /// outside the Started state.
    /// </summary>
    public void DieOtherPlayer(GameObject gameObject) {
        if (ClientGameHandler.CurrentGameState == GameState.Started && !BossFightHandler.IN_BOSS_FIGHT) {
            RuntimeManager.PlayOneShotAttached(deathOtherPlayer, gameObject);
        }
    }

    /// <summary>
    /// Unlike the other death sounds, this one has no game-state check.
    /// </summary>
    public void DieDummy(GameObject gameObject) {
        RuntimeManager.PlayOneShotAttached(deathDummy, gameObject);
    }

    internal void PlayReloadDone(Vector3 gunPos) {
    }

    private void OnDestroy() {
        // Lets the wind loop fade out instead of cutting it off.
        highWindEventInstance.stop(STOP_MODE.ALLOWFADEOUT);
    }
}
