// Stand-in for the PlayFab SDK (PlayFab): the service's data, read from the settings file
// PlayFab/playfab-state.json beside the program (title, players with their data, inventory,
// currencies, statistics and entity objects, catalogs, stores, stock-market settings). Writes change
// this copy in memory; the file is never written.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    internal class PlayFabState
    {
        public const string EntityType = "title_player_account";

        public string TitleId;
        public string LocalPlayer;
        public string CatalogVersion;
        public Dictionary<string, string> TitleData;
        public List<PlayerAccount> Players;
        public Dictionary<string, List<CatalogItem>> Catalogs;
        public Dictionary<string, List<string>> Stores;
        public StockMarketSettings StockMarket;

        public static string FilePath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "PlayFab", "playfab-state.json"); }
        }

        public static PlayFabState Load()
        {
            PlayFabState state = null;
            if (File.Exists(FilePath))
            {
                state = JsonConvert.DeserializeObject<PlayFabState>(File.ReadAllText(FilePath));
            }
            else
            {
                Debug.LogError("PlayFab stand-in: no state file at " + FilePath);
            }
            state = state ?? new PlayFabState();
            state.Complete();
            return state;
        }

        private void Complete()
        {
            TitleData = TitleData ?? new Dictionary<string, string>();
            Players = Players ?? new List<PlayerAccount>();
            Catalogs = Catalogs ?? new Dictionary<string, List<CatalogItem>>();
            Stores = Stores ?? new Dictionary<string, List<string>>();
            StockMarket = StockMarket ?? new StockMarketSettings();
            foreach (PlayerAccount player in Players)
            {
                player.Complete();
            }
        }

        public PlayerAccount FindPlayer(string playFabId)
        {
            return Players.FirstOrDefault(p => p.PlayFabId == playFabId);
        }

        public PlayerAccount FindEntity(string entityId, string entityType)
        {
            if (entityType != EntityType)
            {
                return null;
            }
            return Players.FirstOrDefault(p => p.EntityId == entityId);
        }

        public List<CatalogItem> Catalog(string catalogVersion)
        {
            List<CatalogItem> catalog;
            if (Catalogs.TryGetValue(catalogVersion ?? CatalogVersion ?? "", out catalog) && catalog != null)
            {
                return catalog;
            }
            return new List<CatalogItem>();
        }

        public CatalogItem FindCatalogItem(string catalogVersion, string itemId)
        {
            return Catalog(catalogVersion).FirstOrDefault(i => i.ItemId == itemId);
        }
    }

    internal class PlayerAccount
    {
        public string PlayFabId;
        public string EntityId;
        public string DisplayName;
        public List<string> Friends;
        public Dictionary<string, int> Statistics;
        public Dictionary<string, StoredRecord> UserData;
        public Dictionary<string, StoredRecord> ReadOnlyData;
        public List<ItemInstance> Inventory;
        public Dictionary<string, int> VirtualCurrency;
        public Dictionary<string, JToken> Objects;

        /// <summary>
        /// Kept out of the state file, so it starts at zero on every load, unlike the service,
        /// which keeps a player's data version.
        /// </summary>
        [JsonIgnore]
        public uint DataVersion;

        public void Complete()
        {
            Friends = Friends ?? new List<string>();
            Statistics = Statistics ?? new Dictionary<string, int>();
            UserData = UserData ?? new Dictionary<string, StoredRecord>();
            ReadOnlyData = ReadOnlyData ?? new Dictionary<string, StoredRecord>();
            Inventory = Inventory ?? new List<ItemInstance>();
            VirtualCurrency = VirtualCurrency ?? new Dictionary<string, int>();
            Objects = Objects ?? new Dictionary<string, JToken>();
        }

        public int Balance(string currency)
        {
            int amount;
            return VirtualCurrency.TryGetValue(currency, out amount) ? amount : 0;
        }

        public void AddCurrency(string currency, int amount)
        {
            VirtualCurrency[currency] = Balance(currency) + amount;
        }
    }

    internal class StoredRecord
    {
        public string Value;
        public UserDataPermission Permission;
    }

    internal class StockMarketSettings
    {
        public string Currency;
        public int IpoStockValue;
    }
}
