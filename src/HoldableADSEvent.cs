using UnityEngine;
using UnityEngine.Events;

// Token: 0x020006A7 RID: 1703
public class HoldableADSEvent : MonoBehaviour
{
    // Token: 0x06002E69 RID: 11881 RVA: 0x000E7B60 File Offset: 0x000E5D60
    private void Start()
    {
        // The holder is resolved once here; a HoldableADSEvent that starts on an item nobody holds
        // fires stopAdsEvent once and then disables itself, so it never reacts to a later pickup.
        HoldableObject componentInParent = base.GetComponentInParent<HoldableObject>();
        if (componentInParent && componentInParent.isHeld)
        {
            this.holdingPlayer = componentInParent.m_player;
            return;
        }
        this.stopAdsEvent.Invoke();
        base.enabled = false;
    }

    // Token: 0x06002E6A RID: 11882 RVA: 0x000E7BA4 File Offset: 0x000E5DA4
    private void Update()
    {
        if (!this.holdingPlayer)
        {
            return;
        }
        // isOpen makes each event fire only on a transition, so holding ADS invokes adsEvent once
        // rather than every frame.
        if (this.holdingPlayer.input.IsADS)
        {
            if (!this.isOpen)
            {
                this.adsEvent.Invoke();
                this.isOpen = true;
                return;
            }
        }
        else if (this.isOpen)
        {
            this.stopAdsEvent.Invoke();
            this.isOpen = false;
        }
    }

    // Token: 0x04002F82 RID: 12162
    public UnityEvent adsEvent;

    // Token: 0x04002F83 RID: 12163
    public UnityEvent stopAdsEvent;

    // Token: 0x04002F84 RID: 12164
    private Player holdingPlayer;

    // Token: 0x04002F85 RID: 12165
    private bool isOpen;
}
