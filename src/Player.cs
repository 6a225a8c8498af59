/*
 * Holds the references one player character needs and the helpers other code calls on it: aiming
 * the look transforms, teleporting the rig, keeping named float values, applying stat modifiers
 * that rescale rigidbodies, and a short attack lockout. Awake calls Initialize itself only outside
 * network matches and boss fights, using HasControl to decide whether the character is local. It
 * then always creates the Inventory and looks up the yaw and pitch transforms. A local Initialize
 * makes this the static localPlayer and sets up the character camera and inventory UI. Start
 * registers the player with GangstaModeHandler and the spawn action, and OnDestroy unregisters it.
 */
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using PlayFab;
using PlayFab.ClientModels;
using FMODUnity;
using System;
using PlayFab.MultiplayerModels;
using EasyRoads3Dv3;
using Landfall.Network;
using Sirenix.Serialization;
using Unity.Analytics;
using UnityStandardAssets.ImageEffects;
using UnityEngine.Serialization;
#pragma warning disable CS0618
public class Player : MonoBehaviour
{
	public bool neverLand;
	public bool isLookingDown;

	public bool isSimplified;
	public CharacterStatMods stats;
	/// <summary>
	/// Name/value pairs read by LoadFloat and written by SaveFloat. SaveFloat overwrites an
	/// existing name before it would add one, so each name appears at most once.
	/// </summary>
	private List<SavedFloat> savedFloats = new List<SavedFloat>();
	public static Player spectatingPlayer;
	/// <summary>
	/// Assigned by Initialize(true). GetNetWorkOwner returns it for any object outside network
	/// matches, and Start compares against it to decide on local spawning.
	/// </summary>
	public static Player localPlayer;
	public bool isFriendly = true;
	public Inventory m_inventory;
	public AnimationHandler anim;
	public Transform playerDir;
	public Transform xRot;
	public Transform yRot;

	private bool m_forceHolster;



	[HideInInspector]
	public static bool usingInterface;

	public Material redMat;

	[HideInInspector]
	public Sitting m_sitting;
	[HideInInspector]
	public InteractionHandler m_interactionHandler;
	[HideInInspector]
	public PlayerCamera m_playerCamera;
	[HideInInspector]
	public HasControl m_hasControl;
	[HideInInspector]
	public Torso m_torso;
	[HideInInspector]
	public StandingDataHandler standingData;
	[HideInInspector]
	public Healing m_healing;
	[HideInInspector]
	public CharacterGearHandler m_characterGearHandler;
	[HideInInspector]
	public HandRight m_rightHand;
	[HideInInspector]
	public Head m_head;
	[HideInInspector]
	public StudioListener m_studioListener;
	[HideInInspector]
	public PlayerEffects playerEffects;
	[HideInInspector]
	public PlayerDeath m_playerDeath;
	[HideInInspector]
	public Resurection m_resurection;
	[HideInInspector]
	public AltarReviveHandler m_altarSummon;
	[HideInInspector]
	public RigidbodyHolder rigHolder;
	[HideInInspector]
	public CurseHandler curseHandler;



	[HideInInspector]
	public Hip m_hip;

	public Action<GameObject> ThrowGrenadeAction;
	public Action<ProjectileHit[], Gun, int> ShootProjectilesAction;
	public Action<ProjectileHit[], ShootDirectionWrapper, int> networkShootAction;
	public Action<ProjectileHit, GameObject> SpawnProjectileFromGunAction;
	public Action<ProjectileHit, Gun> SpawnProjectileAction;
	public Action<GameObject> ShootAction;

	[HideInInspector]
	public Holding m_holding;
	[HideInInspector]
	public GroundPickup m_groundPickup;
	[HideInInspector]
	public WeaponDebugger m_weaponDebugger;
	[HideInInspector]
	public WeaponHandler m_weaponHandler;
	[HideInInspector]
	public CameraMovement m_cameraMovement;
	internal bool registeredRingMaterials;

	[SerializeField]
	private GameObject m_SpawnedInventory;

	[SerializeField]
	public Player2dSFX m_player2dSFX;
    public Damagable bodyDamagable;
    public Damagable headDamagable;


    /// <summary>
    /// Turns xRot with the horizontal part of the direction from the head and yRot with the full
    /// direction. With the target 3 ahead and 4 above the head, look is (0,4,3) and flatLook is
    /// (0,0,3), so xRot faces level and yRot pitches upward. ignoreY makes yRot level too. A
    /// nonzero lerpSpeed moves only that fraction of the way on each call.
    /// </summary>
    internal void LookAt(Vector3 position, bool ignoreY = false, float lerpSpeed = 0)
    {
        Vector3 look = position - m_head.transform.position;
        Vector3 flatLook = look;
        flatLook.y = 0;
        if (ignoreY)
            look = flatLook;

        if (lerpSpeed != 0)
        {
            xRot.rotation = Quaternion.Lerp(xRot.rotation, Quaternion.LookRotation(flatLook), lerpSpeed);
            yRot.rotation = Quaternion.Lerp(yRot.rotation, Quaternion.LookRotation(look), lerpSpeed);
        }
        else
        {
            xRot.rotation = Quaternion.LookRotation(flatLook);
            yRot.rotation = Quaternion.LookRotation(look);
        }
    }
    /// <summary>
    /// Counts down in Update and can end slightly below zero, e.g. 0.1 minus a 0.3 frame gives
    /// -0.2, after which it stays put.
    /// </summary>
    public float cantAttackFor;
    private void Update()
    {
        if (cantAttackFor > 0)
            cantAttackFor -= Time.deltaTime;
    }



    /// <summary>
    /// True when any one of the listed menu, map or minigame flags is set.
    /// </summary>
    public static bool IsInterface()
    {
        if (usingInterface)
            return true;
        if (MapHandler.isMiniMap)
            return true;
        if (BlessingsMenu.IsOpen)
            return true;
        if (CA_BuyMenu.IsOpen)
            return true;
        if (Minigame_Healing.isHealing)
            return true;
        return false;
    }
	/// <summary>
	/// Linear search by name; returns defaultValue when no entry has been saved under that name.
	/// </summary>
	internal float LoadFloat(string floatName, float defaultValue = 0f)
	{
		for (int i = 0; i < savedFloats.Count; i++)
		{
			if (savedFloats[i].floatName == floatName)
			{
				return savedFloats[i].value;
			}
		}
		return defaultValue;
	}

	/// <summary>
	/// Offline, every object maps to the local player. In network matches the owner is found
	/// through NetworkOwner.OwnerRoot, and null is returned when there is no NetworkOwner or no
	/// root.
	/// </summary>
	internal static Player GetNetWorkOwner(GameObject objectAsking)
	{
		if (!PhotonServerConnector.IsNetworkMatch)
		{
			return localPlayer;
		}
		NetworkOwner component = objectAsking.GetComponent<NetworkOwner>();
		if (component == null || component.OwnerRoot() == null)
		{
			return null;
		}
		return component.OwnerRoot().GetComponent<Player>();
	}

	internal void SaveFloat(string floatName, float valueToSave)
	{
		for (int i = 0; i < savedFloats.Count; i++)
		{
			if (savedFloats[i].floatName == floatName)
			{
				savedFloats[i].value = valueToSave;
				return;
			}
		}
		savedFloats.Add(new SavedFloat(floatName, valueToSave));
	}

	[SerializeField]
	private GameObject m_inventoryPrefab;

	private Transform m_playerModel;

	private UICharacterCamera m_characterCamera;

	[HideInInspector]
	public BlessingsMenu BlessingMenu { get; private set; }

	/// <summary>
	/// Setting true also clears the current weapon slot to None; setting false only clears the flag
	/// and re-equips nothing.
	/// </summary>
	public bool ForceHolster
	{
		get => this.m_forceHolster;
		set
		{
			if (value)
			{
				this.m_weaponHandler.CurrentWeapon = Pickup.EquipSlots.None;
			}
			this.m_forceHolster = value;
		}
	}

	public Torso Torso
	{
		get => this.m_torso;
	}

	/// <summary>
	/// Searches the children on every access instead of returning the cached m_hip; MovePlayer
	/// relies on this.
	/// </summary>
	public Hip Hip
	{
		get => this.transform.GetComponentInChildren<Hip>();
	}

	public InputHandler input;
	public Skydiving skyDiving;

	[HideInInspector]
	public FootRight footRight;
	[HideInInspector]
	public FootLeft footLeft;

    internal VehicleFollower vehicleFollower;

    private void Awake()
    {
        HasControl componentInChildren = base.GetComponent<HasControl>();
        // Offline and outside boss fights, Initialize runs here and HasControl picks local or
        // remote. Otherwise only the weapon debugger is disabled, if it is already referenced.
        if (!PhotonServerConnector.IsNetworkMatch && !BossFightHandler.IN_BOSS_FIGHT)
        {
            if (componentInChildren.hasControl)
            {
                this.Initialize(true);
            }
            else
            {
                this.Initialize(false);
            }
        }
        else if (this.m_weaponDebugger)
        {
            this.m_weaponDebugger.enabled = false;
        }
        
        m_inventory = new Inventory();
        input = GetComponent<InputHandler>();
        standingData = GetComponent<StandingDataHandler>();
        m_inventory.Initialize(this);
        anim = GetComponent<AnimationHandler>();
        xRot = GetComponentInChildren<TABG.RotateByMouseInput>().transform;
        yRot = GetComponentInChildren<TABG.MouseYLook>().transform;



        // playerDir shares the yaw transform, so it follows horizontal turning only.
        playerDir = xRot.transform;
    }

	/// <summary>
	/// Moves the root by the hip's offset so the hip lands on newPos. With the hip at (10,0,5) and
	/// newPos (12,0,5), the root moves +2 in x. With posIsDelta, newPos is used directly as the
	/// offset. Each child MakeSureIDontGoThroughThings is reset after the move.
	/// </summary>
	public void MovePlayer(Vector3 newPos, bool posIsDelta = false)
	{
		Vector3 position = Hip.transform.position;
		Vector3 position2 = newPos - position;
		if (posIsDelta)
		{
			position2 = newPos;
		}
		transform.position += position2;
		foreach (MakeSureIDontGoThroughThings makeSureIDontGoThroughThings in transform.GetComponentsInChildren<MakeSureIDontGoThroughThings>())
		{
			makeSureIDontGoThroughThings.ResetMe();
		}
	}

	public void Initialize(bool local)
	{
        vehicleFollower = GetComponentInChildren<VehicleFollower>();
		skyDiving = GetComponent<Skydiving>();
		playerEffects = GetComponentInChildren<PlayerEffects>();
		this.m_sitting = base.GetComponent<Sitting>();
		this.m_interactionHandler = base.GetComponent<InteractionHandler>();
		this.m_playerModel = base.transform.FindChildRecursively("TabsUnit");
		this.m_playerCamera = base.transform.GetComponentInChildren<PlayerCamera>(true);
		this.m_hasControl = base.transform.GetComponent<HasControl>();
		this.m_torso = base.transform.GetComponentInChildren<Torso>();
		this.m_hip = base.transform.GetComponentInChildren<Hip>();
		footLeft = this.transform.GetComponentInChildren<FootLeft>();
		footRight = this.transform.GetComponentInChildren<FootRight>();
		this.m_holding = base.GetComponent<Holding>();
		this.m_weaponDebugger = base.GetComponent<WeaponDebugger>();
		this.m_weaponHandler = base.GetComponent<WeaponHandler>();
		this.m_healing = base.GetComponent<Healing>();
		this.m_characterGearHandler = base.GetComponent<CharacterGearHandler>();
		this.m_rightHand = base.GetComponentInChildren<HandRight>();
		this.m_head = base.GetComponentInChildren<Head>();
		this.m_playerDeath = base.GetComponent<PlayerDeath>();
		this.curseHandler = base.GetComponent<CurseHandler>();
		this.m_studioListener = this.m_playerCamera.GetComponent<StudioListener>();
		this.m_player2dSFX = base.GetComponentInChildren<Player2dSFX>();
		this.m_resurection = base.GetComponent<Resurection>();
		this.m_altarSummon = base.GetComponent<AltarReviveHandler>();
		this.m_cameraMovement = GetComponentInChildren<CameraMovement>();
		this.BlessingMenu = GetComponentInChildren<BlessingsMenu>();
		this.rigHolder = GetComponent<RigidbodyHolder>();
		// Only the local player's FMOD listener stays enabled.
		this.m_studioListener.enabled = local;
		if (local)
		{
			Player.localPlayer = this;
			// The head and the model root are put on layer 13 only for the local character.
			this.m_head.gameObject.SetLayerRecursively(13, -1, false);
			this.m_playerModel.gameObject.layer = 13;
            this.m_characterCamera = base.GetComponentInChildren<UICharacterCamera>();
            this.m_characterCamera.Initialize();

            // Outside the MainMenu scene, the inventory UI prefab is instantiated once. Later
            // local players are handed to the existing InventoryUI instance.
            if (SceneManager.GetActiveScene().name != "MainMenu")
            {
                if (InventoryUI.instance == null)
                {
                    Instantiate(this.m_inventoryPrefab);
                }
                else
                {
                    InventoryUI.SetNewPlayer(this);
                }
            }
        }
	}

	/// <summary>
	/// The local player gets SpawnLocalPlayer before the SpawnPlayer call that every player gets.
	/// Both calls are skipped when no spawn action instance exists.
	/// </summary>
	private void Start()
	{
		GlobalInstance<GangstaModeHandler>.Instance.RegisterNewPlayer(this);
		if (Player.localPlayer == this)
		{
			GM_SpawnPlayerAction.instance?.SpawnLocalPlayer(this.gameObject);
		}
		GM_SpawnPlayerAction.instance?.SpawnPlayer(this.gameObject);
	}

	/// <summary>
	/// Does nothing unless an AssignAllStreamers exists. When one does, it is given the hip, the
	/// torso is made kinematic and the root's Gravity is disabled.
	/// </summary>
	public void LockPlayer()
	{
		AssignAllStreamers assignAllStreamers = UnityEngine.Object.FindObjectOfType<AssignAllStreamers>();
		if (assignAllStreamers)
		{
			assignAllStreamers.AssignToStreamer(this.m_hip.transform);
			this.Torso.GetComponent<Rigidbody>().isKinematic = true;
			base.transform.root.GetComponent<Gravity>().enabled = false;
		}
	}

	/// <summary>
	/// The HasInstance check keeps teardown from calling a GangstaModeHandler that no longer
	/// exists.
	/// </summary>
	private void OnDestroy()
	{
		if (GlobalInstance<GangstaModeHandler>.HasInstance)
		{
			GlobalInstance<GangstaModeHandler>.Instance.UnregisterPlayer(this);
		}
		if (m_SpawnedInventory != null)
		{
			Destroy(m_SpawnedInventory);
		}
	}

	/// <summary>
	/// Adds or subtracts the modifiers. Rigs are rescaled only when the modifier changes health or
	/// size and changeSize is set. Self-knockback is always recomputed as 1/Health, so a Health of
	/// 2 gives 0.5.
	/// </summary>
	internal void ChangeStats(CharacterStatMods statMods, bool add, bool changeSize = true)
	{
		if(add)
			stats += statMods;
		else
			stats -= statMods;
		if (statMods.healthAdd != 0 || statMods.sizeMultiplier != 1)
		{
			if (changeSize)
				GetComponentInChildren<RigidbodyToggler>().ScaleRigs(GetHealth());
		}
		stats.selfKnockbackMultiplier = 1 / stats.Health();
	}

	/// <summary>
	/// Same rescale and knockback update as ChangeStats, but unconditional.
	/// </summary>
	internal void StatsChanged()
	{
		GetComponentInChildren<RigidbodyToggler>().ScaleRigs(GetHealth());
		stats.selfKnockbackMultiplier = 1 / stats.Health();
	}

	/// <summary>
	/// Scale factor for the rigs. With Health 1, h is 0 and the result is sizeMultiplier. With
	/// Health 2, 2^0.7 ≈ 1.624, so h ≈ 0.312 and the result is about 1.312 × sizeMultiplier.
	/// </summary>
	private float GetHealth()
	{
		float h = Mathf.Pow(stats.Health(), 0.7f) - 1;
		h *= 0.5f;
		return (1 + h) * stats.sizeMultiplier;
	}


	/// <summary>
	/// Overwrites the remaining time instead of extending it, so calling it with 0.5 while 2
	/// seconds remain shortens the lockout.
	/// </summary>
	internal void DontAttackFor(float duration)
	{
		cantAttackFor = duration;
	}



    public void SetCameraBlur(bool state)
    {
        m_playerCamera.GetComponent<Blur>().enabled = state;
    }
}
