/*
 * Serializable tuning values for extra-wait caps and a wait-time multiplier.
 */
using UnityEngine;

[System.Serializable]
public class AIStats
{
    public float extraWaitCapMax;
    public float extraWaitCapMin;
    public float waitTimeMultiplier = 1;
}
