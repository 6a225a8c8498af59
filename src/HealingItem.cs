/*
 * Stores an inspector-set healing amount and healing time, with no behaviour.
 */
using UnityEngine;

public class HealingItem : MonoBehaviour
{
    public float healingAmount;
    public float healingTime;
}
