// Stand-in for the PlayFab SDK (PlayFab): the client API's request and result models
// (PlayFab.ClientModels), with the fields that the game sets and reads.
using System;
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.ClientModels
{
    public enum UserDataPermission
    {
        Private,
        Public
    }

    /// <summary>
    /// Steam is the only member here, while the SDK's LoginIdentityProvider lists many providers
    /// and does not put Steam first, so Steam's numeric value differs from the SDK's.
    /// </summary>
    public enum LoginIdentityProvider
    {
        Steam
    }

    /// <summary>
    /// Only three states exist here, while the SDK's TransactionStatus also has CreateCart and
    /// states for failures, refunds and other outcomes.
    /// </summary>
    public enum TransactionStatus
    {
        Init,
        Approved,
        Succeeded
    }

    public class EntityKey
    {
        public string Id;
        public string Type;
    }

    /// <summary>The game names this type in a using alias only.</summary>
    public class Item
    {
    }

    public class LoginWithSteamRequest
    {
        public bool? CreateAccount;
        public string SteamTicket;
    }

    public class EntityTokenResponse
    {
        public EntityKey Entity;
    }

    public class LoginResult : PlayFabResultCommon
    {
        public EntityTokenResponse EntityToken;
        public string PlayFabId;
    }

    public class GetTitleDataRequest
    {
        public List<string> Keys;
    }

    public class GetTitleDataResult : PlayFabResultCommon
    {
        public Dictionary<string, string> Data;
    }

    public class GetUserDataRequest
    {
        public List<string> Keys;
        public string PlayFabId;
    }

    public class UserDataRecord
    {
        public string Value;
    }

    public class GetUserDataResult : PlayFabResultCommon
    {
        public Dictionary<string, UserDataRecord> Data;
    }

    public class UpdateUserDataRequest
    {
        public Dictionary<string, string> Data;
        public UserDataPermission? Permission;
    }

    public class UpdateUserDataResult : PlayFabResultCommon
    {
        public uint DataVersion;
    }

    public class GetUserInventoryRequest
    {
    }

    public class ItemInstance
    {
        public string DisplayName;
        public string ItemClass;
        public string ItemId;
    }

    public class GetUserInventoryResult : PlayFabResultCommon
    {
        public List<ItemInstance> Inventory;
        public Dictionary<string, int> VirtualCurrency;
    }

    public class CatalogItemBundleInfo
    {
        public List<string> BundledItems;
        public Dictionary<string, uint> BundledVirtualCurrencies;
    }

    public class CatalogItem
    {
        public CatalogItemBundleInfo Bundle;
        public string CustomData;
        public string DisplayName;
        public string ItemClass;
        public string ItemId;
        public Dictionary<string, uint> VirtualCurrencyPrices;
    }

    public class GetCatalogItemsRequest
    {
        public string CatalogVersion;
    }

    public class GetCatalogItemsResult : PlayFabResultCommon
    {
        public List<CatalogItem> Catalog;
    }

    public class StoreItem
    {
        public string ItemId;
    }

    public class GetStoreItemsRequest
    {
        public string CatalogVersion;
        public string StoreId;
    }

    public class GetStoreItemsResult : PlayFabResultCommon
    {
        public List<StoreItem> Store;
    }

    public class ItemPurchaseRequest
    {
        public string Annotation;
        public string ItemId;
        public uint Quantity;
    }

    public class StartPurchaseRequest
    {
        public string CatalogVersion;
        public List<ItemPurchaseRequest> Items;
    }

    public class CartItem
    {
        public string DisplayName;
        public string ItemId;
    }

    public class PaymentOption
    {
        public string Currency;
        public string ProviderName;
    }

    public class StartPurchaseResult : PlayFabResultCommon
    {
        public List<CartItem> Contents;
        public string OrderId;
        public List<PaymentOption> PaymentOptions;
    }

    public class PayForPurchaseRequest
    {
        public string Currency;
        public string OrderId;
        public string ProviderName;
    }

    public class PayForPurchaseResult : PlayFabResultCommon
    {
        public string OrderId;
        public string PurchaseConfirmationPageURL;
        public string PurchaseCurrency;
        public TransactionStatus? Status;
    }

    public class ConfirmPurchaseRequest
    {
        public string OrderId;
    }

    public class ConfirmPurchaseResult : PlayFabResultCommon
    {
        public List<ItemInstance> Items;
        public string OrderId;
        public DateTime PurchaseDate;
    }

    public class ExecuteCloudScriptRequest
    {
        public string FunctionName;
        public object FunctionParameter;
    }

    public class LogStatement
    {
        public string Message;
    }

    /// <summary>
    /// The SDK's ScriptExecutionError also has a Message field, which is missing here, so
    /// CloudScripts writes its error text into the result's Logs instead.
    /// </summary>
    public class ScriptExecutionError
    {
        public string Error;
        public string StackTrace;
    }

    public class ExecuteCloudScriptResult : PlayFabResultCommon
    {
        public ScriptExecutionError Error;
        public string FunctionName;
        public object FunctionResult;
        public List<LogStatement> Logs;
    }

    public class PlayerProfileViewConstraints
    {
        public bool ShowLinkedAccounts;
    }

    public class LinkedPlatformAccountModel
    {
        public LoginIdentityProvider? Platform;
        public string Username;
    }

    public class PlayerProfileModel
    {
        public List<LinkedPlatformAccountModel> LinkedAccounts;
    }

    public class PlayerLeaderboardEntry
    {
        public string PlayFabId;
        public int Position;
        public PlayerProfileModel Profile;
        public int StatValue;
    }

    public class GetLeaderboardRequest
    {
        public int? MaxResultsCount;
        public PlayerProfileViewConstraints ProfileConstraints;
        public string StatisticName;
    }

    public class GetLeaderboardResult : PlayFabResultCommon
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }

    public class GetLeaderboardAroundPlayerRequest
    {
        public int? MaxResultsCount;
        public PlayerProfileViewConstraints ProfileConstraints;
        public string StatisticName;
    }

    public class GetLeaderboardAroundPlayerResult : PlayFabResultCommon
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }

    public class GetFriendLeaderboardRequest
    {
        public int? MaxResultsCount;
        public PlayerProfileViewConstraints ProfileConstraints;
        public string StatisticName;
    }

    public class GetPlayerStatisticsRequest
    {
    }

    public class StatisticValue
    {
        public string StatisticName;
        public int Value;
    }

    public class GetPlayerStatisticsResult : PlayFabResultCommon
    {
        public List<StatisticValue> Statistics;
    }
}
