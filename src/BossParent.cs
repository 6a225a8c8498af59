/*
 * Toggles its first child on and off as the boss; disabling also clears
 * BossFightHandler.IN_BOSS_FIGHT.
 */
using UnityEngine;

public class BossParent : MonoBehaviour
{
    GameObject m_Child;
    private void Awake()
    {
        m_Child = transform.GetChild(0).gameObject;
    }

    public void EnableBoss() {
        m_Child.SetActive(true);
    }

    public void DisableBoss() {
        BossFightHandler.IN_BOSS_FIGHT = false;
        m_Child.SetActive(false);
    }
}
