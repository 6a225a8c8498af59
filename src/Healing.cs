/*
 * Runs a timed heal as a coroutine. StartHealing scales the amount by the player's health stat and
 * starts Heal, which holsters the weapon, advances progress each frame, then restores the weapon
 * and applies the health. Two things make Heal call CancelHealing, which puts the item back in the
 * inventory: hip movement summed in LateUpdate and decayed in FixedUpdate, or a weapon change
 * flagged by OnChangedWeapon. In a network match the finished heal is sent as a request instead,
 * and isHealing stays set until NetworkHealed clears it.
 */
using FMOD.Studio;
using FMODUnity;
using Landfall.Network;
using System.Collections;
using UnityEngine;

public class Healing : MonoBehaviour
{
    private PlayerDeath playerDeath;
    public bool isHealing;
    public float progress;
    public Pickup itemBeingUsed;
    private float movementAmount;
    private Vector3 LastPos;
    private Transform hip;
    private ProgressBar progressBar;
    private Player player;
    private Landfall.Network.NetworkPlayer m_NetworkPlayer;
    private Coroutine m_CurrentHealCoroutine;
    private FMOD.Studio.EventInstance healingFMODInstance;
    private float cachedHealingAmount;
    private bool cancellingHealing;

    private void Start()
    {
        playerDeath = GetComponent<PlayerDeath>();
        this.hip = GetComponentInChildren<Hip>().transform;
        InventoryUI instance = InventoryUI.instance;
        if (instance)
        {
            this.progressBar = instance.GetComponentInChildren<ProgressBar>();
        }
        player = GetComponent<Player>();
        m_NetworkPlayer = GetComponent<Landfall.Network.NetworkPlayer>();
        player.m_weaponHandler.AddOnChangedWeaponAction(OnChangedWeapon);
    }

    private void LateUpdate()
    {
        // Movement is summed only once progress passes 0.1, so shifting at the very start of a
        // heal does not count.
        if (this.progress > 0.1f)
        {
            this.movementAmount += Vector3.Distance(this.hip.position, this.LastPos);
        }
        this.LastPos = this.hip.position;
    }

    private void FixedUpdate()
    {
        // FixedUpdate runs before Update and LateUpdate, so each step adds the new distance to the
        // decayed sum. With one fixed step per frame, moving 0.2 each step settles near 0.2 / 0.35
        // = 0.57, above the 0.5 cancel limit. Moving 0.15 settles near 0.43 and never cancels.
        this.movementAmount *= 0.65f;
    }

    public void StartHealing(float healingAmount, float healingTime, Pickup p = null)
    {
        // A running heal blocks a new one. If isHealing is set but no coroutine is recorded, the
        // flag is cleared so the new heal can start.
        if (isHealing)
        {
            if (m_CurrentHealCoroutine == null)
            {
                isHealing = false;
                progress = 0;
                progressBar.StopAllProgress("Yo"); 
            } else
            {
                return;
            }
        }
        movementAmount = 0;
        // The stored coroutine is what lets a later StartHealing tell a live heal from a stale
        // flag.
        m_CurrentHealCoroutine = StartCoroutine(Heal(healingAmount * player.stats.Health(), healingTime, p));
    }

    private IEnumerator Heal(float healingAmount, float healingTime, Pickup p = null)
    {
        if (this.isHealing)
        {
            yield break;
        }
        cachedHealingAmount = healingAmount;
        cancellingHealing = false;
        Pickup.EquipSlots currentGun = player.m_weaponHandler.CurrentWeapon;
        // The weapon slot in use is saved and cleared for the heal, then restored once the timer
        // completes.
        player.m_weaponHandler.CurrentWeapon = Pickup.EquipSlots.None;
        float t = 0f;
        this.isHealing = true;
        this.itemBeingUsed = p;
        if (player.m_hasControl.hasControl)
        {
            healingFMODInstance = RuntimeManager.CreateInstance("{ab2ccbea-7688-4e2f-85b7-54851005208c}");
            healingFMODInstance.start(); healingFMODInstance.release();
        }
        while (t < healingTime && this.isHealing)
        {
            if (this.movementAmount > 0.5f || cancellingHealing)
            {
                CancelHealing();
                yield break;
            }
            t += Time.deltaTime;
            this.progress = t / healingTime;
            yield return null;
        }
        player.m_weaponHandler.CurrentWeapon = currentGun;
        if (PhotonServerConnector.IsNetworkMatch)
        {
            m_NetworkPlayer.RequestHeal(p.m_itemIndex);
            Debug.Log("network heal?");
            yield break;
        }
        this.isHealing = false;
        if (player.m_hasControl.hasControl)
        {
            healingFMODInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            FMODUnity.RuntimeManager.PlayOneShot("{d0758a96-c4bd-491b-99ad-aa702877df69}", default(Vector3), 1f, 1f, "", 0f, false);
        }
        // The scaled amount is added to current health. A cancelled heal leaves through
        // CancelHealing before reaching this line, so it adds nothing.
        playerDeath.AssignNewHealth(playerDeath.health + healingAmount, true);
        this.progress = 0f;
        progressBar.StopAllProgress("Done");
        this.itemBeingUsed = null;
    }

    private void CancelHealing()
    {
        if (player.m_hasControl.hasControl)
        {
            healingFMODInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }
        if (itemBeingUsed != null)
        {
            player.m_inventory.AddItem(itemBeingUsed, 1);
        }
        progressBar.StopAllProgress("Canceled");
        itemBeingUsed = null;
        isHealing = false;
        progress = 0f;
    }

    public void OnChangedWeapon(Pickup.EquipSlots newWeapon)
    {
        if (isHealing)
        {
            cancellingHealing = true;
        }
    }

    public void NetworkHealed()
    {
        itemBeingUsed = null;
        isHealing = false;
        healingFMODInstance.stop(STOP_MODE.ALLOWFADEOUT);
        progress = 0; 
    }

    private void OnDestroy()
    {
        healingFMODInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }
}
