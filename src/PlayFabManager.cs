/*
 * Signs a Steam user in to PlayFab and caches what it then loads: player statistics, title data,
 * per-player data, the store catalog and shops, inventory, and battle pass definitions and
 * progress. LoginWithSteam starts the chain, and its success handler starts each loader; the
 * inventory load then triggers the battle pass work. Loaded values live in static dictionaries and
 * in a TABGStoreWrapper. Other code learns of changes by registering Actions under string keys,
 * which the loaders invoke once their data lands. Purchases run StartPurchase, PayForPurchase and
 * ConfirmPurchase in order, and real-money orders are confirmed from a Steam callback that reuses
 * the stored order id.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.AuthenticationModels;
using PlayFab.DataModels;
using PlayFab.Json;
using UnityEngine;
using Steamworks;
using Newtonsoft.Json;
using Landfall.Network;

/// <summary>
/// Every member is static, so all callers share one login session, one store wrapper, one set of
/// caches and one set of key listeners.
/// </summary>
public static class PlayFabManager
{

    /// <summary>
    /// Listeners per key, each stored as one multicast delegate. Loaders invoke them when matching
    /// data arrives: the coin currency key, the inventory key, the shop keys, player and title data
    /// keys, and statistic names.
    /// </summary>
    static Dictionary<string, Action> m_OnKeyUpdatedAction = new Dictionary<string, Action>();
    public static void ClearKeyActions()
    {
        // Swaps in a new dictionary, which drops every registered listener at once, including
        // those for keys that are still loading.
        m_OnKeyUpdatedAction = new Dictionary<string, Action>();
    }

    public static void RemoveKeyAction(string key, Action a)
    {
        if (m_OnKeyUpdatedAction.ContainsKey(key))
        {
            Debug.Log("Removing action for key: " + key);
            // Delegate subtraction removes the last matching occurrence of a. If a was the only
            // listener, the value becomes null but the key stays, which is why every invocation in
            // this class uses ?.Invoke. Removing an Action that was never added leaves the entry
            // unchanged.
            m_OnKeyUpdatedAction[key] = m_OnKeyUpdatedAction[key] - a;
        }
    }

    public static void AddKeyAction(string key, Action a)
    {
        Debug.Log("Adding action for key: " + key);
        // Delegates are combined, not deduplicated, so adding the same Action twice makes it fire
        // twice per update.
        if (m_OnKeyUpdatedAction.ContainsKey(key))
        {
            m_OnKeyUpdatedAction[key] = m_OnKeyUpdatedAction[key] + a;
        }
        else
        {
            m_OnKeyUpdatedAction.Add(key, a);
        }
    }

    /// <summary>
    /// Progress from the most recent GetBattlepassStats load. Each call overwrites it.
    /// </summary>
    private static BattlepassStats m_battlepassStats;
    /// <summary>
    /// Requests an entity token, then the entity's objects, as two nested async calls. The battle
    /// pass object is read into m_battlepassStats and compared with PhotonServerConnector's cached
    /// stats to find level-ups, whose rewards are queued as UI. The result then goes to the battle
    /// pass UI and replaces the cache. Errors in either call are only logged.
    /// </summary>
    public static void GetBattlepassStats(PlayFab.DataModels.EntityKey entityKey)
    {
        // The token response itself is not read; the call only has to succeed before GetObjects is
        // sent.
        PlayFabAuthenticationAPI.GetEntityToken(new GetEntityTokenRequest(), delegate (GetEntityTokenResponse response)
        {
            PlayFabDataAPI.GetObjects(new GetObjectsRequest() {
                Entity = entityKey
            },
                 objectsResponse =>
                 {
                     // When the player has no battle pass object yet, a fresh stats record for the
                     // current pass is created, so new players start from the record's initial
                     // values.
                     if (objectsResponse.Objects.ContainsKey(PlayfabKeys.BATTLE_PASS_ENTITY_OBJECT_KEY))
                     {
                         var objec = objectsResponse.Objects[PlayfabKeys.BATTLE_PASS_ENTITY_OBJECT_KEY];

                         // If the key exists but maps to null, m_battlepassStats keeps whatever an
                         // earlier call loaded.
                         if (objec != null)
                         {
                             // JsonUtility fills BattlepassStats fields whose names match the JSON
                             // object's fields.
                             m_battlepassStats = JsonUtility.FromJson<BattlepassStats>(objec.DataObject.ToString());
                             Debug.Log("loaded battlepass stats from playfab: " + objec.DataObject.ToString());
                         }
                     }
                     else
                     {
                         m_battlepassStats = new BattlepassStats(PlayfabKeys.TMP_BATTLE_PASS_NAME);
                     }


                     // Progress is always read for the pass named by TMP_BATTLE_PASS_NAME,
                     // whatever else the stats record holds.
                     BattlepassInstanceStats stats = m_battlepassStats.GetPass(PlayfabKeys.TMP_BATTLE_PASS_NAME);

                     //Check if level up
                     if (PhotonServerConnector.CACHED_BATTLE_PASS_STATS != null )//if cached battlepass stuff is null, this is initial call
                     {
                         // Rewards are computed only between two loads of the same pass. After a
                         // pass switch, the cache is just replaced.
                         if (stats.passName == PhotonServerConnector.CACHED_BATTLE_PASS_STATS.passName)
                         {
                             uint oldLevel = PhotonServerConnector.CACHED_BATTLE_PASS_STATS.level;
                             uint newLevel = stats.level;
                             // Example: cached level 3 and new level 5 give levelUp 2, and the
                             // loop below visits levels 4 and 5.
                             uint levelUp = newLevel - oldLevel;

                             if(levelUp > 0)
                             {
                                 // Needs the pass definition already stored by
                                 // OnGotBattlepassSuccessful; GetBattlepass fills it in parallel
                                 // during login.
                                 Battlepass pass = PlayFabManager.GetDownloadedBattlePass(stats.passName);

                                 for (uint i = oldLevel + 1; i <= newLevel; i++)
                                 {
                                     Battlepass.BattlePassLevel level = pass.GetLevel(i);
                                     // Free levels always queue their rewards. Premium levels
                                     // queue only if the player owns the pass according to the
                                     // last inventory load.
                                     if (level.free || PlayFabManager.HasPremiumBattlepass(PlayfabKeys.TMP_BATTLE_PASS_NAME))
                                     {
                                         Debug.Log(string.Format("Leveled up. Fetching rewards for level: {0}   :   {1} ", i, level.ToString()));
                                         PhotonServerConnector.Instance.EnqueRewardUI(level, i, "BATTLEPASS LEVEL UP", 4.5f);
                                     }
                                 }

                             }
                         }
                     }


                     PhotonServerConnector.UpdateBattlepassUI(stats);
                     // The cache is updated after the UI, so the next call compares against this
                     // load.
                     PhotonServerConnector.CACHED_BATTLE_PASS_STATS = stats;
                 },
                 error => Debug.LogError("Failed to get entity objects: " + error.ErrorMessage));
        }, error => Debug.LogError("Failed to get Entity token request: " + error.ErrorMessage));
    }

    /// <summary>
    /// Checks gear items, catchphrase voices and battle passes in that order and returns true on
    /// the first match. PurchaseItem uses this to refuse items the player already has. The answer
    /// depends on the last inventory load, so it can be stale until GetPlayerInventory completes.
    /// </summary>
    public static bool ValidateOwnerShipItem(string itemID)
    {
        bool hasItem = m_TABGStoreWrapper.DoesOwnItem(itemID);
        if (hasItem)
        {
            return hasItem;
        }

        hasItem = m_TABGStoreWrapper.DoesOwnCatchPhraseVoice(itemID);
        if (hasItem)
        {
            return hasItem;
        }

        hasItem = m_TABGStoreWrapper.DoesOwnBattlePass(itemID);
        if (hasItem)
        {
            return hasItem;
        }

        return false;
    }

    /// <summary>
    /// Keeps the registration from SetupSteamCallbacks referenced in a static field for the life of
    /// the session.
    /// </summary>
    static Steamworks.Callback<MicroTxnAuthorizationResponse_t> m_SteamMicroTxnResponse;

    /// <summary>
    /// PlayFab order id from the latest StartPurchase. The Steam micro-transaction callback
    /// confirms whatever id is here, so only one order at a time can be confirmed through that
    /// path.
    /// </summary>
    static string m_OrderID;
    /// <summary>
    /// Handle of the Steam auth session ticket that is currently open. It is cancelled before a new
    /// one is requested.
    /// </summary>
    static HAuthTicket m_Ticket;
    /// <summary>
    /// Returns the Steam auth session ticket as a lowercase hex string, the form sent to PlayFab's
    /// LoginWithSteam. Example: ticket bytes 0A FF become "0aff".
    /// </summary>
    static string GetSteamAuthTicket()
    {
        // 1024 bytes is the upper bound given to Steam; the array is trimmed to the real length
        // below.
        byte[] ticketBlob = new byte[1024];


        if (m_Ticket != null)
        {
            // Cancelling the previous ticket keeps repeated login attempts from leaving earlier
            // tickets active.
            SteamUser.CancelAuthTicket(m_Ticket);
        }

        uint authTicketLen;
        m_Ticket = SteamUser.GetAuthSessionTicket(ticketBlob, ticketBlob.Length, out authTicketLen);
        // Trimming keeps the unused buffer tail out of the hex string.
        Array.Resize(ref ticketBlob, (int)authTicketLen);

        StringBuilder strBuffer = new StringBuilder();

        for (int i = 0; i < ticketBlob.Length; i++)
        {
            // Each byte becomes exactly two zero-padded lowercase hex digits, so the string is
            // twice the ticket length.
            strBuffer.AppendFormat("{0:x2}", ticketBlob[i]);
        }

        return strBuffer.ToString();
    }

    /// <summary>
    /// Limit on login attempts. With the &gt; test below, 11 login requests are sent before the
    /// quit message appears.
    /// </summary>
    static readonly int _MAX_LOGIN_ATTEMPTS = 10;
    /// <summary>
    /// Counts attempts across retries, because OnSteamLoginFailure calls LoginWithSteam again.
    /// Nothing in this class resets it.
    /// </summary>
    static int _LOGIN_ATTEMPTS = 0;
    /// <summary>
    /// Starts the login. Success goes to OnSteamLoginSuccess. Failure retries right away through
    /// OnSteamLoginFailure until the attempt limit is passed, and then the player sees an error and
    /// the app quits.
    /// </summary>
    public static void LoginWithSteam()
    {
        Debug.Log("Logging LoginWithSteam");
        // The ticket is requested before the limit check, so even the refused final call cancels
        // and replaces the previous ticket.
        string steamTicket = GetSteamAuthTicket();

        // Trace: the counter starts at 0. Calls 1 through 11 see 0 through 10, pass this test and
        // increment. Call 12 sees 11 and shows the message.
        if (_LOGIN_ATTEMPTS > _MAX_LOGIN_ATTEMPTS)
        {
            // Quitting happens in the message box callback, so the app stays open until the player
            // acknowledges the error.
            GlobalCanvasSingleton.Instance.UIMessageBox.QueueMessage(ErrorMessages.FAILED_PLAYFAB_LOGIN, delegate ()
            {
                Application.Quit();
            });

            return;
        }
        _LOGIN_ATTEMPTS++;

        // Checked after the increment, so a missing title id still uses up an attempt. It throws
        // instead of retrying.
        if (string.IsNullOrEmpty(PlayFabSettings.staticSettings.TitleId))
        {
            throw new Exception("Invalid titleID!");
        }

        // CreateAccount true makes PlayFab create an account for a Steam user who has none, so
        // first-time players log in the same way.
        LoginWithSteamRequest request = new LoginWithSteamRequest
        {
            SteamTicket = steamTicket,
            CreateAccount = true
        };

        PlayFabClientAPI.LoginWithSteam(request, OnSteamLoginSuccess, OnSteamLoginFailure);
    }

    /// <summary>
    /// Runs once PlayFab accepts the Steam ticket. After registering the Steam callback and passing
    /// the account to PhotonServerConnector, it sends independent async loads that can finish in
    /// any order. Battle pass work is nested in the inventory callback because HasPremiumBattlepass
    /// reads passes owned according to that inventory.
    /// </summary>
    private static void OnSteamLoginSuccess(LoginResult result)
    {
        Debug.LogError("Login to playfab with Steam! " + result.PlayFabId);
        SetupSteamCallbacks();

        // The login's entity goes to PhotonServerConnector here. GetBattlepassStats later reads
        // PhotonServerConnector.EntityKey, so this call must come first.
        PhotonServerConnector.SetPlayfabAccountInfo(result.PlayFabId, result.EntityToken.Entity);
        // Its cloud script also reloads the inventory on success, so the inventory can be loaded
        // more than once during login.
        CheckSteamUserType();
        GetStats();
        GetTitleData();
        GetPlayerTitleData();
        ShowCatalog();
        GetPlayerInventory(delegate ()
        {
            // Premium owners run the purchase cloud script until it reports completion, then
            // reload the inventory so anything granted shows in the wrapper.
            if (HasPremiumBattlepass(PlayfabKeys.TMP_BATTLE_PASS_NAME))
            {
                CheckBattlepassPremiumItems(delegate ()
                {
                    GetPlayerInventory();
                });
            }

            // The pass definition and the progress are fetched at the same time. The level-up path
            // in GetBattlepassStats needs the downloaded definition, and it runs only once cached
            // stats exist from an earlier load.
            GetBattlepass(PlayfabKeys.TMP_BATTLE_PASS_NAME,delegate (Battlepass pass) {
               OnGotBattlepassSuccessful(pass);
            });

            GetBattlepassStats(PhotonServerConnector.EntityKey);
        });
    }

    private static void OnSteamLoginFailure(PlayFabError error)
    {
        Debug.LogError(error.GenerateErrorReport());
        // Retries with no delay on any error. The loop stops only through the attempt limit in
        // LoginWithSteam.
        LoginWithSteam();
    }

    /// <summary>
    /// Stores a downloaded pass in the wrapper under its battlepassKey, which GetBattlepass sets to
    /// the requested pass name. A later download replaces the earlier one.
    /// </summary>
    static void OnGotBattlepassSuccessful(Battlepass pass)
    {
        string key = pass.battlepassKey;

        // Removing first turns the Add below into a replace; Dictionary.Add alone would throw on
        // an existing key.
        if (m_TABGStoreWrapper.DownloadedBattlepasses.ContainsKey(key))
        {
            m_TABGStoreWrapper.DownloadedBattlepasses.Remove(key);
        }

        m_TABGStoreWrapper.DownloadedBattlepasses.Add(key, pass);
        // The pass is passed as Debug.Log's context object, since Battlepass is a
        // ScriptableObject.
        Debug.Log(string.Format("Downloaded battlepass {0} - {1}", key, pass.GetBattlepassString()), pass);
    }


    private static void SetupSteamCallbacks()
    {
        // Runs on every successful login and replaces the previous registration.
        m_SteamMicroTxnResponse = Callback<MicroTxnAuthorizationResponse_t>.Create(OnSteamMicroTransactionResponse);
    }

    /// <summary>
    /// Runs when Steam reports the player's answer in the purchase overlay for a real-money order.
    /// m_bAuthorized is only logged. The PlayFab order in m_OrderID is confirmed in either case,
    /// and the outcome comes from PlayFab's reply.
    /// </summary>
    private static void OnSteamMicroTransactionResponse(MicroTxnAuthorizationResponse_t param)
    {
        // Clearing the cached callback means OnConfirmPurchase and OnConfirmPurchaseError invoke
        // no callback for orders confirmed through this path.
        m_cachedPurchageCallback = null;
        // Steam's order id is only logged. PlayFab's own order id is the one confirmed.
        var scalarValue = (ulong)param.m_ulOrderID;
        Debug.Log("OnSteamMicroTransactionResponse isOK? " + param.m_bAuthorized.ToString()
            + " STEAM Order ID: " + scalarValue.ToString()
            + " PLAYFAB ORDERID: " + m_OrderID);

        ConfirmPurchaseRequest request = new ConfirmPurchaseRequest
        {
            OrderId = m_OrderID
        };

        PlayFabClientAPI.ConfirmPurchase(request, OnConfirmPurchase, OnConfirmPurchaseError);
    }

    /// <summary>
    /// Wraps ExecuteCloudScript. The PlayFab SDK serializes the parameter object, often an
    /// anonymous type here, as the function's argument.
    /// </summary>
    public static void RunCloudScript(string functionName, object parameter, Action<ExecuteCloudScriptResult> onSuccess, Action<PlayFabError> onError)
    {
        var cloudScriptRequest = new ExecuteCloudScriptRequest
        {
            FunctionName = functionName,
            FunctionParameter = parameter
        };

        
        PlayFabClientAPI.ExecuteCloudScript(cloudScriptRequest, onSuccess, onError);
    }

    /// <summary>
    /// Sends the Steam ID to the handlePlayerTypeRewards cloud script and prints the script's log
    /// lines. It then reloads the inventory so any change shows in the wrapper. Errors are only
    /// logged.
    /// </summary>
    public static void CheckSteamUserType()
    {
        RunCloudScript("handlePlayerTypeRewards", new { CallCode = Steamworks.SteamUser.GetSteamID().ToString() }, delegate (ExecuteCloudScriptResult result) {
            Debug.Log(result.FunctionName + " Logs: ");

            foreach (LogStatement logs in result.Logs)
            {
                Debug.Log(logs.Message);
            }
            GetPlayerInventory();
        }, delegate(PlayFabError error) {
            Debug.Log(error.GenerateErrorReport());
        });
    }

    /// <summary>
    /// Runs the battle pass purchase cloud script and reads its result as an integer. A result of 1
    /// runs the script again; any other integer invokes onComplete. If the result is not an integer
    /// or the call fails, onComplete is not invoked, because no error handler is passed.
    /// </summary>
    public static void CheckBattlepassPremiumItems(Action onComplete )
    {
        RunCloudScript(PlayfabKeys.ON_BATTLE_PASS_PURCHASE_CLOUDSCRIPT, new { PassName = PlayfabKeys.TMP_BATTLE_PASS_NAME }, delegate(ExecuteCloudScriptResult scriptResult) {

            int response;
            if (int.TryParse(scriptResult.FunctionResult.ToString(), out response))
            {
                if (response == 1)
                {
                    // Example: results 1, 1, 0 mean three script runs and then one onComplete.
                    CheckBattlepassPremiumItems(onComplete);
                }
                else
                {
                    onComplete?.Invoke();
                }
            }
        }, null);
    }

    public static void GetLeaderboard(string statName, Action<GetLeaderboardResult> onResult, Action<PlayFabError> onError)
    {
        // Returns at most the top 10 entries of the named statistic.
        PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest()
        {
            MaxResultsCount = 10,
            StatisticName = statName

            
        }, onResult, onError);
    }

    public static List<CatalogItem> GetThriftShopItems()
    {
        return m_TABGStoreWrapper.ThriftShopItems;
    }

    public static List<CatalogItem> GetWeeklyShopItems()
    {
        return m_TABGStoreWrapper.WeeklyShopItems;
    }

    public static List<CatalogItem> GetMoneyCoinPacks()
    {
        return m_TABGStoreWrapper.MoneyCoinPacks;
    }

    /// <summary>
    /// Returns 0 when no wrapper exists, the same as a player with no coins.
    /// </summary>
    public static int GetPlayerMoneyCoins()
    {
        if (m_TABGStoreWrapper == null)
        {
            return 0;
        }

        return  m_TABGStoreWrapper.MoneyCoins;
    }

    /// <summary>
    /// Default free voices come first, then owned ones. A voice that is both free and owned appears
    /// twice.
    /// </summary>
    public static List<string> GetPlayerOwnedCatchphraseVoices()
    {
        List<string> catchphraseVoices = new List<string>();

        catchphraseVoices.AddRange(CatchPhraseBank.GetDefaultFreeVoices());

        if(m_TABGStoreWrapper == null)
        {
            return catchphraseVoices;
        }

        catchphraseVoices.AddRange(m_TABGStoreWrapper.OwnedCatchPhraseVoices);

        return catchphraseVoices;
    }

    /// <summary>
    /// Null until GetBattlepass has downloaded this pass.
    /// </summary>
    public static Battlepass GetDownloadedBattlePass(string battlepassName)
    {
        if (m_TABGStoreWrapper.DownloadedBattlepasses.ContainsKey(battlepassName))
        {
            return m_TABGStoreWrapper.DownloadedBattlepasses[battlepassName];
        }

        return null;
    }

    public static List<GearDataEntry> GetPlayerOwnedItems(Gear.GearType gType)
    {
        if(m_TABGStoreWrapper == null)
        {
            return new List<GearDataEntry>();

        }
        return m_TABGStoreWrapper.GetGearByType(gType);
    }

    /// <summary>
    /// Loads a pass definition from the title data key passName + "_ITEMS" and parses it into a
    /// Battlepass. Levels are separated by '|'. Each level starts with 'F' for free, and any other
    /// character means premium. The rest of the level holds items separated by '&amp;', each given
    /// to the Battlepass.Item constructor. On error, onDownloadComplete is not invoked.
    /// </summary>
    public static void GetBattlepass(string passName, Action<Battlepass> onDownloadComplete)
    {
        var req = new GetTitleDataRequest()
        {
            Keys = new List<string>()
            {
                passName + "_ITEMS"
            }
        };



        // Here GetBattlepass(result) takes a GetTitleDataResult, so it resolves to the local
        // function below and not to this method.
        PlayFabClientAPI.GetTitleData(req, result => onDownloadComplete?.Invoke(GetBattlepass(result)), error => Debug.LogError($"[battle pass data] Failed to retrieve battle pass title data {passName}: " + error.ErrorMessage));

        // Local function that captures passName, which is used both as the stored key and to find
        // the data entry.
        Battlepass GetBattlepass(PlayFab.ClientModels.GetTitleDataResult tileDataResult)
        {
            // Unity ScriptableObjects have to be created through CreateInstance, not with new.
            Battlepass pass = ScriptableObject.CreateInstance<Battlepass>();

            pass.battlepassKey = passName;
            List<Battlepass.BattlePassLevel> _levels = new List<Battlepass.BattlePassLevel>();

            string jsonString = tileDataResult.Data[passName + "_ITEMS"];
            Debug.Log("[battle pass data] Got battle pass data: " + jsonString);
            // Example: "FA&B|PC" gives two levels: the first is free with items "A" and "B", the
            // second is premium with item "C".
            string[] jsonStrings = jsonString.Split('|');
            for (int i = 0; i < jsonStrings.Length; i++)
            {
                Battlepass.BattlePassLevel _level = new Battlepass.BattlePassLevel();

                List<Battlepass.Item> items = new List<Battlepass.Item>();

                string full = jsonStrings[i];
                char FreeOrPayChar = full[0];
                string jsonStringRemoveChar = full.Remove(0, 1);
                // Only an uppercase 'F' marks a free level; any other first character makes the
                // level premium.
                bool amtemp = FreeOrPayChar == 'F';

                _level.free = amtemp;

                string[] itemStrings = jsonStringRemoveChar.Split('&');

                for (int itemIndex = 0; itemIndex < itemStrings.Length; itemIndex++)
                {
                    Battlepass.Item item = new Battlepass.Item(itemStrings[itemIndex]);

                    items.Add(item);
                }

                _level.Items = items.ToArray();
                _levels.Add(_level);
            }

            pass.Levels = _levels.ToArray();

            return pass;
        }
    }

    /// <summary>
    /// Reads passes taken from BATTLE_PASS inventory items, so it is false until an inventory load
    /// has recorded the pass.
    /// </summary>
    public static bool HasPremiumBattlepass(string passName)
    {
        return m_TABGStoreWrapper.OwnedBattlepasses.Contains(passName);
    }

    
    /// <summary>
    /// onComplete runs only after the inventory has been applied to the wrapper. It is not called
    /// on error.
    /// </summary>
    public static void GetPlayerInventory(Action onComplete = null)
    {
        PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(),
            result => 
            {
                OnPlayerGetInventory(result);
                onComplete?.Invoke();
                    
            }, OnPlayerGetInventoryError);
    }

    private static void OnPlayerGetInventoryError(PlayFabError obj)
    {
        Debug.Log("There was an error loading player inventory data " + obj.ErrorMessage);
    }

    /// <summary>
    /// Applies an inventory result to the wrapper. It sets the coin balance (0 when the currency
    /// key is absent) and records each item by ItemClass. It makes sure the standard music and
    /// parrot are owned, then fires the coin and inventory listeners. The method only adds: items
    /// missing from a later inventory stay in the wrapper.
    /// </summary>
    private static void OnPlayerGetInventory(GetUserInventoryResult obj)
    {
        int moneyCoins = 0;
        if (obj.VirtualCurrency.ContainsKey(PlayfabKeys.MONEYCOINS_CURRENCY_KEY))
        {
             moneyCoins = obj.VirtualCurrency[PlayfabKeys.MONEYCOINS_CURRENCY_KEY];
        }
        else
        {
            Debug.LogError("Player have no money coin value");
        }
        // The balance is set before any listener fires, so coin listeners read the new value.
        m_TABGStoreWrapper.SetMoneyCoins(moneyCoins);
        GearDatabase gearDatabase = GearDatabase.Instance;
        var catchphraseDB = CatchPhraseBank.Instance;
        Debug.Log("GetUserInventory SUCCESS: ");
        foreach (var item in obj.Inventory)
        {
            // Item classes not listed here are ignored.
            switch (item.ItemClass)
            {
                case "Clothing":
                    {
                        // A clothing item the gear database cannot map is skipped; break leaves
                        // the switch.
                        if (!gearDatabase.TryGetGearItemFromItemInstance(item, out GearDataEntry gearItem))
                        {
                            break;
                        }

                        m_TABGStoreWrapper.AddOwnedGearItem(item.ItemId, gearItem);
                    }
                    break;
                case "CatchPhraseVoice":
                    {
                        m_TABGStoreWrapper.AddOwnedCatchPhraseVoice(item.ItemId);
                    }
                    break;
                case "Parrot":
                    {
                        m_TABGStoreWrapper.AddOwnedEquipable(item.ItemId, EquipableType.Parrot);
                    }
                    break;
                case "Music":
                    {
                        m_TABGStoreWrapper.AddOwnedEquipable(item.ItemId, EquipableType.Music);
                    }
                    break;
                case "BATTLE_PASS":
                        {
                            m_TABGStoreWrapper.AddOwnedBattlepass(item.ItemId);
                        }
                        break;


            }
        }

        //We need to add the standard music
        if (!m_TABGStoreWrapper.OwnedEquipableItems[EquipableType.Music].ContainsKey(PlayfabKeys.STANDARD_MUSIC))
        {
            // Standard items are added even though the PlayFab inventory lacks them, so one music
            // and one parrot are always equippable. The ContainsKey guard is needed because Add
            // throws on a repeated key when the inventory reloads.
            m_TABGStoreWrapper.OwnedEquipableItems[EquipableType.Music].Add(PlayfabKeys.STANDARD_MUSIC, EquipableDatabase.GetItem(PlayfabKeys.STANDARD_MUSIC, EquipableType.Music));
        }

        //We need to add the standard parrot
        if (!m_TABGStoreWrapper.OwnedEquipableItems[EquipableType.Parrot].ContainsKey(PlayfabKeys.STANDARD_PARROT))
        {
            m_TABGStoreWrapper.OwnedEquipableItems[EquipableType.Parrot].Add(PlayfabKeys.STANDARD_PARROT, EquipableDatabase.GetItem(PlayfabKeys.STANDARD_PARROT, EquipableType.Parrot));
        }


        // Coin listeners fire before inventory listeners.
        if (m_OnKeyUpdatedAction.ContainsKey(PlayfabKeys.MONEYCOINS_CURRENCY_KEY))
        {
            m_OnKeyUpdatedAction[PlayfabKeys.MONEYCOINS_CURRENCY_KEY]?.Invoke();
        }

        if (m_OnKeyUpdatedAction.ContainsKey(PlayfabKeys.PLAYER_INVENTORY_GOT_KEY))
        {
            m_OnKeyUpdatedAction[PlayfabKeys.PLAYER_INVENTORY_GOT_KEY]?.Invoke();
        }
    }

    /// <summary>
    /// Loads the store catalog. Its handler builds the id lookup and then calls GetShops, because
    /// the shop handlers resolve store items through that lookup.
    /// </summary>
    public static void ShowCatalog()
    {
        PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest { CatalogVersion = PlayfabKeys.LANDFALL_CATALOG_KEY }, OnCatalogRecieved, OnGetCatalogError);
        Debug.Log("kimo is very handsome mvh everyone");
    }

    private static void OnGetCatalogError(PlayFabError obj)
    {
        Debug.LogError("There was an error while retrieving catalog " + obj.ErrorMessage);
    }

    private static void OnStoreRecievedError(PlayFabError obj)
    {
        Debug.Log("StoreRecievedError: " + obj.ErrorMessage);
    }

    /// <summary>
    /// Maps each featured store entry to its catalog item by id. An entry missing from the catalog
    /// adds null to the list.
    /// </summary>
    private static void OnFeauturedShopRecieved(GetStoreItemsResult obj)
    {
        List<StoreItem> storeItems = obj.Store;
        List<CatalogItem> catalogItems = new List<CatalogItem>();
        foreach (StoreItem item in storeItems)
        {
            CatalogItem citem = GetCatalogItemFromStoreID(item.ItemId);
            catalogItems.Add(citem);
        }

        m_TABGStoreWrapper.AddFeauturedShopItems(catalogItems);

        if (m_OnKeyUpdatedAction.ContainsKey(PlayfabKeys.FEATUREDSHOP_GOTTEN_KEY))
        {
            m_OnKeyUpdatedAction[PlayfabKeys.FEATUREDSHOP_GOTTEN_KEY]?.Invoke();
        }
    }

    private static void OnThriftShopRecieved(GetStoreItemsResult obj)
    {
        List<StoreItem> storeItems = obj.Store;
        List<CatalogItem> catalogItems = new List<CatalogItem>();
        foreach (StoreItem item in storeItems)
        {
            CatalogItem citem = GetCatalogItemFromStoreID(item.ItemId);
            catalogItems.Add(citem);
        }

        Debug.Log("Adding: " + catalogItems.Count + " Items to the thrift Store");
        m_TABGStoreWrapper.AddThriftShopItems(catalogItems);

        if (m_OnKeyUpdatedAction.ContainsKey(PlayfabKeys.THRIFTSHOP_GOTTEN_KEY))
        {
            m_OnKeyUpdatedAction[PlayfabKeys.THRIFTSHOP_GOTTEN_KEY]?.Invoke();
        }
    }

    /// <summary>
    /// Rebuilds the id lookup from scratch on each catalog load. Dictionary.Add throws if two
    /// catalog items share an ItemId.
    /// </summary>
    private static void OnCatalogRecieved(GetCatalogItemsResult obj)
    {
        m_ItemsDicInShop = new Dictionary<string, CatalogItem>();
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(string.Format("Playfab catalog retrieved: {0} Items", obj.Catalog.Count));
            builder.AppendLine("");
            foreach (CatalogItem item in obj.Catalog)
            {
                builder.AppendLine("Item:\t" + item.DisplayName);
                m_ItemsDicInShop.Add(item.ItemId, item);
            }

            Debug.Log(builder.ToString());
        }
        m_ItemsInShop = obj.Catalog;


        // Coin packs are the catalog items whose ItemClass equals the money coin class key.
        m_TABGStoreWrapper.AddMoneyPacks(obj.Catalog.Where(item => item.ItemClass == PlayfabKeys.MONEYCOINS_PLAYFAB_CLASS_KEY).ToList());

        // Shops are requested only after the lookup they rely on exists.
        GetShops();
    }

    public static void GetShops()
    {
        string thriftShopId = PlayfabKeys.THRIFTSHOP_PLAYFAB_STORE_ID_KEY;
        string featuredStoreId = PlayfabKeys.FEATURED_PLAYFAB_STORE_ID_KEY;

        // The two store requests are independent, so the thrift and featured handlers can finish
        // in either order.
        PlayFabClientAPI.GetStoreItems(new GetStoreItemsRequest { StoreId = thriftShopId, CatalogVersion = PlayfabKeys.LANDFALL_CATALOG_KEY }, OnThriftShopRecieved, OnStoreRecievedError);
        PlayFabClientAPI.GetStoreItems(new GetStoreItemsRequest { StoreId = featuredStoreId, CatalogVersion = PlayfabKeys.LANDFALL_CATALOG_KEY }, OnFeauturedShopRecieved, OnStoreRecievedError);

    }

   




    /// <summary>
    /// Statistic values by enum. OnGetStats replaces the whole dictionary.
    /// </summary>
    static Dictionary<PlayFabStats, int> m_CurrentStats = new Dictionary<PlayFabStats, int>();
    /// <summary>
    /// Local copy of the player's own data. It is written by SetLocalPlayerTitleData and
    /// OnPlayerTitleData and read by GetPlayerTitleData.
    /// </summary>
    static Dictionary<string, string> m_CurrentPlayerTitleData = new Dictionary<string, string>();
    /// <summary>
    /// Title-wide data written by AddTitleData and GetIpData. AddTitleData compares against it to
    /// detect changes.
    /// </summary>
    static Dictionary<string, string> m_CurrentTitleData = new Dictionary<string, string>();
    static List<CatalogItem> m_ItemsInShop;
    /// <summary>
    /// Catalog lookup by ItemId. It is null until the first catalog load.
    /// </summary>
    static Dictionary<string, CatalogItem> m_ItemsDicInShop;
    /// <summary>
    /// Created with a balance of 0 when the class is initialised, so the getters work before login.
    /// </summary>
    static TABGStoreWrapper m_TABGStoreWrapper = new TABGStoreWrapper(0);
    /// <summary>
    /// Returns null for ids not in the catalog. It expects the catalog to have loaded, since the
    /// lookup is null before that.
    /// </summary>
    public static CatalogItem GetCatalogItemFromStoreID(string id)
    {
        if (m_ItemsDicInShop.ContainsKey(id))
        {
            return m_ItemsDicInShop[id];
        }

        return null;
    }

    /// <summary>
    /// Callback of the purchase in progress. Each PurchaseItem call overwrites it, so only the
    /// latest caller hears the result.
    /// </summary>
    static Action<bool, string> m_cachedPurchageCallback;
    /// <summary>
    /// Ids of purchases in progress. Every completion or error clears the whole list, not just one
    /// entry.
    /// </summary>
    public static List<string> CurrentlyTryingToBuy = new List<string>();
    /// <summary>
    /// Starts far in the past so the first coin pack purchase is never on cooldown.
    /// </summary>
    static float lastTriedBuying = -1000;
    /// <summary>
    /// Starts a purchase of one unit of itemID from the catalog. Owned items are refused through
    /// the callback. Coin packs have an 8-second cooldown. The order then moves through
    /// OnPurchaseItem, OnPayForPurchase and confirmation, and the cached callback reports the
    /// result.
    /// </summary>
    public static void PurchaseItem(string itemID, Action<bool, string> callback = null)
    {
        if (ValidateOwnerShipItem(itemID))
        {
            callback?.Invoke(false, "Already Owned");
            Debug.LogError("No purchase DOes already own item");
            return;
        }

        // Only ids containing "MC_PACK" are throttled, and the refusal returns without invoking
        // the callback. lastTriedBuying is stamped for every purchase that passes these checks, so
        // any purchase starts the coin pack cooldown. Example: a purchase at 100 s blocks a coin
        // pack at 105 s, but 108 s passes because 108 < 108 is false.
        if (Time.realtimeSinceStartup < lastTriedBuying + 8)
            if (itemID.Contains("MC_PACK"))
            {
                Debug.LogError("Trying to buy Money Coins when on cooldown");
                return;
            }



        // Stored before the request goes out, so the async handlers find it.
        m_cachedPurchageCallback = callback;

        Debug.Log("Purchasing item in shop: " + itemID);
        ItemPurchaseRequest itemPurchaseOrder = new ItemPurchaseRequest
        {
            Annotation = "Bought From In Game Store",
            ItemId = itemID,
            Quantity = 1
        };


        // Plays an FMOD one-shot event when a coin pack purchase starts.
        if (itemID.Contains("MC_PACK"))
        {
            FMODUnity.RuntimeManager.PlayOneShot("{d3a24043-ede2-4f3a-9184-5520dc2d05ce}");
        }

        //Let's buy

        lastTriedBuying = Time.realtimeSinceStartup;

        CurrentlyTryingToBuy.Add(itemID);

            PlayFabClientAPI.StartPurchase(new StartPurchaseRequest { Items = new List<ItemPurchaseRequest>() { itemPurchaseOrder }, CatalogVersion = PlayfabKeys.LANDFALL_CATALOG_KEY }, OnPurchaseItem, OnPurchaseItemError);
    }

    /// <summary>
    /// The battle pass is bought through the normal flow, using its name as the item id.
    /// </summary>
    public static void TryBuyBattlePass(Action<bool, string> callback = null)
    {
        PurchaseItem(PlayfabKeys.TMP_BATTLE_PASS_NAME, callback);
    }


    private static void OnPurchaseItemError(PlayFabError obj)
    {
        // A StartPurchase failure clears the pending list but does not invoke the cached callback.
        CurrentlyTryingToBuy.Clear();
        Debug.LogError("Error while purchasing item: " + obj.ErrorMessage);
    }

    /// <summary>
    /// Chooses how to pay for a started order. The first option whose provider name equals the
    /// literal below wins and ends the search; otherwise the last Steam option is used. The order
    /// id is stored before that check so the Steam callback can confirm it. If no option matches,
    /// the callback is not invoked and the pending list is left as it is.
    /// </summary>
    private static void OnPurchaseItem(StartPurchaseResult obj)
    {
        // Contents[0] is the single item requested by PurchaseItem.
        Debug.Log("Started purchasing item: " + obj.Contents[0].DisplayName + " Order ID: " + obj.OrderId);

        PaymentOption paymentOption = null;
        for (int i = 0; i < obj.PaymentOptions.Count; i++)
        {
            Debug.Log("Payment options: " + obj.PaymentOptions[i].ProviderName);
            if (obj.PaymentOptions[i].ProviderName == "TitleYOUR_TITLE_ID")//first prefer money coins
            {
                paymentOption = obj.PaymentOptions[i];
                break;
            }

            // A Steam option is only recorded. The loop goes on, so a preferred option later in
            // the list still wins.
            if (obj.PaymentOptions[i].ProviderName == "Steam")
            {
                paymentOption = obj.PaymentOptions[i];
            }
        }

        m_OrderID = obj.OrderId;
        if (paymentOption == null)
        {
            Debug.LogError("No viable payment option found for: " + obj.Contents[0].DisplayName);
            return;
        }

        PayForPurchaseRequest payPurchase = new PayForPurchaseRequest()
        {
            OrderId = m_OrderID,
            ProviderName = paymentOption.ProviderName,
            Currency = paymentOption.Currency
        };
        // The provider and currency come from the chosen option, so coin purchases and Steam
        // purchases go through the same PayForPurchase call.
        PlayFabClientAPI.PayForPurchase(payPurchase, OnPayForPurchase, OnPayForPurchaseError);
    }

    private static void OnPayForPurchaseError(PlayFabError obj)
    {
        CurrentlyTryingToBuy.Clear();
        m_cachedPurchageCallback?.Invoke(false,
            "failed to purchase " + obj.ErrorMessage);
        Debug.LogError("Error while paying for item: " + obj.ErrorMessage);
    }

    private static void OnPayForPurchase(PayForPurchaseResult obj)
    {
        // Real-money orders stop here while Steam shows its overlay. Confirmation comes later from
        // OnSteamMicroTransactionResponse. Other currencies are confirmed right away below.
        if (obj.PurchaseCurrency == PlayfabKeys.REAL_MONEY_KEY)
        {
            Debug.Log("Steam Overlay should be here now? : " + obj.PurchaseConfirmationPageURL);
            return;
        }

        Debug.Log("OnPayForPurchase: " + obj.OrderId + " : " + obj.Status);

        ConfirmPurchaseRequest request = new ConfirmPurchaseRequest
        {
            OrderId = obj.OrderId
        };

        PlayFabClientAPI.ConfirmPurchase(request, OnConfirmPurchase, OnConfirmPurchaseError);
    }

    /// <summary>
    /// On success it logs the first item, clears the pending list and reports success. It then
    /// reloads the inventory so the wrapper, ownership checks and coin listeners reflect the
    /// purchase.
    /// </summary>
    private static void OnConfirmPurchase(ConfirmPurchaseResult obj)
    {
        Debug.Log("Purchased the item: " + obj.Items[0].DisplayName + " On: " + obj.PurchaseDate.ToShortTimeString());
        CurrentlyTryingToBuy.Clear();
        m_cachedPurchageCallback?.Invoke(true, "SUCESSFULLY PURCHASED");



        GetPlayerInventory();
    }
    private static void OnConfirmPurchaseError(PlayFabError obj)
    {
        CurrentlyTryingToBuy.Clear();
        m_cachedPurchageCallback?.Invoke(false,
            "failed to purchase " + obj.ErrorMessage);
        Debug.LogError("There was an error confirming the purchase: " + obj.ErrorMessage);
    }


    /// <summary>
    /// Colour index from the player's data. A missing or empty value gives 0, and a non-numeric
    /// value makes int.Parse throw.
    /// </summary>
    public static int GetCurrentColour()
    {
        var data = GetPlayerTitleData(PlayfabKeys.COLOUR_KEY);
        if (string.IsNullOrEmpty(data))
        {
            data = "0";
        }
        return int.Parse(data);
    }


    /// <summary>
    /// Changes only the local cache; nothing goes to PlayFab. SetPlayerTitleData writes both.
    /// </summary>
    public static void SetLocalPlayerTitleData(string key, string value)
    {
        SetLocalPlayerTitleData(new Dictionary<string, string>() { { key, value } });
    }
    /// <summary>
    /// Inserts or overwrites each pair in the local cache.
    /// </summary>
    public static void SetLocalPlayerTitleData(Dictionary<string, string> data)
    {

        foreach (KeyValuePair<string, string> kv in data)
        {

            if (!m_CurrentPlayerTitleData.ContainsKey(kv.Key))
            {
                m_CurrentPlayerTitleData.Add(kv.Key, kv.Value);
            }
            else
            {
                m_CurrentPlayerTitleData[kv.Key] = kv.Value;
            }

            Debug.Log("Attempting player title data " + kv.Key + " : " + kv.Value);
        }

    }

    public static void SetPlayerTitleData(string key, string value)
    {
        SetPlayerTitleData(new Dictionary<string, string> { { key, value} });
    }

    /// <summary>
    /// Writes the local cache first and then sends the data to PlayFab, so the cache holds the new
    /// value even if the request fails. Public permission lets other clients read these keys with
    /// GetUserData and a PlayFabId, as GetEquipablesForPlayer and GetCatchphraseForPlayer do.
    /// </summary>
    public static void SetPlayerTitleData(Dictionary<string, string> data)
    {
        Dictionary<string, string> playerData = data;

        SetLocalPlayerTitleData(playerData);

        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest()
        {
            Data = playerData,
            Permission = UserDataPermission.Public,
            
        },
        result => Debug.Log("Updated PlayerData! " + result.ToJson()),
        error => Debug.Log("There was an error updating PlayerData! " + error.ErrorMessage));
    }

    /// <summary>
    /// Requests seven keys. PLAYER_TYPE_KEY is not among them, so OnPlayerTitleData only finds it
    /// when called from the read-only request below.
    /// </summary>
    private static void GetPlayerTitleData()
    {
        PlayFabClientAPI.GetUserData(new GetUserDataRequest()
        {
            Keys = new List<string>()
            {
                PlayfabKeys.GEAR_KEY,
                PlayfabKeys.COLOUR_KEY,
                PlayfabKeys.OWNED_STOCK_KEY,
                PlayfabKeys.EQUIPED_PARROT_KEY,
                PlayfabKeys.EQUIPED_DRIP_KEY,
                PlayfabKeys.EQUIPED_CATCHPHRASE_KEY,
                PlayfabKeys.EQUIPED_MUSIC_KEY
            }
        }, OnPlayerTitleData, OnPlayerTitleDataError);
    }

    /// <summary>
    /// Reads read-only user data through the same handler as the editable data, so both fill the
    /// same cache.
    /// </summary>
    private static void GetPlayerTitleReadOnlyData()
    {
        PlayFabClientAPI.GetUserReadOnlyData(new GetUserDataRequest()
        {
            Keys = new List<string>()
            {
                PlayfabKeys.GEAR_KEY,
                PlayfabKeys.COLOUR_KEY,
                PlayfabKeys.OWNED_STOCK_KEY,
                PlayfabKeys.PLAYER_TYPE_KEY
            }
        }, OnPlayerTitleData, OnPlayerTitleDataError);
    }

    private static void OnPlayerTitleDataError(PlayFabError obj)
    {
        Debug.Log("There was an error loading player title data");
    }

    /// <summary>
    /// Copies each key in the response into the local cache and fires its listener. For each of the
    /// four equipped keys that is missing from both the response and the cache, it writes the
    /// default to PlayFab through SendTitleData and fires the listener.
    /// </summary>
    private static void OnPlayerTitleData(GetUserDataResult obj)
    {
        Debug.Log("Loaded player Title data");
        Dictionary<string, UserDataRecord> titleData = obj.Data;

        bool attemptToAddTitleData(string key)
        {
            if (titleData.ContainsKey(key))
            {
                if (m_CurrentPlayerTitleData.ContainsKey(key))
                {
                    m_CurrentPlayerTitleData[key] = titleData[key].Value;
                }
                else
                {
                    m_CurrentPlayerTitleData.Add(key, titleData[key].Value);
                }
                Debug.Log("Downloaded player title data: " + key + " - " + m_CurrentPlayerTitleData[key]);

                if (m_OnKeyUpdatedAction.ContainsKey(key))
                {
                    m_OnKeyUpdatedAction[key]?.Invoke();
                }

                return true;
            }

            return false;
        }

        attemptToAddTitleData(PlayfabKeys.COLOUR_KEY);
        attemptToAddTitleData(PlayfabKeys.GEAR_KEY);
        attemptToAddTitleData(PlayfabKeys.OWNED_STOCK_KEY);
        attemptToAddTitleData(PlayfabKeys.PLAYER_TYPE_KEY);

        // These flags record which equipped keys came back, for the default checks below.
        bool parrotData = attemptToAddTitleData(PlayfabKeys.EQUIPED_PARROT_KEY);
        bool dripData = attemptToAddTitleData(PlayfabKeys.EQUIPED_DRIP_KEY);
        bool catchphraseData = attemptToAddTitleData(PlayfabKeys.EQUIPED_CATCHPHRASE_KEY);
        bool musicData = attemptToAddTitleData(PlayfabKeys.EQUIPED_MUSIC_KEY);

        //Validate the data
        if (!parrotData && !m_CurrentPlayerTitleData.ContainsKey(PlayfabKeys.EQUIPED_PARROT_KEY))
        {
            Debug.Log("Failed to get parrot data");
            Debug.Log("Setting default parrot value because no parrot data got");
            // SendTitleData finds nothing cached, so it stores the default locally and sends it to
            // PlayFab before the listener reads it.
            SendTitleData(PlayfabKeys.EQUIPED_PARROT_KEY, PlayfabKeys.STANDARD_PARROT);
            if (m_OnKeyUpdatedAction.TryGetValue(PlayfabKeys.EQUIPED_PARROT_KEY, out Action parrotAction)) parrotAction?.Invoke();
        }

        if (!dripData && !m_CurrentPlayerTitleData.ContainsKey(PlayfabKeys.EQUIPED_DRIP_KEY))
        {
            Debug.Log("Failed to get drip data");
            SendTitleData(PlayfabKeys.EQUIPED_DRIP_KEY, PlayfabKeys.STANDARD_DRIP);
            if (m_OnKeyUpdatedAction.TryGetValue(PlayfabKeys.EQUIPED_DRIP_KEY, out Action dripAction)) dripAction?.Invoke();
        }

        if (!catchphraseData && !m_CurrentPlayerTitleData.ContainsKey(PlayfabKeys.EQUIPED_CATCHPHRASE_KEY))
        {
            Debug.Log("Failed to get catchphrase data");
            SendTitleData(PlayfabKeys.EQUIPED_CATCHPHRASE_KEY, PlayfabKeys.STANDARD_CATCHPHRASE);
            if (m_OnKeyUpdatedAction.TryGetValue(PlayfabKeys.EQUIPED_CATCHPHRASE_KEY, out Action catchphraseAction)) catchphraseAction?.Invoke();
        }

        if (!musicData && !m_CurrentPlayerTitleData.ContainsKey(PlayfabKeys.EQUIPED_MUSIC_KEY))
        {
            Debug.Log("Failed to get music data");
            SendTitleData(PlayfabKeys.EQUIPED_MUSIC_KEY, PlayfabKeys.STANDARD_MUSIC);
            if (m_OnKeyUpdatedAction.TryGetValue(PlayfabKeys.EQUIPED_MUSIC_KEY, out Action musicAction)) musicAction?.Invoke();
        }
    }

    /// <summary>
    /// Null for keys never loaded or set.
    /// </summary>
    public static string GetPlayerTitleData(string key)
    {
        if (!m_CurrentPlayerTitleData.ContainsKey(key))
        {
            return null;
        }

        return m_CurrentPlayerTitleData[key];
    }

    public static string GetTitleDataKey(string key)
    {
        if (!m_CurrentTitleData.ContainsKey(key))
        {
            return null;
        }

        return m_CurrentTitleData[key];
    }

    /// <summary>
    /// Fetches only IP_REFRESH. Unlike the AddTitleData path in GetTitleData, it fires the listener
    /// on every success, even when the value is unchanged.
    /// </summary>
    public static void GetIpData()
    {
        GetTitleDataRequest request = new GetTitleDataRequest();
        request.Keys = new List<string>
        {
            PlayfabKeys.IP_REFRESH
        };

        PlayFabClientAPI.GetTitleData(request, result =>
        {
            if (result.Data == null || !result.Data.ContainsKey(PlayfabKeys.IP_REFRESH))
            {
                Debug.Log("No IP_REFRESH");
                return;
            }

            string key = result.Data[PlayfabKeys.IP_REFRESH];
            
            Debug.Log("IP_REFRESH: " + key);

            if (m_CurrentTitleData.ContainsKey(PlayfabKeys.IP_REFRESH))
            {
                m_CurrentTitleData[PlayfabKeys.IP_REFRESH] = key;
            }
            else
            {
                m_CurrentTitleData.Add(PlayfabKeys.IP_REFRESH, key);
            }

            if (m_OnKeyUpdatedAction.ContainsKey(PlayfabKeys.IP_REFRESH))
            {
                m_OnKeyUpdatedAction[PlayfabKeys.IP_REFRESH]?.Invoke();
            }

        },error =>
        {
            Debug.Log("Got error getting titleData:");
            Debug.Log(error.GenerateErrorReport());
        });

    }

    /// <summary>
    /// Fetches the thrift shop's next timestamp. The listener fires only when the value changed; an
    /// unchanged value calls OnNoTimeStamp. If the key is missing or the request fails, neither
    /// runs.
    /// </summary>
    public static void GetThriftShopTimeStampTitleData(Action OnNoTimeStamp = null)
    {
        GetTitleDataRequest request = new GetTitleDataRequest();
        request.Keys = new List<string>
        {
            PlayfabKeys.THRIFT_SHOP_NEXT_TIME_STAMP_KEY
        };

        PlayFabClientAPI.GetTitleData(request, result =>
        {
            if (result.Data == null || !result.Data.ContainsKey(PlayfabKeys.THRIFT_SHOP_NEXT_TIME_STAMP_KEY))
            {
                Debug.LogError("No TIMESTAMP ON PLAYFAB!!");
                return;
            }

            string key = result.Data[PlayfabKeys.THRIFT_SHOP_NEXT_TIME_STAMP_KEY];
            Debug.LogError("TIMESTAMP RECIEVED: " + key);
            // Example: two fetches returning the same timestamp fire the listener on the first and
            // call OnNoTimeStamp on the second.
            if (AddTitleData(PlayfabKeys.THRIFT_SHOP_NEXT_TIME_STAMP_KEY, key))
            {
                InvokeKeyAction(PlayfabKeys.THRIFT_SHOP_NEXT_TIME_STAMP_KEY);

            }
            else
            {
                Debug.LogError("No timestamp updated");
                OnNoTimeStamp?.Invoke();
            }

        }, error =>
        {
            Debug.LogError("Got error getting titleData:");
            Debug.LogError(error.GenerateErrorReport());
        });
    }
    /// <summary>
    /// Same flow as the thrift timestamp, for the weekly shop key.
    /// </summary>
    public static void GetWeeklyTimeStampTitleData(Action OnNoTimeStamp = null)
    {
        Debug.LogError("Trying to get timestamp for store update!");

        GetTitleDataRequest request = new GetTitleDataRequest();
        request.Keys = new List<string>
        {
            PlayfabKeys.WEEKLY_SHOP_NEXT_TIME_STAMP_KEY
        };

        PlayFabClientAPI.GetTitleData(request, result =>
        {
            if (result.Data == null || !result.Data.ContainsKey(PlayfabKeys.WEEKLY_SHOP_NEXT_TIME_STAMP_KEY))
            {
                Debug.LogError("No TIMESTAMP ON PLAYFAB!!");
                return;
            }

            string key = result.Data[PlayfabKeys.WEEKLY_SHOP_NEXT_TIME_STAMP_KEY];
            Debug.LogError("TIMESTAMP RECIEVED: " + key);

            if(AddTitleData(PlayfabKeys.WEEKLY_SHOP_NEXT_TIME_STAMP_KEY, key))
            {
                InvokeKeyAction(PlayfabKeys.WEEKLY_SHOP_NEXT_TIME_STAMP_KEY);

            }
            else
            {
                Debug.LogError("No timestamp updated");
                OnNoTimeStamp?.Invoke();
            }

        }, error =>
        {
            Debug.LogError("Got error getting titleData:");
            Debug.LogError(error.GenerateErrorReport());
        });
    }

    /// <summary>
    /// Fetches all title data and handles five keys in turn: message of the day, notification,
    /// server address, thrift timestamp and weekly timestamp. Each key that is present is stored
    /// through AddTitleData, and its listener fires only when the value changed. A missing key is
    /// logged and skipped.
    /// </summary>
    public static void GetTitleData()
    {
        PlayFabClientAPI.GetTitleData(new GetTitleDataRequest(), result =>
        {
            if (result.Data == null || !result.Data.ContainsKey(PlayfabKeys.MESSAGE_OF_THE_DAY_KEY))
            {
                Debug.Log("No MESSAGE_OF_THE_DAY_KEY");
            }
            else
            {
                var messageResult = result.Data[PlayfabKeys.MESSAGE_OF_THE_DAY_KEY];
                if (messageResult != null && AddTitleData(PlayfabKeys.MESSAGE_OF_THE_DAY_KEY, messageResult))
                {
                    // The message handler gets the text only when it differs from what was stored,
                    // and before the listeners run.
                    MessageOfTheDayHandler.Instance.SetMessageOfTheDay(messageResult);

                    InvokeKeyAction(PlayfabKeys.MESSAGE_OF_THE_DAY_KEY);
                }
            }

            if (result.Data == null || !result.Data.ContainsKey(PlayfabKeys.NOTIFICATION_OF_THE_DAY_KEY))
            {
                Debug.Log("No NOTIFICATION_OF_THE_DAY_KEY");
            }
            else
            {
                var notificationResult = result.Data[PlayfabKeys.NOTIFICATION_OF_THE_DAY_KEY];
                if (notificationResult != null && AddTitleData(PlayfabKeys.NOTIFICATION_OF_THE_DAY_KEY, notificationResult))
                {

                    InvokeKeyAction(PlayfabKeys.NOTIFICATION_OF_THE_DAY_KEY);
                }
            }

            if (result.Data == null || !result.Data.ContainsKey(PlayfabKeys.IP_REFRESH))
            {
                Debug.Log("No SERVER IP");
            }
            else
            {
                var ipResult = result.Data[PlayfabKeys.IP_REFRESH];
                if (AddTitleData(PlayfabKeys.IP_REFRESH, ipResult))
                {
                    InvokeKeyAction(PlayfabKeys.IP_REFRESH);
                }
            }

            if (result.Data == null || !result.Data.ContainsKey(PlayfabKeys.THRIFT_SHOP_NEXT_TIME_STAMP_KEY))
            {
                Debug.Log("No TIMESTAMP ON PLAYFAB!!");
            }
            else
            {
                var stampResult = result.Data[PlayfabKeys.THRIFT_SHOP_NEXT_TIME_STAMP_KEY];
                if (AddTitleData(PlayfabKeys.THRIFT_SHOP_NEXT_TIME_STAMP_KEY, stampResult))
                {
                    InvokeKeyAction(PlayfabKeys.THRIFT_SHOP_NEXT_TIME_STAMP_KEY);

                }
            }

            if (result.Data == null || !result.Data.ContainsKey(PlayfabKeys.WEEKLY_SHOP_NEXT_TIME_STAMP_KEY))
            {
                Debug.Log("No TIMESTAMP ON PLAYFAB!!");
                return;
            }

            string key = result.Data[PlayfabKeys.WEEKLY_SHOP_NEXT_TIME_STAMP_KEY];

            if (AddTitleData(PlayfabKeys.WEEKLY_SHOP_NEXT_TIME_STAMP_KEY, key))
            {
                InvokeKeyAction(PlayfabKeys.WEEKLY_SHOP_NEXT_TIME_STAMP_KEY);

            }


        }, error =>
        {
            Debug.Log("Got error getting titleData:");
            Debug.Log(error.GenerateErrorReport());
        });

    }
    /// <summary>
    /// Fires the listeners for key. When none are registered, it logs every registered key instead.
    /// </summary>
    public static void InvokeKeyAction(string key)
    {
        if (m_OnKeyUpdatedAction.ContainsKey(key))
        {
            Debug.LogError("TRYING TO INVOKE ACTION FOR " + key);
            m_OnKeyUpdatedAction[key]?.Invoke();
            Debug.LogError("WOO WE INVOKE PAARTY ACTION FOR " + key);
        }
        else
        {
            string allActions = "";
            foreach(KeyValuePair<string, Action> kv in m_OnKeyUpdatedAction)
            {
                allActions += kv.Key + Environment.NewLine;
            }

            Debug.LogError("KEY ACTION NOT FOUND FOR KEY: " + key + Environment.NewLine + allActions);
        }
    
    }

    /// <summary>
    /// Stores a title data value and reports whether it is new or different. Example: stored "A"
    /// with new "A" returns false; new "B" or a first-time key returns true.
    /// </summary>
    private static bool AddTitleData(string key, string value)
    {
        Debug.Log("Title data got; " + key + " : " + value);

        bool updated = false;

        if (m_CurrentTitleData.ContainsKey(key))
        {
            updated = !m_CurrentTitleData[key].Equals(value);
            m_CurrentTitleData[key] = value;
        }
        else
        {
            m_CurrentTitleData.Add(key, value);
            Debug.Log("Adding Title Data: " + key + " : " + value);
            updated = true;
        }

        return updated;
        
    }

    public static void GetStats()
    {
        Debug.Log("Rtetrieving Stats!");
        PlayFabClientAPI.GetPlayerStatistics(new GetPlayerStatisticsRequest(), OnGetStats, OnGetStatsError);
    }

    private static void OnGetStatsError(PlayFabError obj)
    {
        Debug.Log("Therte was a problem recieving Playfab Stats!");
    }

    /// <summary>
    /// Rebuilds the statistics from scratch. Names that don't parse as a PlayFabStats member are
    /// ignored. Each known stat fires its listener, keyed by the enum name. ReadStatsDone runs even
    /// when the list is empty.
    /// </summary>
    private static void OnGetStats(GetPlayerStatisticsResult obj)
    {
        Debug.Log("Sucessfully recieved Playfab Stats!");
        m_CurrentStats = new Dictionary<PlayFabStats, int>();
        foreach (StatisticValue sValue in obj.Statistics)
        {
            if (System.Enum.TryParse(sValue.StatisticName, out PlayFabStats stat))
            {
                m_CurrentStats.Add(stat, sValue.Value);
                if (m_OnKeyUpdatedAction.ContainsKey(stat.ToString()))
                {
                    m_OnKeyUpdatedAction[stat.ToString()]?.Invoke();

                }
                // XP and level are also pushed to the progression UI as they arrive.
                if (stat == PlayFabStats.PlayerXP)
                {
                    LevelProgressionUI.SetPlayerXP(sValue.Value);
                }
                if (stat == PlayFabStats.PlayerLevel)
                {
                    LevelProgressionUI.SetPlayerLevel(sValue.Value);
                }
            }
        }

        LevelProgressionUI.ReadStatsDone();
    }

    /// <summary>
    /// Returns 0 and logs for stats not loaded, so callers cannot tell a missing stat from a zero.
    /// </summary>
    public static int GetCurrentStat(PlayFabStats stat)
    {
        if (!m_CurrentStats.ContainsKey(stat))
        {
            Debug.LogError("Current stats does not include: " + stat.ToString());
            return 0;
        }

        return m_CurrentStats[stat];
    }

    public static void SetPlayerTypeStuff(PlayerType type)
    {
        GearDatabase.Instance.InsertLegalItems(type);

        F2P_PopUpHandler.instance.SetFounderType(type);
    }

    /// <summary>
    /// True when the item's money coin price is no more than the current balance. Example: a price
    /// of 500 with 500 coins is affordable. Items with no coin price count as unaffordable. itemID
    /// must be in the loaded catalog.
    /// </summary>
    internal static bool CanAfford(string itemID)
    {
        int currentMoney = GetPlayerMoneyCoins();

        CatalogItem item = GetCatalogItemFromStoreID(itemID);

        if (item.VirtualCurrencyPrices.ContainsKey(PlayfabKeys.MONEYCOINS_CURRENCY_KEY))
        {
            if (item.VirtualCurrencyPrices[PlayfabKeys.MONEYCOINS_CURRENCY_KEY] <= currentMoney)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            Debug.LogError("Does not have a money coin cost! " + itemID);
            return false;
        }
    }

    /// <summary>
    /// Returns an empty array for types that have no entry.
    /// </summary>
    public static DatabaseEntry[] GetPlayerOwnedEquipables(EquipableType equipableType)
    {
        if(m_TABGStoreWrapper.OwnedEquipableItems.ContainsKey(equipableType))
        {
            return m_TABGStoreWrapper.OwnedEquipableItems[equipableType].Values.ToArray();
        }

        return new DatabaseEntry[0];
    }

   

    /// <summary>
    /// Pushes the cached drip, or the standard one when none is cached, to PlayFab.
    /// </summary>
    public static void SendDrip()
    {
        SendTitleData(PlayfabKeys.EQUIPED_DRIP_KEY, PlayfabKeys.STANDARD_DRIP);
    }
    /// <summary>
    /// Pushes the cached parrot and music, or the standard ones, to PlayFab.
    /// </summary>
    public static void SendEquipables()
    {
        SendTitleData(PlayfabKeys.EQUIPED_PARROT_KEY, PlayfabKeys.STANDARD_PARROT);
        SendTitleData(PlayfabKeys.EQUIPED_MUSIC_KEY, PlayfabKeys.STANDARD_MUSIC);
    }

    /// <summary>
    /// Sends the cached value for key, or defaultValue when the cache is missing or empty. It goes
    /// through SetPlayerTitleData, so the default is cached locally too.
    /// </summary>
    static void SendTitleData(string key, string defaultValue)
    {
        string data = GetPlayerTitleData(key);

        if (string.IsNullOrEmpty(data))
        {
            Debug.Log(string.Format("Value {0} was invalid. Replacing with default value: {1}", data, defaultValue));
            data = defaultValue;
        }

        SetPlayerTitleData(key, data);
    }

    /// <summary>
    /// Only Parrot and Music map to a key. The change is cached locally; SendEquipables sends it
    /// later.
    /// </summary>
    public static void SetEquipped(EquipableType type, string itemID)
    {
        string setKey = "";
        switch (type)
        {
            case EquipableType.Parrot:
                setKey = PlayfabKeys.EQUIPED_PARROT_KEY;
                break;
            case EquipableType.Music:
                setKey = PlayfabKeys.EQUIPED_MUSIC_KEY;
                break;
            default:
                break;
        }

        SetLocalPlayerTitleData(setKey, itemID);
    }

    //Format: BOTTOM_PANTS_DEFAULT&0|TOP_ARMS_DEFAULT_01&2|TOP_BODY_DEFAULT_01&3|TOP_HEAD_DEFALT&1|DECAL&3
    public static void SetDrip(int[] gearData)
    {
        // Caches locally only; SendDrip sends it to PlayFab.
        string stringData = ConvertToDripString(gearData);


        SetLocalPlayerTitleData(PlayfabKeys.EQUIPED_DRIP_KEY, stringData);
    }

    /// <summary>
    /// Input is flat pairs [gear index, colour, ...] and must have an even length. A negative index
    /// becomes "NULL". Example: [4, 2, -1, 0] gives "&lt;item id of index 4&gt;&amp;2|NULL&amp;0".
    /// </summary>
    public static string ConvertToDripString(int[] dripData)
    {
        string returnString = "";
        for (int i = 0; i < dripData.Length; i += 2)
        {

            int GearData = dripData[i];
            int ColourData = dripData[i + 1];
            string itemID = "NULL";
            if (GearData >= 0)
            {
                itemID = GearDatabase.Instance.GetDataEntry(GearData).itemID;
            }


            returnString += string.Format("{0}{1}&{2}", (i == 0 ? "" : "|"), itemID, ColourData);
        }
        return returnString;
    }

    /// <summary>
    /// Splits a drip string into (id, colour) pairs without any database lookup, so "NULL" and
    /// unknown ids pass through as text. A segment with no '&amp;' or a non-numeric colour throws.
    /// </summary>
    public static (string itemID, int palleteColour)[] ConvertToItemIDFromDripString(string dripString)
    {
        List<(string itemID, int palleteColour)> id_colourTups = new List<(string itemID, int palleteColour)>();

        string[] gearSplit = dripString.Split('|');

        foreach (string s in gearSplit)
        {
            string[] colourGearIDSplit = s.Split('&');

            string gearID = colourGearIDSplit[0];
            int colour = int.Parse(colourGearIDSplit[1]);

            id_colourTups.Add((gearID, colour));
        }

        return id_colourTups.ToArray();
    }

    /// <summary>
    /// Reverses ConvertToDripString into index and colour pairs. "NULL" entries and unknown ids
    /// become -1, -1. An empty or null input falls back to the standard drip.
    /// </summary>
    public static int[] ConvertFromDripString(string dripString)
    {
        if (string.IsNullOrEmpty(dripString))
        {
            Debug.Log("Drip String null, retuning default drip");

            return ConvertFromDripString(PlayfabKeys.STANDARD_DRIP);
        }

        List<int> ints = new List<int>();
        string[] gearSplit = dripString.Split('|');
        foreach (string s in gearSplit)
        {
            string[] colourGearIDSplit = s.Split('&');

            string gearID = colourGearIDSplit[0];
            int colour = int.Parse(colourGearIDSplit[1]);

            // The output always has two ints per segment, the same layout ConvertToDripString
            // takes. Example: "X&3|NULL&0" where X has index 7 gives [7, 3, -1, -1].
            if (gearID != "NULL" && GearDatabase.Instance.TryGetGearItemFromItemID(gearID, out GearDataEntry gear))
            {
                int gearIndex = gear.m_index;
                ints.Add(gearIndex);
                ints.Add(colour);
            }
            else
            {
                ints.Add(-1);
                ints.Add(-1);
            }
        }

        return ints.ToArray();
    }


    /// <summary>
    /// Reads another player's public equipped parrot and music by PlayFabId and assigns them to the
    /// client, using the standard items for missing keys. onComplete runs after both are assigned
    /// and is not called on error.
    /// </summary>
    public static void GetEquipablesForPlayer(TABGPlayerClient client, Action onComplete)
    {
        PlayFabClientAPI.GetUserData(new GetUserDataRequest()
        {
            PlayFabId = client.PlayFabID,    
            Keys = new List<string>()
            {
                PlayfabKeys.EQUIPED_PARROT_KEY,
                PlayfabKeys.EQUIPED_MUSIC_KEY
            }
        },
        result => {
            // Used for both parrot and music, despite the local variable's name.
            void AssignData(EquipableType equipableType, string standardItem,  string key)
            {
                string parrotData = standardItem;
                if (result.Data.ContainsKey(key))
                {
                    parrotData = result.Data[key].Value;
                }
                
                client.AssignEquipable(equipableType, parrotData);
            }

            AssignData(EquipableType.Parrot, PlayfabKeys.STANDARD_PARROT, PlayfabKeys.EQUIPED_PARROT_KEY);
            AssignData(EquipableType.Music, PlayfabKeys.STANDARD_MUSIC, PlayfabKeys.EQUIPED_MUSIC_KEY);

            onComplete?.Invoke();
        },
        error => Debug.LogError("Failed to get equipables for player: " + error.ErrorMessage));
    }

    /// <summary>
    /// Like GetEquipablesForPlayer but for the catchphrase, with no completion callback.
    /// </summary>
    public static void GetCatchphraseForPlayer(TABGPlayerClient client)
    {
        PlayFabClientAPI.GetUserData(new GetUserDataRequest()
        {
            PlayFabId = client.PlayFabID,
            Keys = new List<string>()
            {
                PlayfabKeys.EQUIPED_CATCHPHRASE_KEY
            }
        },
        result => {
            string catchphraseData = PlayfabKeys.STANDARD_CATCHPHRASE;
            if (result.Data.ContainsKey(PlayfabKeys.EQUIPED_CATCHPHRASE_KEY))
            {
                catchphraseData = result.Data[PlayfabKeys.EQUIPED_CATCHPHRASE_KEY].Value;
            }

            client.AssignCatchphrase(catchphraseData);
        },
        error => Debug.LogError("Failed to get catchphrase for player: " + error.ErrorMessage));
    }

    public static void SaveCatchphrase(string[] currentPhrases, string currentVoiceID, float currentPitch)
    {
        // Stores "phrase0|phrase1|phrase2|voice|pitch", so at least three phrases are required.
        // The invariant culture keeps the decimal point as '.' in every locale, for example "1.5"
        // and not "1,5".
        string saveData = $"{currentPhrases[0]}|{currentPhrases[1]}|{currentPhrases[2]}|{currentVoiceID}|{currentPitch.ToString(CultureInfo.InvariantCulture)}";
        SetLocalPlayerTitleData(PlayfabKeys.EQUIPED_CATCHPHRASE_KEY, saveData);
        // The value was just cached, so SendTitleData sends it unchanged unless it is empty.
        SendTitleData(PlayfabKeys.EQUIPED_CATCHPHRASE_KEY, PlayfabKeys.STANDARD_CATCHPHRASE);
    }
}
