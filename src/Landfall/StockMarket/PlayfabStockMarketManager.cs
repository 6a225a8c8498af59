/*
 * Wraps PlayFab calls for a stock market feature. Buying, selling, making an IPO and fetching
 * stock data go to named cloud script functions with callbacks, and listing stocks reads a
 * leaderboard statistic. Owned stocks are mirrored in a static list that is rebuilt from player
 * title data. Init must run before that list follows server changes, because it registers the
 * title data key listener. CurrentSelectedStock is shared static state: UI pages set it and later
 * read it.
 */
using PlayFab;
using PlayFab.ClientModels;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Landfall.StockMarket
{
    public static class PlayFabStockMarketManager
    {

        /// <summary>
        /// These names must match the cloud script functions and the leaderboard statistic defined
        /// for the PlayFab title.
        /// </summary>
        private const string MAKE_IPO_FUNCTION = "makeIPOStockMarket";
        private const string STOCK_LEADERBOARD_STAT_NAME = "StockValue";
        private const string STOCK_BUY_FUNCTION = "buyStock";
        private const string STOCK_SELL_FUNCTION = "sellStock";
        private const string GET_STOCK_DATA_FUNCTION = "getStockData";

        /// <summary>
        /// Filled by AddOwnedStock and cleared on each owned-stock change; entries with a repeated
        /// ID stay as separate items.
        /// </summary>
        private static List<InternalStockDataWrapper> _stocksInPossession = new List<InternalStockDataWrapper>();
        public static List<InternalStockDataWrapper> StocksInPossession => _stocksInPossession;
        public static string CurrentSelectedStock {get; private set;}

        /// <summary>
        /// Guards against registering the title data listener twice, which would handle every
        /// change twice.
        /// </summary>
        private static bool m_Inited = false;
        public static void Init()
        {
            if (m_Inited)
            {
                return;
            }

            m_Inited = true;
            AddListeners();

        }

        private static void AddListeners()
        {
            PlayFabManager.AddKeyAction(PlayfabKeys.OWNED_STOCK_KEY, OnStockOwnedChanged);
        }

        public static void SelectCurrentStock(string stockName)
        {
            CurrentSelectedStock = stockName;
        }
        public static void MakeIPO()
        {
            // The IPO runs with a fixed argument, and on success the stock leaderboard is fetched
            // again.
            PlayFabManager.RunCloudScript(MAKE_IPO_FUNCTION, "ExampleTrader", OnIpoSuccess, OnIPOError);
        }

        public static void GetStocks()
        {
            PlayFabManager.GetLeaderboard(STOCK_LEADERBOARD_STAT_NAME, OnGetStocks, OnStockFail);
        }

        public static void AddOwnedStock(string stockName, string stockID, int nrOfStocksOwned)
        {
            Debug.Log("Adding new owned stock! " + stockName + " ID: " + stockID + " Nr: " + nrOfStocksOwned.ToString());    
            _stocksInPossession.Add(new InternalStockDataWrapper(stockName, stockID, nrOfStocksOwned));
        }

        public static void RemoveOwnedStock(string stockID)
        {
            // Only the first entry with the given ID is removed.
            _stocksInPossession.Remove(_stocksInPossession.Find(s => s.StockID == stockID));
        }

        public static void GetStockInfo(string stockID, Action<ExecuteCloudScriptResult> OnDone, Action<PlayFabError> OnError)
        {
            Debug.Log("Getting stock info for: " + stockID + " ...");
            // The anonymous object is passed as the cloud function's argument.
            PlayFabManager.RunCloudScript(GET_STOCK_DATA_FUNCTION, new { stockID = stockID }, OnDone, OnError);
        }

        private static void OnStockFail(PlayFabError obj)
        {
            Debug.LogError("Get Stocks failed: " + obj.ErrorMessage);
        }

        /// <summary>
        /// Logs every stock entry on the leaderboard.
        /// </summary>
        private static void OnGetStocks(GetLeaderboardResult obj)
        {
            Debug.Log("Got Stocks: " + obj.Leaderboard.Count);
            foreach(var stock in obj.Leaderboard)
            {
                Debug.Log("Stock: " + stock.PlayFabId + " Value: " + stock.StatValue);
            }
        }

        public static void BuyStock(string stockID, int nrOfStocks, Action<ExecuteCloudScriptResult> OnStockBuyAction, Action<PlayFabError> OnStockBuyError)
        {
            // Buy and sell differ only in the cloud function called; success and failure go
            // straight to the caller's callbacks.
            var sid = stockID;
            Debug.Log("Requesting to buy: " + nrOfStocks + " : " + stockID + " Stocks!");
            PlayFabManager.RunCloudScript(STOCK_BUY_FUNCTION, new {stockID = sid, nrOfStocks = nrOfStocks}, OnStockBuyAction, OnStockBuyError);
        }

        public static void SellStock(string stockID, int nrOfStocks, Action<ExecuteCloudScriptResult> OnStockSellAction, Action<PlayFabError> OnStockSellError)
        {
            var sid = stockID;
            Debug.Log("Requesting to sell: " + nrOfStocks + " : " + stockID + " Stocks!");
            PlayFabManager.RunCloudScript(STOCK_SELL_FUNCTION, new { stockID = sid, nrOfStocks = nrOfStocks }, OnStockSellAction, OnStockSellError);
        }

        private static void OnStockBuyError(PlayFabError obj)
        {
            Debug.LogError("Error buying stock: " + obj.ErrorMessage);
        }

        private static void OnStockBuySucess(ExecuteCloudScriptResult obj)
        {
            Debug.Log("Buying Stock: " + obj.FunctionResult);
            foreach(var log in obj.Logs)
            {
                Debug.Log("Stock Logs: " + log.Message);
            }
        }

        private static void OnIPOError(PlayFabError obj)
        {
            Debug.LogError("Error making ipo: " + obj.ErrorMessage);
        }

        private static void OnIpoSuccess(ExecuteCloudScriptResult obj)
        {
            Debug.Log("Successfully made IPO: " + obj.FunctionName + " Result: " + obj.FunctionResult);

            foreach (var log in obj.Logs)
            {
                Debug.Log("IPO Logs: " + log.Message);
            }
            GetStocks();
        }

        private static void OnStockOwnedChanged()
        {
            // The title data value is parsed as a JSON object that maps stock ID to owned count as
            // a string. For example, {"A1":"3"} becomes one entry with ID A1 and count 3.
            // int.Parse throws on a non-numeric count.
            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(PlayFabManager.GetPlayerTitleData(PlayfabKeys.OWNED_STOCK_KEY));

            // The list is cleared first, so every change notification replaces it with the
            // full set.
            _stocksInPossession.Clear();
            foreach(var kpvData in dic)
            {
                // Every entry is named Stock; only the ID and the count come from the data.
                AddOwnedStock("Stock", kpvData.Key, int.Parse(kpvData.Value));
            }
        }
    }

}
