/*
 * Turns a gun's cooldown into inspector events. If the parent holdable is held at Start,
 * GunCooldown's ready and not-ready actions fire adsEvent and stopAdsEvent. Otherwise stopAdsEvent
 * fires once and the component disables itself.
 */
using Landfall.TABG;
using UnityEngine;
using UnityEngine.Events;

public class GunCDEvent : MonoBehaviour
{
    public UnityEvent adsEvent;
    public UnityEvent stopAdsEvent;

    Player holdingPlayer;

    

    // Start is called before the first frame update
    void Start()
    {
        HoldableObject holdable = GetComponentInParent<HoldableObject>();


        if (holdable && holdable.isHeld)
        {   
            holdingPlayer = holdable.m_player;

            GunCooldown cooldown = GetComponentInParent<GunCooldown>();
            // notReadyAction fires every frame during cooldown, so stopAdsEvent repeats for those
            // frames, while adsEvent fires once when the gun is ready.
            cooldown.readyAction += Open;
            cooldown.notReadyAction += Close;

        }
        else
        {
            stopAdsEvent.Invoke();
            enabled = false;
        }
    }

    void Close()
    {
        stopAdsEvent.Invoke();
    }

    void Open()
    {
        adsEvent.Invoke();
    }
}
