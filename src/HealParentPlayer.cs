/*
 * Passes a fixed healingAmount to the PlayerDeath on this object or a parent whenever DoHeal is
 * called.
 */
using UnityEngine;

public class HealParentPlayer : MonoBehaviour
{
    public float healingAmount = 30f;
    PlayerDeath playerDeath;

    // Start is called before the first frame update
    void Start()
    {
        playerDeath = GetComponentInParent<PlayerDeath>();
    }

    public void DoHeal()
    {
        playerDeath.Heal(healingAmount);
    }
}
