/*
 * Tracks a charge that fills from 0 to 1 over chargeTime seconds while charging, firing
 * fullyChargedEvent once on reaching 1. StartCharge begins a charge. Release fires every
 * configured event whose minCharge the charge exceeds, each repeated by a coroutine, then clears
 * the charge.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ChargeUpEvent : MonoBehaviour
{
    public UnityEvent startChargeEvent;
    public UnityEvent stopChargeEvent;
    public UnityEvent fullyChargedEvent;

    public float chargeTime = 1;
    bool fullyCharged;

    public void StartCharge()
    {
        isCharging = true;
        fullyCharged = false;
        startChargeEvent.Invoke();
    }

    public ChargeUpEventInstance[] events;

    public float currentCharge;


    private bool isCharging;

    public void Release()
    {
        // stopChargeEvent fires even when no charge was running.
        stopChargeEvent.Invoke();

        if (isCharging)
        {
            for (int i = 0; i < events.Length; i++)
            {
                if (currentCharge > events[i].minCharge)
                {
                    // StartCoroutine runs IDoEvents up to its first yield at once, so the call
                    // count is computed from currentCharge before it is zeroed below.
                    StartCoroutine(IDoEvents(events[i]));
                }
            }
        }
        isCharging = false;
        currentCharge = 0;
    }

    IEnumerator IDoEvents(ChargeUpEventInstance currentEvent)
    {
        // Example: baseCalls 1, callsPerCharge 4 and a charge of 0.6 give 1 + (int)2.4 = 3 calls,
        // spaced interval seconds apart.
        int targetEvents = currentEvent.baseCalls + (int)(currentEvent.callsPerCharge * currentCharge);

        for (int i = 0; i < targetEvents; i++)
        {
            currentEvent.eventToCall.Invoke();
            yield return new WaitForSeconds(currentEvent.interval);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (isCharging)
        {
            currentCharge += Time.deltaTime / chargeTime;
            currentCharge = Mathf.Clamp(currentCharge, 0, 1);

            if (currentCharge >= 1 && !fullyCharged)
            {
                fullyCharged = true;
                fullyChargedEvent.Invoke();
            }
        }
    }
}

[System.Serializable]
public class ChargeUpEventInstance
{
    public UnityEvent eventToCall;
    public float minCharge;
    public float callsPerCharge;
    public int baseCalls = 1;
    public float interval = 0.1f;
}
