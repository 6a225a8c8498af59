/*
 * Builds the battle pass reward grid one page of six levels at a time and runs the shared preview
 * area for the selected reward. Populate reads the cached pass stats and the downloaded pass, then
 * destroys the previous page. It spawns a level column for each level and an entry for each
 * reward, then selects the first entry. The static preview and selection methods act on _instance,
 * the panel most recently enabled, so a panel must have been enabled before any entry calls them.
 * Music kit previews mute the music VCA and cache its earlier volume until StopPreviewingMusicKit
 * restores it.
 */
using Landfall.Network;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Landfall.TABG;

namespace Landfall.TABG.UI.MainMenu
{
    public class BattlepassUI : MonoBehaviour
    {
        public BattlepassBoughtPopup boughtPopup;

        public TextMeshProUGUI header;

        public TextMeshProUGUI pageText;
         
        public Transform itemParent;

        public RawImage hoverPreviewRT;

        public BattlepassUIInfoWindow infoWindow;

        public BattlepassMusicPreview musicPreview;

        public BattlepassVoicePreview voicePreview;

        [Header("prefabs")]
        public GameObject m_levelParentPrefab;

        public GameObject m_clothingItemPrefab;

        public GameObject m_moneyCoinsItemPrefab;

        public GameObject m_itemPackPrefab;

        public GameObject m_equipablePrefab;

        public GameObject m_voicePrefab;

        [Space(10)]
        public GameObject m_moneyCoinsPreviewPrefab;

        public GameObject m_musicKitPreviewPrefab;

        public Material m_musicKitPreviewMateria;

        [Space(10)]
        public GameObject leftButton;
        public GameObject rightButton;

        /// <summary>
        /// Holds every level column and reward entry of the current page; Clear destroys them
        /// together.
        /// </summary>
        private List<GameObject> m_spawnedObjects = new List<GameObject>();

        /// <summary>
        /// The single entry whose preview is active. SelectItem deselects it before switching to
        /// another.
        /// </summary>
        private BattlePassItemUI selectedItem;

        private int levelsPerPage = 6;

        private int currentPage;

        private Battlepass currentPass;

        private static BattlepassUI _instance;
        private static readonly int MainTex = Shader.PropertyToID("_MainTex");
        /// <summary>
        /// The music VCA volume from before the first music kit preview. It is meaningful only
        /// while cachedVolume is true.
        /// </summary>
        private static float cachedMusicVolume = 0f;
        /// <summary>
        /// Set on the first music kit preview and cleared in OnDisable, so repeated previews keep
        /// the original volume instead of capturing the muted 0.
        /// </summary>
        private static bool cachedVolume = false;

        private void OnEnable()
        {
            // Must be set before Populate, because selecting the first entry calls static methods
            // that read _instance.
            _instance = this;
            Populate(0);
        }

        public void ChangePage(int delta)
        {
            // Pages are zero-based. Out-of-range requests are ignored, so the arrow buttons can
            // call this without checks.
            int resultingPage = currentPage + delta;
            if (resultingPage < 0) return;

            // With 20 levels, 20 / 6 = 3.33, which rounds up to 4 pages, so the valid pages are 0
            // to 3.
            int levelPageCount = Mathf.CeilToInt((float)currentPass.Levels.Length / levelsPerPage);

            if (resultingPage >= levelPageCount) return;

            Populate(currentPage + delta);
        }

        private void Populate(int page)
        {
            BattlepassInstanceStats stats = PhotonServerConnector.GetCachedBattlepassStats();
            Battlepass bp = PlayFabManager.GetDownloadedBattlePass(stats.passName);

            currentPage = page;
            currentPass = bp;
            int levelPageCount = Mathf.CeilToInt((float)currentPass.Levels.Length / levelsPerPage);

            header.text = "BATTLE PASS";

            // Unity delays Destroy until the end of the frame. The old selected entry therefore
            // still exists when SelectItem deselects it below, and its preview gets stopped.
            Clear();

            // Starts at -1 and is incremented before use, so the first clothing or pack item on
            // the page gets index 0. Other entry types receive the current value unchanged.
            int clothingItemIndex = -1;

            int itemCount = 0;
            // With 20 levels, page 3 covers indices 18 and 19; the Min ends the last page early.
            for (int i = page * levelsPerPage; i < Mathf.Min(bp.Levels.Length, page * levelsPerPage + levelsPerPage); i++)
            {
                Battlepass.BattlePassLevel level = bp.Levels[i];
                Battlepass.Item[] items = level.Items;

                float lerp = 0f;
                // i is zero-based while the shown level is i + 1. Every index up to and including
                // stats.level counts as reached.
                bool hasReached = i <= stats.level;
                if (hasReached)
                {
                    lerp = 1f;
                }
                else if (i == stats.level + 1)
                {
                    // Only the next level shows partial progress: 50 xp toward a 200 xp
                    // requirement gives a fill of 0.25. Later levels stay at 0.
                    lerp = (float)stats.xp / Mathf.CeilToInt(BattlepassInstanceStats.GetXPNeededToLevel(stats.level, stats.passName));
                }

                GameObject levelParent = Instantiate(m_levelParentPrefab, itemParent);
                levelParent.GetComponent<BattlepassLevelUI>().Init(i + 1, lerp, hasReached);
                m_spawnedObjects.Add(levelParent);

                for (int j = 0; j < items.Length; j++)
                {
                    GameObject item = Instantiate(GetPrefabForItemType(items[j].itemType), levelParent.transform);
                    m_spawnedObjects.Add(item);

                    // Only clothing and pack entries consume a gear camera index.
                    if (items[j].itemType == Battlepass.Item.ItemType.ClothingItem || items[j].itemType == Battlepass.Item.ItemType.ItemPack)
                    {
                        clothingItemIndex++;
                    }

                    item.GetComponent<BattlePassItemUI>().Setup(items[j], i + 1, clothingItemIndex, level.free, hasReached);

                    // Selects the page's first reward, so the info window and preview follow the
                    // newly built page.
                    if (itemCount == 0)
                    {
                        SelectItem(item.GetComponent<BattlePassItemUI>());
                    }

                    itemCount++;
                }
            }

            leftButton.SetActive(page != 0);
            // Hides the right arrow on the last page.
            rightButton.SetActive(!(page == levelPageCount - 1));

            pageText.text = string.Format("PAGE {0}/{1}", page + 1, levelPageCount);
        }

        private void Clear()
        {
            for (int i = 0; i < m_spawnedObjects.Count; i++)
            {
                Destroy(m_spawnedObjects[i]);
            }

            m_spawnedObjects.Clear();
        }

        /// <summary>
        /// Maps a reward type to its entry prefab. Unlisted types return null.
        /// </summary>
        public GameObject GetPrefabForItemType(Battlepass.Item.ItemType type)
        {
            switch (type)
            {
                case Battlepass.Item.ItemType.ClothingItem:
                    return m_clothingItemPrefab;

                case Battlepass.Item.ItemType.MoneyCoins:
                    return m_moneyCoinsItemPrefab;

                case Battlepass.Item.ItemType.ItemPack:
                    return m_itemPackPrefab;

                case Battlepass.Item.ItemType.Equipable:
                    return m_equipablePrefab;

                case Battlepass.Item.ItemType.VoicePack:
                    return m_voicePrefab;

                default:
                    break;
            }

            return null;
        }

        public static void PreviewClothingItem(Gear gear)
        {
            DripCamera.Dress(gear);
            _instance.hoverPreviewRT.enabled = true;
        }

        public static void PreviewClothingItems(Gear[] gear)
        {
            DripCamera.Dress(gear);
            _instance.hoverPreviewRT.enabled = true;
        }

        public static void StopPreview()
        {
            DripCamera.Reset();
            _instance.hoverPreviewRT.enabled = false;
        }

        /// <summary>
        /// Deselects the previous entry first so its preview stops before the new one starts.
        /// Passing null clears the selection without touching the info window.
        /// </summary>
        public static void SelectItem(BattlePassItemUI item)
        {
            if (_instance.selectedItem != null)
            {
                _instance.selectedItem.Deselect();
            }

            _instance.selectedItem = item;

            if (item != null)
            {
                _instance.selectedItem.Select();
                _instance.infoWindow.Configure(item.item, item.level, item.free);
            }
        }

        public static void PreviewMCItem(int mcCount)
        {
            _instance.hoverPreviewRT.enabled = true;

            DripCamera.SpawnCustomPrefab(_instance.m_moneyCoinsPreviewPrefab, 1f);
        }

        public static void PreviewParrot(DatabaseEntry equipable)
        {
            _instance.hoverPreviewRT.enabled = true;

            GameObject parrot = DripCamera.SpawnCustomPrefab(equipable.gameObject, 1f);
            // Raises the parrot by one unit and shrinks it to three quarters of its spawned size
            // in the preview scene.
            parrot.transform.position += Vector3.up;
            parrot.transform.localScale *= 0.75f;
        }

        private void OnDisable()
        {
            // Deselecting through SelectItem stops whatever preview the selected entry started,
            // and only then is the preview camera reset.
            SelectItem(null);
            DripCamera.Reset();
            _instance.hoverPreviewRT.enabled = false;

            // Makes the next music kit preview capture the music volume afresh.
            cachedVolume = false;
        }

        public static void PreviewMusicKit(DatabaseEntry equipable)
        {
            MusicKit kit = equipable as MusicKit;

            _instance.musicPreview.Setup(kit);
            _instance.hoverPreviewRT.enabled = true;
            // The preview prefab's material shows the kit's icon texture, and the prefab is
            // spawned at 0.6 scale.
            _instance.m_musicKitPreviewMateria.SetTexture(MainTex, equipable.icon.texture);

            DripCamera.SpawnCustomPrefab(_instance.m_musicKitPreviewPrefab, 0.6f);

            FMOD.Studio.VCA vca = FMODUnity.RuntimeManager.GetVCA("vca:/Music");

            // Caching only once keeps the pre-preview volume when switching between kits;
            // otherwise the second preview would store the already muted 0.
            if (!cachedVolume)
            {
                cachedVolume = true;
                vca.getVolume(out cachedMusicVolume);
            }

            vca.setVolume(0f);
        }

        public static void StopPreviewingMusicKit()
        {
            if (cachedVolume)
            {
                // The cached flag stays set, so later stops restore the same volume again until
                // OnDisable clears it.
                FMODUnity.RuntimeManager.GetVCA("vca:/Music").setVolume(cachedMusicVolume);
            }

            _instance.musicPreview.gameObject.SetActive(false);
        }

        public static void PreviewVoice(CatchPhraseVoice voice)
        {
            // Voice previews use no render texture, so it is hidden.
            _instance.hoverPreviewRT.enabled = false;
            _instance.voicePreview.Setup(voice);
        }

        public static void StopPreviewingVoice()
        {
            _instance.voicePreview.gameObject.SetActive(false);
        }

        public static void OnBoughtBattlepass()
        {
            // Only components on this same GameObject are switched off, each through
            // SetValue(false).
            EnableIfNotPremiumPass[] activeComponents = _instance.GetComponents<EnableIfNotPremiumPass>();

            foreach(EnableIfNotPremiumPass comp in activeComponents)
            {
                comp.SetValue(false);
            }

            // Rebuilding the current page recomputes the lock overlays through
            // HasPremiumBattlepass.
            _instance.Populate(_instance.currentPage);

            _instance.boughtPopup.Show(() =>
            {
                BattlepassInstanceStats stats = PhotonServerConnector.GetCachedBattlepassStats();
                Battlepass bp = PlayFabManager.GetDownloadedBattlePass(stats.passName);

                // The bound is inclusive: with stats.level at 3 the loop walks indices 0 to 3. It
                // queues a reward screen for each premium level among them, showing the premium
                // items for levels already reached.
                for (uint i = 0; i <= stats.level; i++)
                {
                    Battlepass.BattlePassLevel level = bp.GetLevel(i);
                    if (!level.free)
                    {
                        Debug.Log(string.Format("Leveled up. Fetching rewards for level: {0}   :   {1} ", i, level.ToString()));
                        PhotonServerConnector.Instance.EnqueRewardUI(level, i, "RECIEVED PREMIUM ITEM", 0f);
                    }
                }
            });
        }
    }
}
