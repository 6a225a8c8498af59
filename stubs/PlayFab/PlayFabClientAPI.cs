// Stand-in for the PlayFab SDK (PlayFab): PlayFabClientAPI, the client calls that the game makes,
// answered by the in-process service of PlayFabStandIn (results in a later frame, NotAuthenticated
// before login, purchases unpaid). Logging in through Steam gives the state's local player.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        private const int DefaultLeaderboardSize = 10;
        private const int MaxLeaderboardSize = 100;

        public static bool IsClientLoggedIn()
        {
            return PlayFabStandIn.IsLoggedIn;
        }

        /// <summary>
        /// The customData and extraHeaders arguments are ignored by every call here. The SDK hands
        /// customData back on the result's and the error's CustomData.
        /// </summary>
        public static void LoginWithSteam(LoginWithSteamRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabStandIn.Send("/Client/LoginWithSteam", false, delegate
            {
                // The request's CreateAccount is never read here. The SDK's call fails with
                // AccountNotFound when CreateAccount is false and no account is linked to the
                // ticket.
                PlayerAccount player = PlayFabStandIn.LogIn(request.SteamTicket);
                return new LoginResult
                {
                    PlayFabId = player.PlayFabId,
                    EntityToken = new EntityTokenResponse
                    {
                        Entity = new EntityKey { Id = player.EntityId, Type = PlayFabState.EntityType }
                    }
                };
            }, resultCallback, errorCallback);
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabStandIn.Send("/Client/GetTitleData", true, delegate
            {
                Dictionary<string, string> titleData = PlayFabStandIn.State.TitleData;
                return new GetTitleDataResult
                {
                    Data = titleData
                        .Where(kv => request.Keys == null || request.Keys.Contains(kv.Key))
                        .ToDictionary(kv => kv.Key, kv => kv.Value)
                };
            }, resultCallback, errorCallback);
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabStandIn.Send("/Client/GetUserData", true, () => ReadUserData(request, p => p.UserData), resultCallback, errorCallback);
        }

        public static void GetUserReadOnlyData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabStandIn.Send("/Client/GetUserReadOnlyData", true, () => ReadUserData(request, p => p.ReadOnlyData), resultCallback, errorCallback);
        }

        /// <summary>The player's own records, or only the public ones of another player.</summary>
        private static GetUserDataResult ReadUserData(GetUserDataRequest request, Func<PlayerAccount, Dictionary<string, StoredRecord>> store)
        {
            PlayerAccount self = PlayFabStandIn.Player;
            PlayerAccount player = self;
            if (!string.IsNullOrEmpty(request.PlayFabId))
            {
                player = PlayFabStandIn.State.FindPlayer(request.PlayFabId);
                if (player == null)
                {
                    throw PlayFabStandIn.Fail(PlayFabErrorCode.AccountNotFound, "User not found: " + request.PlayFabId);
                }
            }

            return new GetUserDataResult
            {
                Data = store(player)
                    .Where(kv => request.Keys == null || request.Keys.Contains(kv.Key))
                    .Where(kv => player == self || kv.Value.Permission == UserDataPermission.Public)
                    .ToDictionary(kv => kv.Key, kv => new UserDataRecord { Value = kv.Value.Value })
            };
        }

        /// <summary>Sets each key to its value with the request's permission (private if none); a null value removes the key.</summary>
        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabStandIn.Send("/Client/UpdateUserData", true, delegate
            {
                PlayerAccount player = PlayFabStandIn.Player;
                if (request.Data == null || request.Data.Count == 0)
                {
                    throw PlayFabStandIn.Fail(PlayFabErrorCode.InvalidParams, "Data: no keys to update");
                }
                foreach (KeyValuePair<string, string> entry in request.Data)
                {
                    if (entry.Value == null)
                    {
                        player.UserData.Remove(entry.Key);
                    }
                    else
                    {
                        player.UserData[entry.Key] = new StoredRecord
                        {
                            Value = entry.Value,
                            Permission = request.Permission ?? UserDataPermission.Private
                        };
                    }
                }
                player.DataVersion++;
                return new UpdateUserDataResult { DataVersion = player.DataVersion };
            }, resultCallback, errorCallback);
        }

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabStandIn.Send("/Client/GetUserInventory", true, delegate
            {
                PlayerAccount player = PlayFabStandIn.Player;
                return new GetUserInventoryResult
                {
                    Inventory = PlayFabStandIn.Copy(player.Inventory),
                    VirtualCurrency = new Dictionary<string, int>(player.VirtualCurrency)
                };
            }, resultCallback, errorCallback);
        }

        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabStandIn.Send("/Client/GetCatalogItems", true, delegate
            {
                return new GetCatalogItemsResult { Catalog = PlayFabStandIn.Copy(PlayFabStandIn.State.Catalog(request.CatalogVersion)) };
            }, resultCallback, errorCallback);
        }

        public static void GetStoreItems(GetStoreItemsRequest request, Action<GetStoreItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabStandIn.Send("/Client/GetStoreItems", true, delegate
            {
                List<string> itemIds;
                // A null or unknown StoreId answers an empty store here. In the SDK, StoreId is a
                // required field, and an unknown store fails with StoreNotFound.
                if (request.StoreId == null || !PlayFabStandIn.State.Stores.TryGetValue(request.StoreId, out itemIds) || itemIds == null)
                {
                    itemIds = new List<string>();
                }
                return new GetStoreItemsResult { Store = itemIds.Select(id => new StoreItem { ItemId = id }).ToList() };
            }, resultCallback, errorCallback);
        }

        public static void StartPurchase(StartPurchaseRequest request, Action<StartPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabStandIn.Send("/Client/StartPurchase", true, () => Purchases.Start(request), resultCallback, errorCallback);
        }

        public static void PayForPurchase(PayForPurchaseRequest request, Action<PayForPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabStandIn.Send("/Client/PayForPurchase", true, () => Purchases.Pay(request), resultCallback, errorCallback);
        }

        public static void ConfirmPurchase(ConfirmPurchaseRequest request, Action<ConfirmPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabStandIn.Send("/Client/ConfirmPurchase", true, () => Purchases.Confirm(request), resultCallback, errorCallback);
        }

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabStandIn.Send("/Client/ExecuteCloudScript", true, () => CloudScripts.Run(request), resultCallback, errorCallback);
        }

        public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabStandIn.Send("/Client/GetPlayerStatistics", true, delegate
            {
                return new GetPlayerStatisticsResult
                {
                    Statistics = PlayFabStandIn.Player.Statistics
                        .Select(kv => new StatisticValue { StatisticName = kv.Key, Value = kv.Value })
                        .ToList()
                };
            }, resultCallback, errorCallback);
        }

        /// <summary>The top of the ranking of every player with a value in the statistic.</summary>
        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            // The SDK's GetLeaderboardRequest also takes a required StartPosition. Here the list
            // always begins at position 0.
            PlayFabStandIn.Send("/Client/GetLeaderboard", true, delegate
            {
                List<PlayerLeaderboardEntry> ranking = Rank(request.StatisticName, PlayFabStandIn.State.Players, request.ProfileConstraints);
                return new GetLeaderboardResult { Leaderboard = ranking.Take(Size(request.MaxResultsCount)).ToList() };
            }, resultCallback, errorCallback);
        }

        /// <summary>The part of the ranking around the player; a player with no value ranks last, at 0.</summary>
        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabStandIn.Send("/Client/GetLeaderboardAroundPlayer", true, delegate
            {
                PlayerAccount self = PlayFabStandIn.Player;
                List<PlayerLeaderboardEntry> ranking = Rank(request.StatisticName, PlayFabStandIn.State.Players, request.ProfileConstraints);
                int index = ranking.FindIndex(e => e.PlayFabId == self.PlayFabId);
                if (index < 0)
                {
                    ranking.Add(Entry(self, 0, ranking.Count, request.ProfileConstraints));
                    index = ranking.Count - 1;
                }

                int size = Size(request.MaxResultsCount);
                int start = Math.Max(0, Math.Min(index - size / 2, ranking.Count - size));
                return new GetLeaderboardAroundPlayerResult { Leaderboard = ranking.Skip(start).Take(size).ToList() };
            }, resultCallback, errorCallback);
        }

        /// <summary>The ranking of the player and the player's friends.</summary>
        public static void GetFriendLeaderboard(GetFriendLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabStandIn.Send("/Client/GetFriendLeaderboard", true, delegate
            {
                PlayerAccount self = PlayFabStandIn.Player;
                IEnumerable<PlayerAccount> circle = PlayFabStandIn.State.Players
                    .Where(p => p == self || self.Friends.Contains(p.PlayFabId));
                List<PlayerLeaderboardEntry> ranking = Rank(request.StatisticName, circle, request.ProfileConstraints);
                return new GetLeaderboardResult { Leaderboard = ranking.Take(Size(request.MaxResultsCount)).ToList() };
            }, resultCallback, errorCallback);
        }

        private static int Size(int? maxResultsCount)
        {
            return Math.Max(1, Math.Min(maxResultsCount ?? DefaultLeaderboardSize, MaxLeaderboardSize));
        }

        private static List<PlayerLeaderboardEntry> Rank(string statisticName, IEnumerable<PlayerAccount> players, PlayerProfileViewConstraints constraints)
        {
            return players
                .Where(p => statisticName != null && p.Statistics.ContainsKey(statisticName))
                .OrderByDescending(p => p.Statistics[statisticName])
                .ThenBy(p => p.PlayFabId, StringComparer.Ordinal)
                .Select((p, position) => Entry(p, p.Statistics[statisticName], position, constraints))
                .ToList();
        }

        private static PlayerLeaderboardEntry Entry(PlayerAccount player, int value, int position, PlayerProfileViewConstraints constraints)
        {
            PlayerProfileModel profile = new PlayerProfileModel();
            if (constraints != null && constraints.ShowLinkedAccounts)
            {
                // Every player gets one made-up Steam account here, named after the player's
                // display name. The SDK returns the accounts actually linked to the player.
                profile.LinkedAccounts = new List<LinkedPlatformAccountModel>
                {
                    new LinkedPlatformAccountModel { Platform = LoginIdentityProvider.Steam, Username = player.DisplayName }
                };
            }
            return new PlayerLeaderboardEntry
            {
                PlayFabId = player.PlayFabId,
                Position = position,
                StatValue = value,
                Profile = profile
            };
        }
    }
}
