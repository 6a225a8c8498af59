/*
 * Shows one stock's details and sends buy or sell requests for it. Init captures the stock chosen
 * through PlayFabStockMarketManager and requests its data from the cloud. The reply fills the text
 * fields and hands the price to the parent StockMarketHandler. Buy and sell read a positive whole
 * number from the input field and, on success, navigate to page 4.
 */
using Landfall.StockMarket;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using System.Collections.Generic;
namespace Landfall.StockMarket
{
    public class Stock_Page_UI : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI m_OwnersText;
        [SerializeField] private TextMeshProUGUI m_StockPriceText;
        [SerializeField] private TextMeshProUGUI m_TotalValueText;
        [SerializeField] private TextMeshProUGUI m_StockNameText;

        [SerializeField] private Button m_SellButton;
        [SerializeField] private Button m_BuyButton;

        [SerializeField] private TMP_InputField m_NrOfStocksInput;

        /// <summary>
        /// Found among the parents at Awake, so the page must sit under a StockMarketHandler.
        /// </summary>
        private StockMarketHandler m_StockHandler;

        private string m_CurrentStock;

        private void Awake()
        {
            InitReferences();
            InitListeners();
        }

        private void InitReferences()
        {
            m_StockHandler = GetComponentInParent<StockMarketHandler>();
        }

        public void Init()
        {
            // Captured here, so buy and sell keep using this stock even if another is selected
            // before Init runs again.
            m_CurrentStock = PlayFabStockMarketManager.CurrentSelectedStock;
            PlayFabStockMarketManager.GetStockInfo(m_CurrentStock, OnStockDataRetrieved, OnPlayfabError);
        }

        private void OnPlayfabError(PlayFab.PlayFabError obj)
        {
            Debug.LogError("There was an error loading the stock: " + obj.ErrorMessage);
        }

        private void OnStockDataRetrieved(PlayFab.ClientModels.ExecuteCloudScriptResult obj)
        {
            // FunctionResult is cast to a JSON string of string-to-string pairs; isOk is parsed as
            // a bool and decides which keys are read.
            var dataDic = JsonConvert.DeserializeObject<Dictionary<string, string>>((string)obj.FunctionResult);
            dataDic.TryGetValue("isOk", out var isOk);
            if (bool.Parse(isOk))
            {
                var name = dataDic["StockName"];
                var owners = dataDic["Owners"];
                var price = dataDic["StockValue"];
                var priceInt = int.Parse(price);

                Debug.Log("Retrieved stock Data: " + name + " : " + owners + " : " + price);
                m_OwnersText.text = "Owners\n" + owners;
                m_StockPriceText.text = "Stock Price\n" + price;
                m_StockNameText.text = name;
                // Total value is price times owner count; for example, a price of 12 with 5 owners
                // shows 60.
                m_TotalValueText.text = "Total Value\n" + ((priceInt ) * int.Parse(owners));

                // The price is stored on the handler only when the data came back valid.
                m_StockHandler.currentPrice = priceInt;
            }
            else
            {
                Debug.Log("Error getting stock Data: " + dataDic["errorMessage"]);
            }

        }

        private void InitListeners()
        {
            m_BuyButton.onClick.AddListener(OnBuyClicked);
            m_SellButton.onClick.AddListener(OnSellClicked);
        }

        private void OnSellClicked()
        {
            Debug.Log("Sell clicked!");
            // Rejects text that is not an integer, such as 2.5 or an empty field, and then rejects
            // zero or negatives, so only counts like 3 reach the server.
            if (!int.TryParse(m_NrOfStocksInput.text, out var result))
            {
                Debug.LogError("Error Parsing number of stocks");
                return;
            }

            if (result <= 0)
            {
                Debug.LogError("Cant buy Zero or Negative Amount of stocks");
                return;
            }
            PlayFabStockMarketManager.SellStock(m_CurrentStock, result, OnSellSuccess, OnTransactionError);
        }

        private void OnBuyClicked()
        {
            Debug.Log("Buy clicked!");
            if (!int.TryParse(m_NrOfStocksInput.text, out var result))
            {
                Debug.LogError("Error Parsing number of stocks");
                return;
            }

            if (result <= 0)
            {
                Debug.LogError("Cant buy Zero or Negative Amount of stocks");
                return;
            }
            PlayFabStockMarketManager.BuyStock(m_CurrentStock, result, OnBuySuccess, OnTransactionError);
        }

        private void OnTransactionError(PlayFab.PlayFabError obj)
        {
            Debug.Log("Transaction stock errror!" + obj.ErrorMessage);
        }

        private void OnBuySuccess(PlayFab.ClientModels.ExecuteCloudScriptResult obj)
        {
            Debug.Log("Buy stock success!" + obj.FunctionName);

            foreach(var log in obj.Logs)
            {
                Debug.Log("Logs: " + log.Message);
            }
            // Navigation happens only on success; errors just log and leave the page open.
            StockMarketNavigation.Instance.GoToPageWithID(4);
        }

        private void OnSellSuccess(PlayFab.ClientModels.ExecuteCloudScriptResult obj)
        {
            Debug.Log("Sell stock success!" + obj.FunctionName);

            foreach (var log in obj.Logs)
            {
                Debug.Log("Logs: " + log.Message);
            }
            StockMarketNavigation.Instance.GoToPageWithID(4);
        }
    }
}
