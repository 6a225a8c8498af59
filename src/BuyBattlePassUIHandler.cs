/*
 * Turns the Button on the same GameObject into a premium-pass purchase: Awake fetches the Button
 * and registers the click handler, the click asks PlayFabManager to buy, and OnBuyConfirm reacts
 * to the result.
 */
using Landfall.TABG.UI.MainMenu;
using UnityEngine;
using UnityEngine.UI;

public class BuyBattlePassUIHandler : MonoBehaviour
{
    private Button m_BuyButton;

    private void Awake()
    {
        InitReferences();
        InitListeners();
    }

    private void InitReferences()
    {
        m_BuyButton = GetComponent<Button>();
    }

    private void InitListeners()
    {
        m_BuyButton.onClick.AddListener(OnBuyButtonClick);
    }

    void OnBuyButtonClick()
    {
        Debug.Log("Clicked Buy BattlePass Button!");
        PlayFabManager.TryBuyBattlePass(OnBuyConfirm);
    }

    void OnBuyConfirm(bool successful, string error)
    {
        if (!successful)
        {
            Debug.LogError("There Was An Error Buying The BattlePass: " + PlayfabKeys.TMP_BATTLE_PASS_NAME + " Error MSG: " + error);
            return;
        }

        Debug.Log("Successfully Bought The BattlePass!");

        // The inventory refresh and the UI update run only inside this callback, after the premium
        // items check has finished.
        PlayFabManager.CheckBattlepassPremiumItems(() =>
        {
            PlayFabManager.GetPlayerInventory(BattlepassUI.OnBoughtBattlepass);
        });
    }
}
