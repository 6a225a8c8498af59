/*
 * Runs a cooldown-gated alternate fire for a held item. Update advances counter while nothing is
 * held and, on the frame it first reaches cooldown, plays readyPart and a one-shot FMOD sound.
 * Click fires clickEvent and restarts the counter, and Release ends the hold. The use time is
 * saved on the player under the item name, so Start can resume the cooldown.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using FMOD.Studio;
using FMODUnity;

public class WeaponAltFire : MonoBehaviour
{
    private TextMeshPro text;
    private HoldableObject holdable;
    public float cooldown = 10;
    [HideInInspector]
    public float counter;
    public ParticleSystem readyPart;
    public UnityEvent clickEvent;
    public UnityEvent releaseEvent;
    private Pickup pickup;

    void Start ()
    {
        pickup = GetComponentInParent<Pickup>();
        holdable = GetComponentInParent<HoldableObject>();
        if (!holdable.m_player)
            return;
        // Elapsed time since the saved use; the default -10 yields Time.time + 10, so with the
        // default cooldown of 10 the ability starts ready.
        counter = Time.time - holdable.m_player.LoadFloat(pickup.itemName, -10f);
    }

    void OnDestroy()
    {
    }

    bool isReady;
    [HideInInspector]
    public bool isHolding;

    void Update ()
    {
        if (!holdable || !holdable.m_player)
            return;

        // The cooldown is paused for as long as the ability is held.
        if (!isHolding)
            counter += Time.deltaTime;

        if (counter < cooldown)
        {
            isReady = false;
            return;
        }

        // isReady makes the effect and sound play only on the frame the cooldown completes, not on
        // every frame afterwards.
        if (isReady == false)
        {
            if (readyPart != null)
                readyPart.Play();

            EventInstance readyInstance = FMODUnity.RuntimeManager.CreateInstance("{041b3f47-2804-4d26-b10f-089d4e7fc74b}");
            readyInstance.set3DAttributes(RuntimeUtils.To3DAttributes(gameObject.transform.position));
            readyInstance.start();
            // Releasing right after start lets FMOD free the instance once the sound finishes.
            readyInstance.release();
        }

            isReady = true;


    }
    public void Release()
    {
        isHolding = false;
        releaseEvent.Invoke();
    }
    public void Click()
    {
        if (counter < cooldown)
            return;

        counter = 0;
        if (holdable.m_player)
        {
            holdable.m_player.SaveFloat(pickup.itemName, Time.time);
        }

        isHolding = true;
        if(readyPart != null)
        readyPart.Stop();
        clickEvent.Invoke();
    }
}
