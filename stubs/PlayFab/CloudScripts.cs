// Stand-in for the PlayFab SDK (PlayFab): the title's cloud-script functions that the game calls through
// ExecuteCloudScript, each answered from the state as its name and its caller's reading of the result
// imply. handlePlayerTypeRewards grants nothing; HasBoughtBattlepass answers 0 (no premium items left
// to grant); reportPlayer accepts the report (200); getStockData answers a JSON string of string pairs
// (isOk, StockName, Owners, StockValue) for a player listed on the stock market (a "StockValue"
// statistic); buyStock is a purchase and answers unpaid (InsufficientFunds) unless a test set
// PlayFabStandIn.PurchasesArePaid (then it takes the price); sellStock takes owned stocks back and
// credits their value; makeIPOStockMarket lists the player at StockMarket.IpoStockValue. Owned stocks
// are the JSON object of stock id to count in the player's user data "OwnedStockData"; prices are in
// the state's StockMarket.Currency. Any other name answers a CloudScriptNotFound script error.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;

namespace PlayFab
{
    internal static class CloudScripts
    {
        private const string StockStatistic = "StockValue";
        private const string OwnedStocksKey = "OwnedStockData";

        public static ExecuteCloudScriptResult Run(ExecuteCloudScriptRequest request)
        {
            PlayerAccount player = PlayFabStandIn.Player;
            PlayFabStandIn.RecordCloudScript(request);

            // A FunctionParameter that does not serialize to a JSON object, such as a plain string
            // or number, gives null here, so every Read falls back to its type's default. The real
            // service hands such a value to the script as it is.
            JObject parameters = request.FunctionParameter == null ? null : JToken.FromObject(request.FunctionParameter) as JObject;
            ExecuteCloudScriptResult result = new ExecuteCloudScriptResult
            {
                FunctionName = request.FunctionName,
                Logs = new List<LogStatement>()
            };

            switch (request.FunctionName)
            {
                case "handlePlayerTypeRewards":
                    StoredRecord playerType;
                    player.ReadOnlyData.TryGetValue("playerType", out playerType);
                    Log(result, "No rewards to grant for player type " + (playerType?.Value ?? "(none)"));
                    break;
                case "HasBoughtBattlepass":
                    Log(result, "No premium items left to grant for " + Read<string>(parameters, "PassName"));
                    result.FunctionResult = 0;
                    break;
                case "reportPlayer":
                    Log(result, "Report received for player " + Read<string>(parameters, "playerID"));
                    result.FunctionResult = 200;
                    break;
                case "getStockData":
                    result.FunctionResult = StockData(Read<string>(parameters, "stockID"));
                    break;
                case "buyStock":
                    result.FunctionResult = BuyStock(player, Read<string>(parameters, "stockID"), Read<int?>(parameters, "nrOfStocks"));
                    break;
                case "sellStock":
                    result.FunctionResult = SellStock(player, Read<string>(parameters, "stockID"), Read<int?>(parameters, "nrOfStocks"));
                    break;
                case "makeIPOStockMarket":
                    result.FunctionResult = MakeIpo(player);
                    break;
                default:
                    // The real service puts the "No function named … was found to execute" text
                    // into the error's Message. With no Message field here, it goes into the Logs
                    // on the next line.
                    result.Error = new ScriptExecutionError { Error = "CloudScriptNotFound" };
                    Log(result, "No function named " + request.FunctionName + " was found to execute");
                    break;
            }
            return result;
        }

        private static void Log(ExecuteCloudScriptResult result, string message)
        {
            result.Logs.Add(new LogStatement { Message = message });
        }

        private static T Read<T>(JObject parameters, string name)
        {
            return parameters == null ? default(T) : parameters.Value<T>(name);
        }

        private static string Answer(Dictionary<string, string> values)
        {
            return JsonConvert.SerializeObject(values);
        }

        private static string Refuse(string message)
        {
            return Answer(new Dictionary<string, string> { { "isOk", "False" }, { "errorMessage", message } });
        }

        private static PlayerAccount FindStock(string stockId)
        {
            PlayerAccount stock = PlayFabStandIn.State.FindPlayer(stockId);
            return stock != null && stock.Statistics.ContainsKey(StockStatistic) ? stock : null;
        }

        private static Dictionary<string, int> OwnedStocks(PlayerAccount player)
        {
            Dictionary<string, int> owned = new Dictionary<string, int>();
            StoredRecord record;
            if (!player.UserData.TryGetValue(OwnedStocksKey, out record) || string.IsNullOrEmpty(record.Value))
            {
                return owned;
            }
            Dictionary<string, string> stored = JsonConvert.DeserializeObject<Dictionary<string, string>>(record.Value);
            foreach (KeyValuePair<string, string> entry in stored ?? new Dictionary<string, string>())
            {
                int count;
                if (int.TryParse(entry.Value, out count))
                {
                    owned[entry.Key] = count;
                }
            }
            return owned;
        }

        private static void SetOwnedStocks(PlayerAccount player, Dictionary<string, int> owned)
        {
            StoredRecord record;
            if (!player.UserData.TryGetValue(OwnedStocksKey, out record))
            {
                record = new StoredRecord { Permission = UserDataPermission.Private };
                player.UserData[OwnedStocksKey] = record;
            }
            record.Value = JsonConvert.SerializeObject(owned.Where(e => e.Value > 0).ToDictionary(e => e.Key, e => e.Value.ToString()));
            player.DataVersion++;
        }

        private static string StockData(string stockId)
        {
            PlayerAccount stock = FindStock(stockId);
            if (stock == null)
            {
                return Refuse("No stock with the id " + stockId);
            }
            int owners = PlayFabStandIn.State.Players.Count(p => OwnedStocks(p).TryGetValue(stockId, out int count) && count > 0);
            return Answer(new Dictionary<string, string>
            {
                { "isOk", "True" },
                { "StockName", stock.DisplayName },
                { "Owners", owners.ToString() },
                { "StockValue", stock.Statistics[StockStatistic].ToString() }
            });
        }

        private static string BuyStock(PlayerAccount player, string stockId, int? count)
        {
            PlayerAccount stock = FindStock(stockId);
            if (stock == null)
            {
                return Refuse("No stock with the id " + stockId);
            }
            if (count == null || count <= 0)
            {
                return Refuse("The number of stocks must be above zero");
            }
            if (!PlayFabStandIn.PurchasesArePaid)
            {
                throw PlayFabStandIn.Fail(PlayFabErrorCode.InsufficientFunds, "Insufficient funds: the purchase of " + count + " stocks of " + stockId + " is unpaid");
            }

            string currency = PlayFabStandIn.State.StockMarket.Currency;
            int price = stock.Statistics[StockStatistic] * count.Value;
            if (player.Balance(currency) < price)
            {
                throw PlayFabStandIn.Fail(PlayFabErrorCode.InsufficientFunds, "Insufficient funds in " + currency + " for " + count + " stocks of " + stockId);
            }
            player.AddCurrency(currency, -price);

            Dictionary<string, int> owned = OwnedStocks(player);
            owned.TryGetValue(stockId, out int held);
            owned[stockId] = held + count.Value;
            SetOwnedStocks(player, owned);
            return Answer(new Dictionary<string, string> { { "isOk", "True" } });
        }

        private static string SellStock(PlayerAccount player, string stockId, int? count)
        {
            PlayerAccount stock = FindStock(stockId);
            if (stock == null)
            {
                return Refuse("No stock with the id " + stockId);
            }
            if (count == null || count <= 0)
            {
                return Refuse("The number of stocks must be above zero");
            }
            Dictionary<string, int> owned = OwnedStocks(player);
            owned.TryGetValue(stockId, out int held);
            if (held < count.Value)
            {
                return Refuse("Only " + held + " stocks of " + stockId + " are owned");
            }

            owned[stockId] = held - count.Value;
            SetOwnedStocks(player, owned);
            player.AddCurrency(PlayFabStandIn.State.StockMarket.Currency, stock.Statistics[StockStatistic] * count.Value);
            return Answer(new Dictionary<string, string> { { "isOk", "True" } });
        }

        private static string MakeIpo(PlayerAccount player)
        {
            if (player.Statistics.ContainsKey(StockStatistic))
            {
                return Refuse("The player is already listed on the stock market");
            }
            player.Statistics[StockStatistic] = PlayFabStandIn.State.StockMarket.IpoStockValue;
            return Answer(new Dictionary<string, string> { { "isOk", "True" } });
        }
    }
}
