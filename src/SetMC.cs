/*
 * Shows the player's MoneyCoins balance and the currency key in a UI label, refreshing whenever
 * PlayFabManager fires the actions for that key.
 */
using UnityEngine;
using TMPro;

public class SetMC : MonoBehaviour
{
    // Start is called before the first frame update
    void Awake()
    {
        
    }
    void Start()
    {
        // Removing before adding keeps Set registered only once.
        PlayFabManager.RemoveKeyAction(PlayfabKeys.MONEYCOINS_CURRENCY_KEY, Set);
        PlayFabManager.AddKeyAction(PlayfabKeys.MONEYCOINS_CURRENCY_KEY, Set);
        Set();
    }
    void Set()
    {
        GetComponent<TextMeshProUGUI>().text = PlayFabManager.GetPlayerMoneyCoins().ToString() + " " + PlayfabKeys.MONEYCOINS_CURRENCY_KEY;
    }
    void OnDestroy()
    {
        // Unregistering prevents the manager from calling Set on a destroyed component.
        PlayFabManager.RemoveKeyAction(PlayfabKeys.MONEYCOINS_CURRENCY_KEY, Set);
    }
}
