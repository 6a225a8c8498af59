/*
 * Drives the in-match HUD from events raised by the PhotonServerHandler. In a network match, Awake
 * registers this handler with ClientGameHandler, caches the text components, reads the game mode
 * and subscribes callbacks chosen by that mode. Outside a network match it only hides the
 * mode-specific objects and leaves the references unset. Start then finds the local player's
 * camera and fills the first Brawl texts. The callbacks rewrite the alive counts, team kill
 * standings, lives, spectating label, ping, kills and placement. The public methods cover the
 * countdown, room code, connection warning, timed custom text and the weapon, grenade and healing
 * panels.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;
using Landfall.TABG.UI;
using Landfall.TABG;
using ExitGames.Client.Photon;
using System;

namespace Landfall.Network
{
    public class GameUIHandler : MonoBehaviour
    {
        /// <summary>
        /// Found in Start under the local player and read in every Update, so it must be present
        /// before the first frame.
        /// </summary>
        CameraMovement m_PlayerCameraMovement;

        /// <summary>
        /// Copied once in InitReferences. It decides which callbacks InitActions subscribes and
        /// which objects DisableUnwantedObjects and InitTexts touch. Outside a network match it
        /// keeps the enum's default value.
        /// </summary>
        GameMode m_CurrentGameMode;

        [SerializeField]
        GrenadeSlotVisualiser m_grenadeSlotVisualiser;
        [SerializeField]
        HealingInvUI[] HealingUIs;


        [SerializeField]
        WeaponHUD weaponHUD; 
        
        [SerializeField]
        GameObject m_CountdownObject, m_CustomTextObject, m_PlayersAliveObject, m_EndGameObject, m_KillObject, m_Dot, m_Weapons, m_UIWeapon, m_ConnectionProblemObject, m_SpectatorTextObject, m_RingProgressTextObject, m_BrawlUIObject;
        /// <summary>
        /// These are not serialized. InitReferences fetches them from the serialized GameObjects,
        /// so they stay null outside a network match.
        /// </summary>
        TextMeshProUGUI m_CountdownText, m_CustomText, m_PlayersAliveText, m_EndQuoteText, m_KilledPlayerText, m_TotalKillsText, m_PlacementText,
            m_SpectatorText;
        [SerializeField]
        GameObject m_InGameHUD;

        [SerializeField] TextMeshProUGUI m_InveotryKillsText, m_InveotryPlayersAliveText, m_InveotryPingText, m_AmmoText, m_AmmoSeparator, m_MoreAmmoText, m_FireModeText, m_Weapon01AmmoText, m_Weapon01AmmoSeparator, m_Weapon01MoreAmmoText, m_Weapon02AmmoText, m_Weapon02AmmoSeparator, m_Weapon02MoreAmmoText, m_PromptText, m_LivesLeftText, m_TeamKillsText;

        KillFeedUI m_KillFeed;
        PhotonServerHandler m_ServerHandler;

        void Awake()
        {
            // Here force hides both the battle royale and Brawl groups, because no game mode has
            // been read from the server.
            if (!PhotonServerConnector.IsNetworkMatch)
            {
                DisableUnwantedObjects(true);
                return;
            }
       
            // InitReferences must run first. It sets m_ServerHandler and m_CurrentGameMode, and
            // InitActions switches on the mode.
            InitReferences();
            InitActions();

        }
        private void Start()
        {
            m_PlayerCameraMovement = Player.localPlayer.GetComponentInChildren<CameraMovement>();

            InitTexts();
            DisableUnwantedObjects(false);
        }

        void Update()
        {
            var isAiming = m_PlayerCameraMovement.ADS;

            // Keeps the centre dot hidden. Whenever it is found active, it is switched off again
            // that frame.
            if (m_Dot.activeSelf) m_Dot.SetActive(false);
        }

        void InitReferences()
        {
            // This registration comes before the lookups below, so it stays in place even if one
            // of them throws.
            ClientGameHandler.AssignGameUIHandler(this);
            
            m_CountdownText = m_CountdownObject.GetComponent<TextMeshProUGUI>();
            m_PlayersAliveText = m_PlayersAliveObject.GetComponent<TextMeshProUGUI>();
            m_SpectatorText = m_SpectatorTextObject.GetComponent<TextMeshProUGUI>();
            // transform.Find returns null when no child has the given name. Renaming
            // PlacementText, PlayerName or TotalKills in the prefab makes these lines throw.
            m_PlacementText = m_EndGameObject.transform.Find("PlacementText").GetComponent<TextMeshProUGUI>();

            m_KilledPlayerText = m_KillObject.transform.Find("PlayerName").GetComponent<TextMeshProUGUI>();
            m_TotalKillsText = m_KillObject.transform.Find("TotalKills").GetComponent<TextMeshProUGUI>();

            m_KillFeed = GetComponentInChildren<KillFeedUI>();
            m_CustomText = m_CustomTextObject.GetComponent<TextMeshProUGUI>();
            m_ServerHandler = FindObjectOfType<PhotonServerHandler>();
            // Later changes to the server's mode are not seen through this field. ShowPlacement
            // reads CurrentGameMode from the server directly instead.
            m_CurrentGameMode = m_ServerHandler.CurrentGameMode;
        }

        void InitActions()
        {
            // Deception gets none of the per-mode feeds. Every mode, Deception included, still
            // gets the placement, kill, spectator and ping callbacks below.
            switch (m_CurrentGameMode)
            {
                case GameMode.BattleRoyale:
                    m_ServerHandler.AddOnPlayersUpdatedAction(OnUpdatePlayersAlive);
                    // The kill feed and the global feed both route to AddFeedObject. Which
                    // overload is bound depends on the delegate type each Add method takes.
                    m_ServerHandler.AddOnKillFeedChangedAction(m_KillFeed.AddFeedObject);
                    m_ServerHandler.AddOnGlobalFeedChangedAction(m_KillFeed.AddFeedObject);
                    break;
                case GameMode.Brawl:
                case GameMode.Test:
                case GameMode.Bomb:
                    m_ServerHandler.AddOnTeamsUpdatedAction(OnUpdateTeamsAlive);
                    m_ServerHandler.AddOnTeamScoresChanged(OnTeamScoresChanged);
                    m_ServerHandler.AddOnKillFeedChangedAction(m_KillFeed.AddFeedObject);
                    m_ServerHandler.AddOnGlobalFeedChangedAction(m_KillFeed.AddFeedObject);
                    break;
                case GameMode.Deception:
                    break;
            }

            m_ServerHandler.AddOnPlacementGiven(ShowPlacement);
            m_ServerHandler.AddOnKillEvent(OnKill);

            m_ServerHandler.AddOnSpectatorChangedAction(OnSpectatorChanged);

            m_ServerHandler.AddOnPingChangedAction(OnPingChanged);

        }

        /// <summary>
        /// The spectator text always starts hidden. Battle royale hides the team, lives, prompt and
        /// brawl widgets, Brawl hides the ring progress text, and force hides both groups.
        /// </summary>
        void DisableUnwantedObjects(bool force = false)
        {
            m_SpectatorTextObject.SetActive(false);
            if (m_CurrentGameMode == GameMode.BattleRoyale || force)
            {
                m_TeamKillsText.gameObject.SetActive(false);
                m_LivesLeftText.gameObject.SetActive(false);
                m_PromptText.gameObject.SetActive(false);
                m_BrawlUIObject.SetActive(false);
            }

            if (m_CurrentGameMode == GameMode.Brawl || force)
            {
                m_RingProgressTextObject.SetActive(false);
            }
        }

        void InitTexts()
        {
            if (m_CurrentGameMode == GameMode.Brawl)
            {
                // "\\" is a literal backslash, so with a KillsToWin of 20 the text reads Kills:
                // 0\20. The text is filled but left hidden.
                m_TeamKillsText.text = "Kills: " + "0" + "\\" + m_ServerHandler.GetTeamStandings().KillsToWin.ToString();
                m_TeamKillsText.gameObject.SetActive(false);
                m_PromptText.text = string.Empty;
                // A lives count of int.MaxValue is treated as one not to show, so the lives text
                // stays empty and the rest of the setup is skipped.
                if (m_ServerHandler.GetLocalTeam().LivesLeft == int.MaxValue)
                {
                    m_LivesLeftText.text = string.Empty;
                    return;
                }

                m_LivesLeftText.text = "Lives Left: " + m_ServerHandler.GetLocalTeam().LivesLeft.ToString();
                m_PromptText.text = string.Empty;
            }
            
        }

        public void OnWaitingForPlayers()
        {
            m_CountdownText.text = "WAITING FOR PLAYERS";
            if (!m_CountdownObject.activeInHierarchy) m_CountdownObject.SetActive(true);
        }
        public void OnShowRoomCode()
        {
            string roomCode = (string)PhotonServerConnector.Client.CurrentRoom.CustomProperties[TABGKeys.ROOM_CODE_KEY];
            Debug.LogError("ROOM CODE: " + roomCode);
            m_CountdownText.text = "ROOM CODE: " + roomCode;
            if (!m_CountdownObject.activeInHierarchy) m_CountdownObject.SetActive(true);
        }

        public void OnCountdownTick(float tick)
        {
            
            // Using tick as its own maximum means Clamp only lifts negative values to 0, and the
            // int cast then truncates. For example, 4.7 shows GAME STARTS IN 4 and -0.5 shows 0.
            m_CountdownText.text = "GAME STARTS IN " + ((int)Mathf.Clamp(tick, 0, tick)).ToString();
            if (!m_CountdownObject.activeInHierarchy) m_CountdownObject.SetActive(true);
        }

        public void OnCountdownStop()
        {
            m_CountdownObject.SetActive(false);
        }

        public void OnCountdownStart(float tick)
        {
            m_CountdownText.text = "GAME STARTS IN " + ((int)Mathf.Clamp(tick, 0, tick)).ToString();
            // Unlike OnCountdownTick, this activates the object without first checking whether it
            // is active.
            m_CountdownObject.SetActive(true);
        }

        void OnUpdatePlayersAlive()
        {
            var playersAlive = m_ServerHandler.GetPlayersAlive();
            m_PlayersAliveText.text = playersAlive + " ALIVE";

            // The same count is written twice: in the HUD format (12 ALIVE) and in the inventory
            // format (Players Alive: 12).
            m_InveotryPlayersAliveText.text = "Players Alive: " + playersAlive.ToString();
        }

        void OnUpdateTeamsAlive()
        {
            // Team updates reuse the score refresh, which rebuilds the standings and then the
            // lives text.
            OnTeamScoresChanged();
        }

        void OnSpectatorChanged()
        {
            var spectate = m_ServerHandler.SpectatingPlayer;
            // With no spectated player, the label is cleared and hidden. Otherwise it shows the
            // player's name in upper case.
            if (spectate == null)
            {
                m_SpectatorText.text = string.Empty;
                m_SpectatorTextObject.SetActive(false);
                return;
            }

            string name = spectate.PlayerName.ToUpper();
            m_SpectatorText.text = "SPECTATING PLAYER: " + name;

            m_SpectatorTextObject.SetActive(true);

        }

        void OnPingChanged(int ping)
        {
            m_InveotryPingText.text = "PING: " + ping.ToString() + "ms";
        }

        void UpdateKillsForTeams()
        {
            var localTeam = m_ServerHandler.GetLocalTeam();
            var standings = m_ServerHandler.GetTeamStandings();
            // Both texts are cleared before the loop appends to them. Lives are rewritten
            // afterwards by OnTeamScoresChanged, which OnUpdateTeamsAlive also goes through.
            m_PlayersAliveText.text = string.Empty;
            m_LivesLeftText.text = string.Empty;




            int index;
            // At most three teams come back. The out index is used below as the local team's
            // 1-based place and is compared with the running ranking.
            var allTeams = standings.GetTopTeams(3, localTeam.TeamIndex, out index);
            int ranking = 1;
            string writeText;
            foreach (var team in allTeams)
            {

                writeText = "#" + ranking.ToString() + " : " + team.Kills.ToString() + " Kills\n";
                if (ranking == index)
                {
                    // The local team's row is tinted with a TextMeshPro rich text colour tag. The
                    // hex code holds RGBA, so the tint is partly transparent.
                    m_PlayersAliveText.text += "<color=#FF7474C8>" + writeText + "</color>";
                }
                else
                {
                    m_PlayersAliveText.text += writeText;
                }
                ranking++;
            }

            // After the loop, ranking is one past the last printed row, so the local team is
            // appended only when it placed below those rows. Example: three rows leave ranking at
            // 4. A local place of 5 adds a tinted #5 line; a local place of 2 was already tinted
            // and adds nothing.
            if (index >= ranking)
            {
                writeText = "#" + index.ToString() + " : " + localTeam.Kills.ToString() + " Kills";
                m_PlayersAliveText.text += "<color=#FF7474C8> " + writeText + " </color>";
            }
        }

        void OnTeamScoresChanged()
        {
            var localTeam = m_ServerHandler.GetLocalTeam();
            UpdateKillsForTeams();

            // UpdateKillsForTeams has just cleared the lives text, so returning here on
            // int.MaxValue leaves it empty.
            if (localTeam.LivesLeft == int.MaxValue)
            {
                
                return;
            }

            m_LivesLeftText.text = "Lives Left: " + localTeam.LivesLeft.ToString();

        }

       

        void OnKill(string playerText, int totalKills)
        { 
            // The kill feedback gets the passed totalKills. The inventory kill count is then
            // reread from the local player's NumberOfKills instead.
            m_KillObject.GetComponent<KillFeedback>().AddRekt(playerText, totalKills);
            UpdateKillText();

        }

        public void HideHUD()
        {
            m_EndGameObject.SetActive(false);
            m_InGameHUD.SetActive(false);
        }

        public void ResetUI()
        {
            m_EndGameObject.SetActive(false);
            m_PlacementText.text = string.Empty;
            // Rewrites the alive count in the player-count format, whatever the mode.
            OnUpdatePlayersAlive();

        }

        void UpdateKillText()
        {
            var kills = m_ServerHandler.LocalPlayer.NumberOfKills;
            m_InveotryKillsText.text = "Kills: " + kills.ToString();
        }

        void ShowPlacement(byte place, byte indexOfWinner = 255)
        {
            // This branch runs when the mode's numeric value is zero. First place shows the end
            // screen with the win lockout; any other place plays the death lockout and leaves the
            // end screen hidden.
            if ((byte)m_ServerHandler.CurrentGameMode == 0)
            {
                if (place == 1)
                {
                    m_EndGameObject.SetActive(true);
                    InventoryUI.PlayLockoutScreen(UILockedOutScreen.LockedDoorMode.Win, 5);
                }
                else
                {
                    InventoryUI.PlayLockoutScreen(UILockedOutScreen.LockedDoorMode.Death, 5);
                }
     
            }else if (m_ServerHandler.CurrentGameMode == GameMode.Brawl)
            {
                // In Brawl, place 1 means the local team won. Otherwise indexOfWinner, which is
                // 255 when not passed, picks the team whose name goes on the end screen.
                if (place == 1)
                {
                    InventoryUI.PlayLockoutScreen(UILockedOutScreen.LockedDoorMode.Win, 5);
                }else
                {
                    var teamWrapper = m_ServerHandler.GetPlayersInTeam(indexOfWinner);
                    if (teamWrapper == null)
                    {
                        // A team that cannot be found is only logged. The defeat lockout, the end
                        // screen and BrawlEnded below still run.
                        Debug.LogError("Cant find winning team, should not happen?");
                    }
                    else
                    {
                        var teamName = teamWrapper.TeamName;
                        m_EndGameObject.GetComponentInChildren<TextMeshProUGUI>().text = "TEAM " + teamName + " WINS!";
                    }

                    InventoryUI.PlayLockoutScreen(UILockedOutScreen.LockedDoorMode.BrawlDefeat, 5);
                }

                m_EndGameObject.SetActive(true);

                // BrawlEnded gets the winner index whether the local team won or lost.
                m_ServerHandler.BrawlEnded(indexOfWinner, 10f);
            }

            // The placement text is written in every mode, for example # 3, even when the end
            // screen stays hidden.
            m_PlacementText.text = "# " + place.ToString();
        }

        void OnQuitClicked()
        {
            m_ServerHandler.Disconnect(false);
        }

        public void UpdateGrenadeUI()
        {
            m_grenadeSlotVisualiser.Redraw();
        }
        public void UpdateHealingUI()
        {
            foreach (HealingInvUI UI in HealingUIs)
            {
                UI.Redraw();
            }
        }

        public void UpdateWeaponUI()
        {

            // All ten ammo, separator and fire mode texts are cleared first. Any branch below that
            // writes nothing leaves its texts blank.
            m_AmmoText.text = "";
            m_MoreAmmoText.text = "";
            m_FireModeText.text = "";
            m_AmmoSeparator.text = "";
        
            m_Weapon01AmmoText.text = "";
            m_Weapon01MoreAmmoText.text = "";
            m_Weapon01AmmoSeparator.text = "";
            m_Weapon02AmmoText.text = "";
            m_Weapon02MoreAmmoText.text = "";
            m_Weapon02AmmoSeparator.text = "";



            // The slot group that holds the current weapon. A null result skips straight to the
            // HUD redraw.
            Inventory.WeaponSlot ws = Player.localPlayer.m_inventory.GetWeaponSlot(Player.localPlayer.m_weaponHandler.CurrentWeapon);
            if (ws != null)
            {
                // If Slot01 is empty, nothing is written, even when Slot02 holds a weapon.
                if (ws.Slot01.WeaponInSlot)
                {
                    // With a single weapon, its ammo and fire mode go to the main texts.
                    if (!ws.Slot02.WeaponInSlot)
                    {

                        
                        Gun gun = ws.Slot01.WeaponInSlot.Gun;
                        // Unity's bool conversion on objects is false for destroyed objects as
                        // well as for null ones.
                        if (gun)
                        {
                            if (gun.m_ammoType)
                            {

                                // Shows the loaded ammo, then the inventory count of the gun's
                                // ammo item, looked up by that ammo pickup's item index. For
                                // example, 12 in the gun and 60 in the bag reads 12 | 60.
                                m_AmmoText.text = ws.Slot01.ammo.ToString();
                                m_MoreAmmoText.text = Player.localPlayer.m_inventory.HowManyExistsInInventoryOfType(ws.Slot01.WeaponInSlot.Gun.m_ammoType.GetComponent<Pickup>().m_itemIndex).ToString();
                                m_AmmoSeparator.text = "|";
                            }
                            else
                            {
                                m_AmmoText.text = "";
                                m_MoreAmmoText.text = "";
                                m_AmmoSeparator.text = "";
                            }
                            int FireMode = Player.localPlayer.m_inventory.GetWeaponFireMode(Player.localPlayer.m_weaponHandler.CurrentWeapon, true);
                            // The values 0, 1 and 2 map to mode names. Any other value leaves the
                            // fire mode text cleared.
                            switch (FireMode)
                            {
                                case 0:
                                    m_FireModeText.text = "SINGLE";
                                    break;
                                case 1:
                                    m_FireModeText.text = "BURST";
                                    break;
                                case 2:
                                    m_FireModeText.text = "FULL AUTO";
                                    break;
                            }
                        }

                    }
                    else
                    {
                        // When dual wielding, Slot01 fills the Weapon02 texts and Slot02 fills the
                        // Weapon01 texts. The main ammo texts stay empty.
                        Pickup pickup2 = ws.Slot01.WeaponInSlot;
                        Gun gun = pickup2.Gun;
                        if (gun)
                        {
                            if (gun.m_ammoType)
                            {
                                m_Weapon02AmmoText.text = ws.Slot01.ammo.ToString();
                                m_Weapon02MoreAmmoText.text = Player.localPlayer.m_inventory.HowManyExistsInInventoryOfType(pickup2.Gun.m_ammoType.GetComponent<Pickup>().m_itemIndex).ToString();
                                m_Weapon02AmmoSeparator.text = "|";
                            }
                            else
                            {
                                m_Weapon02AmmoText.text = "";
                                m_Weapon02MoreAmmoText.text = "";
                                m_Weapon02AmmoSeparator.text = "";
                            }
                            int Weapon02FireMode = Player.localPlayer.m_inventory.GetWeaponFireMode(Player.localPlayer.m_weaponHandler.CurrentWeapon, true);
                            int Weapon03FireMode = Player.localPlayer.m_inventory.GetWeaponFireMode(Player.localPlayer.m_weaponHandler.CurrentWeapon, false);
                            // The two queries, with true and with false, are combined by taking
                            // the larger value. For example, modes 0 and 2 show FULL AUTO.
                            int ActivatedMode = Mathf.Max(Weapon02FireMode, Weapon03FireMode);
                            switch (ActivatedMode)
                            {
                                case 0:
                                    m_FireModeText.text = "SINGLE";
                                    break;
                                case 1:
                                    m_FireModeText.text = "BURST";
                                    break;
                                case 2:
                                    m_FireModeText.text = "FULL AUTO";
                                    break;
                            }

                        }

                        // Slot02 is known to hold a weapon here, because this branch runs only
                        // when Slot02.WeaponInSlot is set.
                        pickup2 = ws.Slot02.WeaponInSlot;
                        gun = pickup2.Gun;
                        if (gun)
                        {
                            if (gun.m_ammoType)
                            {
                                m_Weapon01AmmoText.text = ws.Slot02.ammo.ToString();
                                m_Weapon01MoreAmmoText.text = Player.localPlayer.m_inventory.HowManyExistsInInventoryOfType(pickup2.Gun.m_ammoType.GetComponent<Pickup>().m_itemIndex).ToString();
                                m_Weapon01AmmoSeparator.text = "|";
                            }
                            else
                            {
                                m_Weapon01AmmoText.text = "";
                                m_Weapon01MoreAmmoText.text = "";
                                m_Weapon01AmmoSeparator.text = "";
                            }
                        }
                    }
                }
                
                
            }

            // The weapon HUD is redrawn whichever branch ran, including when no slot group was
            // found.
            weaponHUD.Redraw();
        }

        private void SpawnWeaponIcon(Pickup.EquipSlots slot)
        {
            Pickup equipmentInSlot = Player.localPlayer.m_inventory.GetEquipmentInSlot(slot);
            bool doHighlight = false;
            // The slot of the current weapon is highlighted. While dual wielding, WeaponSlot02 and
            // WeaponSlot03 are highlighted as well.
            if (slot == Player.localPlayer.m_weaponHandler.CurrentWeapon)
            {
                doHighlight = true;
            }
            else if (Player.localPlayer.m_weaponHandler.isDualWeilding)
            {
                if (slot == Pickup.EquipSlots.WeaponSlot02 || slot == Pickup.EquipSlots.WeaponSlot03)
                {
                    doHighlight = true;
                }
            }
            

            if (equipmentInSlot)
            {
                // Only filled slots get an icon. The icon is parented under m_Weapons and drawn
                // from the loot database entry for the item's index.
                GameObject gameObject = Instantiate(m_UIWeapon, m_Weapons.transform);
                gameObject.GetComponent<UIWeapon>().Setup(LootDatabase.Instance.GetDataEntry((int)equipmentInSlot.m_itemIndex).weaponIcon, doHighlight);
            }
        }

        public void OnConnectionProblem()
        {
            m_ConnectionProblemObject.SetActive(true);
        }

        public void OnConnectionProblemSolved()
        {
            m_ConnectionProblemObject.SetActive(false);
        }
        public void OnCustomTick(string prefix, float tick)
        {
            // Same clamp and truncation as the countdown: prefix X with a tick of 9.9 shows X9.
            m_CustomText.text = prefix + ((int)Mathf.Clamp(tick, 0, tick)).ToString();
            m_CustomTextObject.SetActive(true);
        }
        public void ShowCustomText(string textToShow, float timeToShow)
        {
            m_CustomText.text = textToShow;
            if (!m_CustomTextObject.activeInHierarchy) m_CustomTextObject.SetActive(true);

            // Each call replaces any pending clear with its own, so only the newest message's
            // time applies.
            CancelInvoke(nameof(ClearCustomText));
            Invoke(nameof(ClearCustomText),timeToShow);

        }
        /// <summary>
        /// This is the target of the timed Invoke in ShowCustomText. Calling it directly does not
        /// cancel that pending call, which will still run later.
        /// </summary>
        public void ClearCustomText()
        {
            m_CustomText.text = string.Empty;
            m_CustomTextObject.SetActive(false);
        }

    }
}
