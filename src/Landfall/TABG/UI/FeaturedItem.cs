/*
 * Shows one featured store catalog entry as a live 3D preview. Setup checks ownership of the
 * bundled items to set the price label. Only when the item ID changes does it rebuild a render
 * texture at twice the image's pixel size, spawn the set's preview prefab in a world container
 * offset by containerIndex, and aim the prefab's camera at that texture. Pointer enter and exit
 * are forwarded to the spawned FeaturedSetVisual. A click starts a purchase through the store UI
 * handler, or opens the MoneyCoins store state when the item can't be afforded.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using PlayFab;
using UnityEngine.EventSystems;
using PlayFab.ClientModels;

namespace Landfall.TABG.UI {
    public class FeaturedItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler {

        public RawImage m_renderTextureImage;
        public TextMeshProUGUI m_itemDisplayNameText;
        public TextMeshProUGUI m_cost;

        string itemID;
        RenderTexture featuredRT;


        Transform featuredShopContrainer;
        FeaturedSetVisual visual;

        public void Setup(CatalogItem item, int containerIndex) {
            // A null item hides the cell and clears itemID, so the next non-null Setup always
            // rebuilds the preview.
            if (item == null) {
                itemID = null;
                gameObject.SetActive(false);
                return;
            }
            ItemSet pack = ItemSetDatabase.GetSet(item.ItemId);

            // owned ends true only when every bundled item passes the ownership check; the loop
            // stops at the first unowned one, and an empty bundle leaves it false.
            bool owned = false;
            foreach (string s in item.Bundle.BundledItems) {
                owned = PlayFabManager.ValidateOwnerShipItem(s);
                if (!owned) break;
            }
            m_cost.text = m_cost.text = owned ? "OWNED" : item.VirtualCurrencyPrices[PlayfabKeys.MONEYCOINS_CURRENCY_KEY].ToString() + " MC";
            this.owned = owned;

            // Price and ownership are refreshed on every call, but the texture and 3D rebuild is
            // skipped when the same item is shown again.
            if (itemID == item.ItemId) return;

            // Render texture setup
            if (featuredRT != null) {
                featuredRT.Release();
                Destroy(featuredRT);
                featuredRT = null;
            }
            // The texture is twice the image's canvas pixel size, e.g. a 300x150 rect gives a
            // 600x300 target, with a 24-bit depth buffer.
            Rect pixelRect = RectTransformUtility.PixelAdjustRect((m_renderTextureImage.GetComponent<RectTransform>()), GetComponentInParent<Canvas>());
            featuredRT = new RenderTexture(Mathf.RoundToInt(pixelRect.width * 2), Mathf.RoundToInt(pixelRect.height * 2), 24);
            featuredRT.format = RenderTextureFormat.ARGB32;
            featuredRT.Create();
            m_renderTextureImage.enabled = true;
            m_renderTextureImage.texture = featuredRT;

            //Over 3d setup
            if (featuredShopContrainer != null) {
                Destroy(featuredShopContrainer.gameObject);
                featuredShopContrainer = null;
                visual = null;
            }
            // Each container index gets its own world position, 200 units apart per index, e.g.
            // index 1 sits at (600, 200, 200).
            Vector3 offset3d = new Vector3(400 + containerIndex * 200, 200, containerIndex * 200);
            featuredShopContrainer = new GameObject("FEATURE SHOP CONTAINER " + item.DisplayName).transform;
            featuredShopContrainer.position = offset3d;

            if (pack.featuredStorePrefab != null) {
                var go = Instantiate(pack.featuredStorePrefab, featuredShopContrainer);
                go.transform.localPosition = Vector3.zero;

                Camera camera = go.GetComponentInChildren<Camera>();
                camera.farClipPlane = 50;
                camera.targetTexture = featuredRT;
                camera.clearFlags = CameraClearFlags.Color;
                // Clearing to fully transparent black lets only the rendered model show through
                // the RawImage.
                camera.backgroundColor = new Color(0, 0, 0, 0);

                visual = go.GetComponentInChildren<FeaturedSetVisual>();
            }

            //UI setup
            gameObject.SetActive(true);

            m_itemDisplayNameText.text = item.DisplayName;
            this.itemID = item.ItemId;            
        }

        public void OnPointerClick(PointerEventData eventData) {
            if (!owned) {
                if (PlayFabManager.CanAfford(itemID)) {
                    PlayfabStoreUIHandler.Instance.TryPurchaseItem(itemID);
                    GetComponentInParent<FMODUnity.StudioEventEmitter>().Play();
                } else {
                    PlayfabStoreUIHandler.Instance.GoToStoreState(PlayfabStoreUIHandler.StoreState.MoneyCoins);
                }
            }
        }

        /// <summary>
        /// Starts true so clicks do nothing until Setup has decided ownership.
        /// </summary>
        bool owned = true;

        public void OnPointerEnter(PointerEventData eventData) {
            visual?.OnMouseEnterUI();
        }

        public void OnPointerExit(PointerEventData eventData) {
            visual?.OnMouseExitUI();
        }
    }
}
