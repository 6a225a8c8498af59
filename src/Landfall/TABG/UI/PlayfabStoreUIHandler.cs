/*
 * Drives the in-menu store: it reads the thrift, weekly and money-coin lists from PlayFabManager
 * and paints them into pooled thrift tiles, fixed featured slots or freshly spawned coin-pack
 * objects. Key actions registered in Start call OnStoreGotten and OnTimeStampGotten when store
 * data, inventory or rotation timestamps arrive, and repainting goes through GoToStoreState with
 * the last remembered page. Update counts down to both rotations and, once one expires, starts a
 * refresh coroutine on the root MenuClock; the waiting flags and the single updatingCorutine field
 * allow only one refresh at a time. Gear previews come from 25 off-screen character rigs reached
 * by slot index through the static Instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PlayFab.ClientModels;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Landfall.TABG.UI
{
	public class PlayfabStoreUIHandler : MonoBehaviour
	{
		/// <summary>
		/// Main shows the thrift and featured sections, MoneyCoins the currency packs;
		/// GoToStoreState turns on every storeStates parent whose state matches and turns off the
		/// rest.
		/// </summary>
		public enum StoreState { Main, MoneyCoins }

		[Serializable]
		public struct StoreStateWrapper
		{
			public StoreState storeState;
			public GameObject parent;
		}
		/// <summary>
		/// Set in Awake, but the static gear-camera helpers also find it with FindObjectOfType when
		/// a StoreItem asks for a preview before this component has woken.
		/// </summary>
		public static PlayfabStoreUIHandler Instance;

		/// <summary>
		/// True while a new rotation timestamp is awaited; Update starts a refresh only while the
		/// matching flag is false, so no refresh restarts before OnTimeStampGotten has parsed a
		/// fresh stamp.
		/// </summary>
		bool waitingForThriftNewTimestamp = true;
		bool waitingForWeeklyNewTimestamp = true;

		public StoreStateWrapper[] storeStates = new StoreStateWrapper[0];

		/// <summary>
		/// Kept so OnStoreGotten repaints whichever page was last open.
		/// </summary>
		StoreState storeState;

		/// <summary>
		/// Holds only coin-pack objects, which are destroyed and respawned on each paint, unlike
		/// the pooled thrift tiles in m_storeItems.
		/// </summary>
		List<GameObject> m_spawnedObjects = new List<GameObject>();
		List<StoreItem> m_storeItems = new List<StoreItem>();

		[SerializeField] Transform m_ThriftShopParent;
		[SerializeField] Transform m_moneyCoinsPackParent;
		/// <summary>
		/// Featured slot i shows weekly item i, so there must be at least as many slots as weekly
		/// items or PaintStore indexes past the array.
		/// </summary>
		[SerializeField] FeaturedItem[] m_FeaturedSlots;
		[SerializeField] GameObject m_gearPlayerPrefab;
		[SerializeField] GameObject m_ThriftShopPrefab;
		[SerializeField] GameObject m_moneyCoinsPackPrefab;
		[SerializeField] TextMeshProUGUI m_thriftShopCountdownTimer;
		[SerializeField] TextMeshProUGUI m_weeklyShopCountdownTimer;
		[SerializeField] TextMeshProUGUI m_thriftShopSelectedText;
		[FormerlySerializedAs("m_storePopup")]
		[SerializeField] ItemPopup m_ItemPopup;

		List<CatalogItem> m_ThriftShop;
		List<CatalogItem> m_WeeklyShop;
		List<CatalogItem> m_MoneyCoinPacks;

		/// <summary>
		/// Filled once with 25 preview rigs; a rig's index is the thrift slot index passed to
		/// SetupGearCamera.
		/// </summary>
		List<GearCameraWrapper> m_gearCameras = new List<GearCameraWrapper>();

		/// <summary>
		/// UTC instants of the next rotations; until a parse succeeds they hold DateTime.MinValue,
		/// which Update reads as already expired.
		/// </summary>
		DateTime m_NextThriftTimeStamp;
		DateTime m_NextWeeklyTimeStamp;

		void Awake()
		{
			Instance = this;
			InitGearCameras();

			// Parses whatever timestamps title data already holds, clearing each waiting flag only
			// if both stamps parse.
			OnTimeStampGotten(true); //Set default bools.
			OnTimeStampGotten(false);
		}

		void Start()
		{
			InitActions();
		}

		public void InitActions()
		{
			// Inventory updates repaint too, since ownership decides a tile's OWNED label.
			PlayFabManager.AddKeyAction(PlayfabKeys.THRIFTSHOP_GOTTEN_KEY, OnStoreGotten);
			PlayFabManager.AddKeyAction(PlayfabKeys.PLAYER_INVENTORY_GOT_KEY, OnStoreGotten);

			// A thrift timestamp passes weekly = false and so clears the thrift flag; the weekly
			// one clears the weekly flag.
			PlayFabManager.AddKeyAction(PlayfabKeys.THRIFT_SHOP_NEXT_TIME_STAMP_KEY, () => OnTimeStampGotten(false));
			PlayFabManager.AddKeyAction(PlayfabKeys.WEEKLY_SHOP_NEXT_TIME_STAMP_KEY, () => OnTimeStampGotten());
		}

		void OnEnable()
		{
			// Lists are re-read every time the store is shown, and it always opens on the Main
			// page.
			GetShops();
			if (m_ThriftShop != null)
				foreach (var item in m_ThriftShop)
					Debug.Log("THrift shop items in store> " + item.ItemId);
			if (m_WeeklyShop != null)
				foreach (var item in m_WeeklyShop)
					Debug.Log("Weekly shop items in store> " + item.ItemId);


			GoToStoreState(StoreState.Main);
		}

		void GetShops()
		{
			m_ThriftShop = PlayFabManager.GetThriftShopItems();
			m_WeeklyShop = PlayFabManager.GetWeeklyShopItems();
			m_MoneyCoinPacks = PlayFabManager.GetMoneyCoinPacks();
		}

		/// <summary>
		/// Store items are pooled by index and never destroyed. New ones are spawned only when an
		/// index is past the end of the pool, so slot i reuses m_storeItems[i] and its gear camera i.
		/// </summary>
		void PaintStore()
		{
			Debug.Log("Painting Store");
			GearDatabase gearDB = GearDatabase.Instance;

			if (m_ThriftShop != null) {

				for (int i = 0; i < m_ThriftShop.Count; i++) {
					if (m_ThriftShop[i] == null) continue;
					string itemClass = m_ThriftShop[i].ItemClass;
					if (itemClass == PlayfabKeys.CLOTHING_ITEM_CLASS_KEY) {
						GearDataEntry gear;
						if (gearDB.TryGetGearItemFromCatalog(m_ThriftShop[i], out gear)) {
							// This appends until the pool covers index i, even when items of other
							// classes skipped earlier indices.
							while (m_storeItems.Count <= i)
								m_storeItems.Add(Instantiate(m_ThriftShopPrefab, m_ThriftShopParent).GetComponent<StoreItem>());
							m_storeItems[i].Setup(m_ThriftShop[i], gear, i);
						}
						else {
							// Throwing stops the paint here, so later tiles keep their previous
							// contents and visibility.
							throw new System.Exception("FAILED TO GET GEAR FROM CATALOG ITEM: " + m_ThriftShop[i].ItemId);
						}
					}
					else if (itemClass == PlayfabKeys.VOICE_ITEM_CLASS_KEY) {
						// Voice items share the same pool and index but show a sprite instead of a
						// camera preview.
						while (m_storeItems.Count <= i)
							m_storeItems.Add(Instantiate(m_ThriftShopPrefab, m_ThriftShopParent).GetComponent<StoreItem>());
						var b = CatchPhraseBank.Instance.GetVoiceFromItemID(m_ThriftShop[i].ItemId);
						m_storeItems[i].Setup(m_ThriftShop[i], b, i);
					}
				}
				// Hides pooled tiles past the list end or whose item is null or of another class;
				// e.g. 6 pooled tiles and a 4-item list whose item 2 is another class leaves 0, 1
				// and 3 active and 2, 4, 5 hidden.
				for (int i = 0; i < m_storeItems.Count; i++)
					m_storeItems[i].gameObject.SetActive(i < m_ThriftShop.Count && m_ThriftShop[i] != null
						&& (m_ThriftShop[i].ItemClass == PlayfabKeys.CLOTHING_ITEM_CLASS_KEY || m_ThriftShop[i].ItemClass == PlayfabKeys.VOICE_ITEM_CLASS_KEY));
			}
			//Paint Featured Items.
			if (m_WeeklyShop != null) {
				for (int i = 0; i < m_WeeklyShop.Count; i++) {
					m_FeaturedSlots[i].Setup(m_WeeklyShop[i], i);
				}
				// Slots past the weekly list are set up with null; e.g. 2 weekly items and 4 slots
				// empty slots 2 and 3.
				for (int i = m_WeeklyShop.Count; i < m_FeaturedSlots.Length; i++)
					m_FeaturedSlots[i].Setup(null, i);
			}
		}

		void ClearSpawnedObjects()
		{
			for (int i = 0; i < m_spawnedObjects.Count; i++)
				Destroy(m_spawnedObjects[i]);
			m_spawnedObjects.Clear();

		}
		void PaintMoneyCoinPacks()
		{
			ClearSpawnedObjects();
			if (m_MoneyCoinPacks == null)
				return;
			for (int i = 0; i < m_MoneyCoinPacks.Count; i++) {
				// MoneyCoinPack.Setup's return value is what gets tracked and later destroyed by
				// ClearSpawnedObjects.
				m_spawnedObjects.Add(Instantiate(m_moneyCoinsPackPrefab, m_moneyCoinsPackParent).GetComponent<MoneyCoinPack>().Setup(m_MoneyCoinPacks[i]));
			}
		}

		void OnTimeStampGotten(bool weekly = true)
		{
			Debug.LogError("ON TIMESTAMP GOTTEN! LOOP CAN RUN AGAIN!");
			// Both stamps are re-parsed on either callback as invariant-culture UTC text;
			// successful is true only when both parse, and if the thrift parse fails the && skips
			// the weekly one, leaving its old value.
			bool successful = DateTime.TryParse(PlayFabManager.GetTitleDataKey(PlayfabKeys.THRIFT_SHOP_NEXT_TIME_STAMP_KEY), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal, out m_NextThriftTimeStamp);
			successful = successful && DateTime.TryParse(PlayFabManager.GetTitleDataKey(PlayfabKeys.WEEKLY_SHOP_NEXT_TIME_STAMP_KEY), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal, out m_NextWeeklyTimeStamp);

			// Only the calling shop's flag changes; the other keeps its state.
			if (weekly)
				waitingForWeeklyNewTimestamp = !successful;
			else
				waitingForThriftNewTimestamp = !successful;

			if (!successful) {
				Debug.LogError("FAILED TO PARSE TIME STAMP");
			}

		}

		void OnStoreGotten()
		{
			this.GetShops();

			// While hidden nothing repaints; OnEnable paints fresh on the next show.
			if (gameObject.GetActive()) {
				GoToStoreState(storeState);
			}
		}

		void OnDestroy()
		{
			PlayFabManager.RemoveKeyAction(PlayfabKeys.THRIFTSHOP_GOTTEN_KEY, OnStoreGotten);
			PlayFabManager.RemoveKeyAction(PlayfabKeys.PLAYER_INVENTORY_GOT_KEY, OnStoreGotten);
		}

		public void GoToMoneyCoinsPacks()
		{
			GoToStoreState(StoreState.MoneyCoins);
		}
		public void GoToMainStore()
		{
			GoToStoreState(StoreState.Main);
		}

		public void GoToStoreState(StoreState state)
		{
			for (int i = 0; i < storeStates.Length; ++i) {
				storeStates[i].parent.SetActive(storeStates[i].storeState == state);
			}

			switch (state) {
				case StoreState.Main:
					PaintStore();
					break;
				case StoreState.MoneyCoins:
					PaintMoneyCoinPacks();
					break;
			}
			// Stored after painting, so OnStoreGotten repeats this page.
			storeState = state;
		}

		void Update()
		{
			// Example: 1 day 3 h 5 m 9 s left shows "1D 3H 5M 9S "; under a day the D part is
			// dropped.
			TimeSpan thriftTimeStamp = m_NextThriftTimeStamp - DateTime.UtcNow;
			string str = "";
			if (thriftTimeStamp.TotalSeconds <= 0) {
				str = "UPDATING";

				// updatingCorutine is shared by both shops, so while one refresh is pending the
				// other's expiry waits and is retried on a later frame.
				if (!waitingForThriftNewTimestamp && updatingCorutine == null) {
					// Running it on the root MenuClock keeps it going when this panel's GameObject
					// is deactivated, which would stop a coroutine started on this component.
					updatingCorutine = transform.root.GetComponent<MenuClock>().StartCoroutine(UpdateThriftStoreCorutine());
					//Loop it
				}
			}
			else {
				if (thriftTimeStamp.Days > 0)
					str += thriftTimeStamp.Days + "D ";

				str += thriftTimeStamp.Hours + "H ";
				str += thriftTimeStamp.Minutes + "M ";
				str += thriftTimeStamp.Seconds + "S ";
			}

			m_thriftShopCountdownTimer.text = str;

			str = "";

			var weeklyTimeStamp = m_NextWeeklyTimeStamp - DateTime.UtcNow;
			if (weeklyTimeStamp.TotalSeconds <= 0) {
				str = "UPDATING";
				if (!waitingForWeeklyNewTimestamp && updatingCorutine == null) {
					updatingCorutine = transform.root.GetComponent<MenuClock>().StartCoroutine(UpdateWeeklyStoreCorutine());
					//Loop it
				}
			}
			else {
				if (weeklyTimeStamp.Days > 0)
					str += weeklyTimeStamp.Days + "D ";
				str += weeklyTimeStamp.Hours + "H ";
				str += weeklyTimeStamp.Minutes + "M ";
				str += weeklyTimeStamp.Seconds + "S ";
			}

			m_weeklyShopCountdownTimer.text = str;
		}

		/// <summary>
		/// The one refresh in flight; cleared after the 5 s wait, before the requests go out.
		/// </summary>
		Coroutine updatingCorutine;
		// Wait for time to pass, get new timestamp
		IEnumerator UpdateThriftStoreCorutine()
		{
			// Raising the flag first keeps Update from starting another refresh until
			// OnTimeStampGotten clears it.
			waitingForThriftNewTimestamp = true;
			yield return new WaitForSecondsRealtime(5f);
			updatingCorutine = null;

			// Requests the next thrift timestamp, handing over a callback that starts this
			// coroutine again on MenuClock, then requests fresh shop lists.
			PlayFabManager.GetThriftShopTimeStampTitleData(() => { transform.root.GetComponent<MenuClock>().StartCoroutine(UpdateThriftStoreCorutine()); });
			PlayFabManager.GetShops();
		}

		IEnumerator UpdateWeeklyStoreCorutine()
		{
			// Mirrors the thrift coroutine for the weekly stamp and flag.
			waitingForWeeklyNewTimestamp = true;
			yield return new WaitForSecondsRealtime(5f);

			updatingCorutine = null;
			PlayFabManager.GetWeeklyTimeStampTitleData(() => { transform.root.GetComponent<MenuClock>().StartCoroutine(UpdateWeeklyStoreCorutine()); });
			PlayFabManager.GetShops();
		}

		public void TryPurchaseItem(string itemID)
		{
			// Only opens ItemPopup's confirmation for the catalog item found by store ID.
			CatalogItem item = PlayFabManager.GetCatalogItemFromStoreID(itemID);
			m_ItemPopup.ShowConfirmPurchage(item);
		}

		void InitGearCameras()
		{
			// Keeps the rigs from being built twice when SetupGearCamera already built them before
			// Awake.
			if (m_gearCameras != null && m_gearCameras.Count > 0)
				return;
			int numberofIcons = 25;
			for (int i = 0; i < numberofIcons; i++) {
				// Each rig sits 100 units further along -x and +y, e.g. rig 3 at (-800, 300,
				// -500), so no two rigs share a spot.
				Vector3 pos = new Vector3(-500 - (i * 100), i * 100, -500);
				GameObject character = Instantiate(m_gearPlayerPrefab, pos, Quaternion.Euler(0, 180, 0));
				Camera gearCam = character.GetComponentInChildren<Camera>();
				// Cameras stay off until SetupGearCamera gives one a target texture.
				gearCam.enabled = false;

				m_gearCameras.Add(new GearCameraWrapper(gearCam, character));
			}
		}

		/// <summary>
		/// Dresses preview rig `index` in the gear and renders it into textureImage. The texture is
		/// twice the image's pixel size, for example 128x128 px gives 256x256. A new RenderTexture
		/// is made on every call, and the rig's previous one is destroyed.
		/// </summary>
		public static void SetupGearCamera(GearDataEntry gear, int index, RawImage textureImage)
		{
			// Covers calls made before Awake; the true argument lets FindObjectOfType find an
			// inactive handler.
			if (Instance == null) {
				Instance = FindObjectOfType<PlayfabStoreUIHandler>(true);
				Instance.InitGearCameras();
			}
			//copy the texture's adjusted rect
			Rect rect = RectTransformUtility.PixelAdjustRect(textureImage.GetComponent<RectTransform>(), textureImage.GetComponentInParent<Canvas>());

			// index must be below 25, the rig count.
			GearCameraWrapper wrapper = Instance.m_gearCameras[index];

			// Destroying the old texture first keeps every repaint from leaving an orphaned
			// RenderTexture behind.
			if (wrapper.cam.targetTexture != null)
				Destroy(wrapper.cam.targetTexture);
			RenderTexture texture = new RenderTexture(Mathf.RoundToInt(rect.width * 2), Mathf.RoundToInt(rect.height * 2), 24);
			texture.format = RenderTextureFormat.ARGB32;
			texture.Create();

			CharacterGearHandler gearHandler = wrapper.clothedCharacter.GetComponentInChildren<CharacterGearHandler>();
			// Stripping the rig first keeps gear from an earlier item off this preview.
			gearHandler.RemoveAllGear();
			gearHandler.AttachGear(gear.m_gear, false);

			wrapper.cam.targetTexture = texture;
			wrapper.cam.enabled = true;

			wrapper.clothedCharacter.GetComponentInChildren<ThriftShopCharacter>().Setup(gear.m_gear.GearT, gear.m_gear);

			textureImage.texture = texture;
		}

		/// <summary>
		/// Same as the single-item overload, but dresses the rig in every entry of gear and sets up
		/// ThriftShopCharacter as ARMOR with no gear.
		/// </summary>
		public static void SetupGearCamera(GearDataEntry[] gear, int index, RawImage textureImage)
		{
			if (Instance == null) {
				Instance = FindObjectOfType<PlayfabStoreUIHandler>(true);
				Instance.InitGearCameras();
			}
			//copy the texture's adjusted rect
			Rect rect = RectTransformUtility.PixelAdjustRect(textureImage.GetComponent<RectTransform>(), textureImage.GetComponentInParent<Canvas>());

			GearCameraWrapper wrapper = Instance.m_gearCameras[index];

			if (wrapper.cam.targetTexture != null)
				Destroy(wrapper.cam.targetTexture);
			RenderTexture texture = new RenderTexture(Mathf.RoundToInt(rect.width * 2), Mathf.RoundToInt(rect.height * 2), 24);
			texture.format = RenderTextureFormat.ARGB32;
			texture.Create();
			CharacterGearHandler gearHandler = wrapper.clothedCharacter.GetComponentInChildren<CharacterGearHandler>();
			gearHandler.RemoveAllGear();
			for (int i = 0; i < gear.Length; i++) {
				gearHandler.AttachGear(gear[i].m_gear, false);
			}

			wrapper.cam.targetTexture = texture;
			wrapper.cam.enabled = true;
			wrapper.clothedCharacter.GetComponentInChildren<ThriftShopCharacter>().Setup(Gear.GearType.ARMOR, null);

			textureImage.texture = texture;
		}

		private void LateUpdate()
		{
			// The label slides toward 90 units above the hovered tile; a factor of 15 × unscaled
			// delta, about 0.25 at 60 fps, closes a quarter of the gap each frame regardless of
			// time scale.
			if (selectedStoreItem != null) {
				var selectedParentRect = m_thriftShopSelectedText.transform as RectTransform;
				var selectedPos = (selectedStoreItem.transform as RectTransform).anchoredPosition + Vector2.up * 90;
				var currentSelectedPos = selectedParentRect.anchoredPosition;

				selectedParentRect.anchoredPosition = Vector3.Lerp(currentSelectedPos, selectedPos, 15 * Time.unscaledDeltaTime);
				m_thriftShopSelectedText.enabled = true;
			}
			else {
				m_thriftShopSelectedText.enabled = false;
			}
		}

		StoreItem selectedStoreItem;
		public void SelectThiftStoreItem(StoreItem storeItem)
		{
			this.selectedStoreItem = storeItem;
			this.m_thriftShopSelectedText.text = storeItem.m_itemDisplayNameText.text;
		}
		public void UnselectThiftStoreItem(StoreItem storeItem)
		{
			// Clears only when the leaving tile is the selected one, so a late exit from one tile
			// can't hide the label of the next.
			if (selectedStoreItem == storeItem)
				selectedStoreItem = null;
		}

		/// <summary>
		/// Both static helpers need Instance set and index within the 25 rigs.
		/// </summary>
		public static void SetGearCameraColor(int index, Color selectedColor) 
		{
			Instance.m_gearCameras[index].cam.backgroundColor = selectedColor;
		}

		public static Color GetGearCameraColor(int index) 
		{
			return Instance.m_gearCameras[index].cam.backgroundColor;
		}

		/// <summary>
		/// Pairs a preview rig with the camera found under it.
		/// </summary>
		class GearCameraWrapper
		{
			public Camera cam;
			public GameObject clothedCharacter;

			public GearCameraWrapper(Camera cam, GameObject clothedCharacter)
			{
				this.clothedCharacter = clothedCharacter;
				this.cam = cam;
			}
		}
	}
}
