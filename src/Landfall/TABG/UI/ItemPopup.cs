/*
 * Runs one modal popup with two windows: a purchase confirmation for a catalog item or bundle, and
 * a queue of received-item batches shown one after another. Open resets the buttons and spawned
 * rows, then plays the chosen window's in-animation. ShowConfirmPurchage fills the rows,
 * ConfirmPurchase sends the purchase, and PurchaseComplete swaps in the OK buttons with the result
 * text. EnqueItemsRecieved shows a batch at once only when nothing is open, and Close on the
 * received window advances to the next batch before really closing. Update fades the background
 * toward the open state each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using TMPro;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Landfall.TABG.UI {
    public class ItemPopup : MonoBehaviour {
        public GameObject headerTransform;
        public TextMeshProUGUI headerNameText;
        public TextMeshProUGUI headerCostText;

        [Space(10)]
        public Transform parent;
        public Transform confirmButtons;
        public Transform okButtons;
        public GameObject itemPrefab;
        [FormerlySerializedAs("curveAnim")]
        public CurveAnimation confirmPurchaseAnim;


        public TextMeshProUGUI upperHeaderText;
        public TextMeshProUGUI lowerHeaderText;
        public CurveAnimation itemRecievedAnim;
        public Transform itemRecievedParent;
        public GameObject itemRecievedPrefab;

        public CanvasGroup backgroundBG;

        string itemID;
        /// <summary>
        /// Set from ConfirmPurchase until PurchaseComplete, so a second confirm is ignored while
        /// the request runs.
        /// </summary>
        bool isBuyingItem;

        /// <summary>
        /// Drives the background fade in Update and decides whether new received items open the
        /// popup immediately.
        /// </summary>
        bool open = false;

        enum Window {
            ConfirmPurcahse = 0,
            ItemRecieved = 1,
        }
        Window windowState;

        void Open(Window window) {
            isBuyingItem = false;
            open = true;

            confirmButtons.gameObject.SetActive(true);
            okButtons.gameObject.SetActive(false);
            // itemID is cleared here, so ShowConfirmPurchage must set it after calling Open.
            itemID = "";
            ClearSpawnedItems();

            switch (window) {
                case Window.ConfirmPurcahse:
                    confirmPurchaseAnim.PlayIn();
                    break;
                case Window.ItemRecieved:
                    itemRecievedAnim.PlayIn();
                    break;
                default:
                    break;
            }
            windowState = window;
        }

        /// <summary>
        /// Every row instantiated by SpawnItem or ShowNextItems; ClearSpawnedItems destroys them on
        /// each Open and each batch change.
        /// </summary>
        List<GameObject> spawnedObjects = new List<GameObject>();

        /// <summary>
        /// Batches wait here in arrival order; each Dequeue in ShowNextItems becomes one screen of
        /// items.
        /// </summary>
        Queue<(Battlepass.Item[] items, string upperHeader, string lowerHeader)> itemsRecieved = new Queue<(Battlepass.Item[] items, string upperHeader, string lowerHeader)>();

        public void Close() {
            // While batches remain, closing the received window shows the next one and keeps the
            // popup open; e.g. with three batches enqueued while closed, the first shows at once
            // and the popup fully closes only on the third Close.
            if (windowState == Window.ItemRecieved) {
                if (ShowNextItems()) {
                    return;
                }
            }

            open = false;
            backgroundBG.blocksRaycasts = false;
            confirmPurchaseAnim.PlayOut();
            isBuyingItem = false;

            switch (windowState) {
                case Window.ConfirmPurcahse:
                    confirmPurchaseAnim.PlayOut();
                    break;
                case Window.ItemRecieved:
                    itemRecievedAnim.PlayOut();
                    break;
                default:
                    break;
            }

            // Only reached with items queued when the confirm window was closing, so those batches
            // appear right after it.
            if (itemsRecieved.Count > 0) {
                Open(Window.ItemRecieved);
                ShowNextItems();
            }
        }

        public void EnqueItemsRecieved(Battlepass.Item[] items, string upperHeader, string lowerHeader) {

            itemsRecieved.Enqueue((items, upperHeader, lowerHeader));
            // When the popup is already open the batch just waits; Close picks it up later.
            if (!open) {
                Open(Window.ItemRecieved);
                ShowNextItems();
            }
        }

        bool ShowNextItems() {
            ClearSpawnedItems();
            // With nothing queued it returns false after clearing the rows, which Close takes as
            // the signal to really close.
            if (itemsRecieved.Count > 0) {
                var item = itemsRecieved.Dequeue();
                Battlepass.Item[] items = item.items;
                string upperHeader = item.upperHeader;
                string lowerHeader = item.lowerHeader;

                upperHeaderText.text = upperHeader;
                lowerHeaderText.text = lowerHeader;

                for (int i = 0; i < items.Length; i++) {
                    Battlepass.Item m_item = items[i];
                    GameObject spawnedItem = Instantiate(itemRecievedPrefab, itemRecievedParent);
                    spawnedItem.SetActive(true);
                    spawnedItem.GetComponent<RecievedItemUI>().Setup(m_item);
                    spawnedObjects.Add(spawnedItem);
                }
                return true;
            }
            return false;
        }

        void ClearSpawnedItems() {
            for (int i = 0; i < spawnedObjects.Count; i++) {
                Destroy(spawnedObjects[i]);
            }
            spawnedObjects.Clear();
        }

        public void ShowConfirmPurchage(PlayFab.ClientModels.CatalogItem item) {
            Open(Window.ConfirmPurcahse);


            itemID = item.ItemId;

            // Bundle setup
            if (item.Bundle == null) {
                headerTransform.SetActive(false);

                // Single item 
                SpawnItem(item, item.VirtualCurrencyPrices[PlayfabKeys.MONEYCOINS_CURRENCY_KEY]);

            } else {
                SetPackHeader(item.DisplayName, item.VirtualCurrencyPrices[PlayfabKeys.MONEYCOINS_CURRENCY_KEY]);

                List<string> bundledItems = item.Bundle.BundledItems;
                for (int i = 0; i < bundledItems.Count; i++) {
                    string itemKey = bundledItems[i];
                    PlayFab.ClientModels.CatalogItem itemBundle = PlayFabManager.GetCatalogItemFromStoreID(itemKey);
                    SpawnItem(itemBundle, item.VirtualCurrencyPrices[PlayfabKeys.MONEYCOINS_CURRENCY_KEY]);
            
                }
            }
            // Putting the confirm buttons last among their siblings places them after any rows
            // spawned under the same parent.
            confirmButtons.SetAsLastSibling();
        }

        void SetPackHeader(string name, uint cost) {
            headerTransform.SetActive(true);

            headerNameText.text = name;
            headerCostText.text = cost.ToString() + " MC";
        }

        void SpawnItem(PlayFab.ClientModels.CatalogItem item, uint mcCost, bool showCost = true) {
            Sprite icon = null;
            // Clothing icons come from the gear database and voice icons from the catchphrase
            // bank; any other item class leaves the icon null.
            if (item.ItemClass == PlayfabKeys.CLOTHING_ITEM_CLASS_KEY) {
                if (GearDatabase.Instance.TryGetGearItemFromCatalog(item, out GearDataEntry dataEntry)) {
                    icon = dataEntry.m_icon;
                }
            }

            else if (item.ItemClass == PlayfabKeys.VOICE_ITEM_CLASS_KEY) {
                icon = CatchPhraseBank.Instance.GetVoiceFromItemID(item.ItemId).Icon;
            }

            GameObject go = Instantiate(itemPrefab, parent);
            go.SetActive(true);

            go.GetComponent<StorePopupItem>().Setup(item.DisplayName, icon, mcCost, showCost);

            spawnedObjects.Add(go);
        }

        public void ConfirmPurchase() {
            if (isBuyingItem) {
                Debug.Log("Trying to buy item while processing request!");
                return;
            }
            isBuyingItem = true;

            FMODUnity.RuntimeManager.PlayOneShot("{957b68d7-761d-4986-aadd-68f57c35c8cd}");

            // The result arrives through PurchaseComplete, which clears isBuyingItem; meanwhile
            // every row shows its loading state.
            PlayFabManager.PurchaseItem(itemID, PurchaseComplete);

            for (int i = 0; i < spawnedObjects.Count; i++) {
                spawnedObjects[i].GetComponent<StorePopupItem>().SetLoading();
            }
        }

        public void PurchaseComplete(bool sucessful, string error) {
            isBuyingItem = false;

            if (sucessful) {
                FMODUnity.RuntimeManager.PlayOneShot("{457f98fb-3b73-49a1-9582-2c22569db3da}");
            }

            // The confirm buttons are swapped for OK buttons whether or not the purchase
            // succeeded, so the player can then only dismiss the popup.
            confirmButtons.gameObject.SetActive(false);
            okButtons.gameObject.SetActive(true);
            okButtons.SetAsLastSibling();


            for (int i = 0; i < spawnedObjects.Count; i++) {
                var item = spawnedObjects[i].GetComponent<StorePopupItem>();

                item.SetPurchased();
                // On failure every row shows the error text in upper case in place of its name.
                item.nameText.text = sucessful? "SUCCESSFULLY PURCHASED" : error.ToUpper();
            }
        }

        void Update() {
            backgroundBG.blocksRaycasts = open;
            // An ease on unscaled time keeps the fade running when timeScale is zero; at 60 fps
            // each frame closes about a third of the remaining gap.
            backgroundBG.alpha = Mathf.Lerp(backgroundBG.alpha, open ? 1 : 0, Time.unscaledDeltaTime * 20);
        }
    }
}
