/*
 * Registers the stock manager's listener in Awake, then logs into PlayFab through Steam in Start,
 * but only if Steam has initialized.
 */
using Landfall.StockMarket;
using UnityEngine;
namespace Landfall.StockMarket
{
    public class WakeUpPlayFab : MonoBehaviour
    {
        private void Awake()
        {
            PlayFabStockMarketManager.Init();
        }

        private void Start()
        {
            if (SteamManager.Initialized)
            {
                PlayFabManager.LoginWithSteam();
            } 
        }
    }
}
