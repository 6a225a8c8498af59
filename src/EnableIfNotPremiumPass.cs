/*
 * Shows target only while the player lacks the premium pass, checking once each time this
 * component is enabled.
 */
using UnityEngine;

public class EnableIfNotPremiumPass : MonoBehaviour
{
    public GameObject target;

    void OnEnable()
    {
        SetValue(!PlayFabManager.HasPremiumBattlepass(PlayfabKeys.TMP_BATTLE_PASS_NAME));
    }

    public void SetValue(bool value)
    {
        target.SetActive(value);
    }
}
