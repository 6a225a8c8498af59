/*
 * Each frame, this finds what the local, unseated player is aiming at: a pickup, an interactable
 * or a downed teammate. It then either acts on an Interact press or highlights the target and
 * fills the prompt text. Pickups go from StartPickup (with an optional hold-to-swap timer) into
 * PickUp, which in a network match only sends a request; otherwise it adds the item to the
 * inventory and destroys the world object. Forwarded network pickups come back through
 * NetworkPickUp with networkForce set. Throws run Throwing, which either requests a network throw
 * or spawns the object through Drop, while NetworkThrow builds a thrown object from network data.
 * The sinceThrow timer is shared state that hides the throw preview and blocks new throws for
 * three seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using System;
using HighlightingSystem;
using Landfall.Network;

public class InteractionHandler : MonoBehaviour
{
	public Pickup m_DebugSpawnWeapon;
	public Pickup setWeapon;
	public Pickup setWeapon2;
	[EventRef]
	public string throwSound;
	public LayerMask groundLayerMask;

	[SerializeField]
	private float maxDistance = 3f;
	/// <summary>
	/// Copied onto the TrejectoryCalculator of objects launched by Throwing and NetworkThrow; plain
	/// drops in Drop use zero for both forces.
	/// </summary>
	public float m_throwingForwardForce = 17;
	public float m_throwingUpForce = 3;


	public Player player;
	private WeaponHandler weaponHandler;
	private Holding holding;
	private Camera cam;

	[HideInInspector]
	public bool getKeyDown;
	[SerializeField]
	private Camera m_Camera;

	/// <summary>
	/// True during the 0.25 second wind-up in Throwing; it blocks a second throw and suspends
	/// HoldHandInPlace.
	/// </summary>
	private bool isThrowing = false;

	private Landfall.Network.NetworkPlayer m_NetworkPlayer;

	public LayerMask m_throwingMask;
	public bool hasTranscended = false;

	[HideInInspector]
	public string m_promptText = string.Empty;

	/// <summary>
	/// Subscribed to OnItemPartialPickedUp in Awake and invoked by PickUp in Partial mode with the
	/// item index.
	/// </summary>
	private Action<int> m_WasPickedUpNetworkAction;

	private void Awake()
	{

		

		weaponHandler = GetComponent<WeaponHandler>();
		holding = GetComponent<Holding>();
		cam = m_Camera;
		// player must be fetched before the camera fallback below, which reads its camera.
		player = GetComponent<Player>();
		// Falls back to the player's camera when no camera was assigned in the inspector.
		if (cam == null)
		{
			cam = player.m_playerCamera.GetComponent<Camera>();
		}

		m_WasPickedUpNetworkAction += OnItemPartialPickedUp;

	}

	private Rigidbody hand;
	/// <summary>
	/// Assigned only for the local player in Start, so HoldHandInPlace returns at once for other
	/// players.
	/// </summary>
	private Transform camera;
	private TABGInput.PlayerActions m_PlayerActions;

	private IEnumerator Start()
	{
		m_NetworkPlayer = GetComponent<Landfall.Network.NetworkPlayer>();
		// Requires a HandRight child carrying a Rigidbody; Throwing and HoldHandInPlace use it.
		hand = GetComponentInChildren<HandRight>().GetComponent<Rigidbody>();

		// m_PlayerActions is set only here, for the local player; LateUpdate and
		// OnHoldingThrowObjectUpdate check for the local player before reading it.
		if (Player.localPlayer == player)
		{
			camera = player.m_playerCamera.transform;
			m_PlayerActions = TABGInput.PlayerActions.Instance;
		}

		// The debug weapon is picked up one frame after Start begins, once the references above
		// are set.
		yield return null;
		if (m_DebugSpawnWeapon)
			PickUp(m_DebugSpawnWeapon);

	}

	public void OnItemPartialPickedUp(int itemIndex)
	{
		InventoryUI.OnPickupPartialCallback(itemIndex);
	}

	private Interactable lastInteractable;
	private PlayerLootArm lootArm;

	private void LateUpdate()
	{
		m_promptText = string.Empty;
		// Also returns when there is no sitting component, since the seated check below
		// dereferences it.
		if (!player || !player.m_sitting) return;
		if (player != Player.localPlayer) return;
		if (TABGChat.inChat) return;
		if (Player.localPlayer.m_playerDeath.isDown) return;

		if (m_PlayerActions.Interact.WasReleased)
			getKeyDown = false;

		// The throw timer advances only on frames that pass the guards above.
		sinceThrow += Time.deltaTime;

		if(player.m_weaponHandler.CurrentWeapon == Pickup.EquipSlots.ThrowableSlot && player.m_weaponHandler.m_throwingObjectPreview != null)
        {
			// The preview stays hidden for the same 3 seconds that OnHoldingThrowObjectUpdate
			// waits before allowing another throw.
			if (sinceThrow < 3)
			{
				player.m_weaponHandler.m_throwingObjectPreview.transform.transform.gameObject.SetActive(false);
			}
			else
            {
				player.m_weaponHandler.m_throwingObjectPreview.transform.transform.gameObject.SetActive(true);
			}
		}

		// Seated players skip the target search, and canNotPickUpAction is not raised for them.
		if (player.m_sitting.isSeated) return;
		Vector3 checkBoxPos = Vector3.zero;

		float checkSize = 0.7f;
		// The ray length scales with the x scale, so a scale of 1 gives 2.6 units. A ground hit
		// puts the probe sphere at the hit point with radius 0.7; a miss places it 2 units ahead
		// of the camera with the smaller radius 0.4.
		if (Physics.Raycast(cam.transform.position, cam.transform.forward, out RaycastHit hit, 2.6f * transform.localScale.x, groundLayerMask, QueryTriggerInteraction.Ignore))
		{
			checkBoxPos = hit.point;
		}
		else
		{
			checkBoxPos = cam.transform.position + cam.transform.forward * 2;
			checkSize = 0.4f;
		}

		// Any candidate closer than 10 units replaces the current one. Distance is measured from
		// the collider's closest point, so a probe inside a collider scores 0.
		float minDistance = 10f;
		Pickup toPickup = null;
		Interactable interactable = null;

		Player deadPlayer = null;
		if (Player.IsInterface() == false)
		{
			foreach (Collider col in Physics.OverlapSphere(checkBoxPos, checkSize))
			{
				// Pickups are found on the collider or any parent, while an interactable must sit
				// on the collider's own object.
				Pickup tmpPickup = col.GetComponentInParent<Pickup>();
				if (tmpPickup && tmpPickup.canInteract)
				{

					float tmpDist = Vector3.Distance(col.ClosestPoint(checkBoxPos), checkBoxPos);
					if (tmpDist < minDistance)
					{
						toPickup = tmpPickup;
						interactable = null;
						deadPlayer = null;
						minDistance = tmpDist;
					}
				}

				Interactable tmpInteractable = col.transform.GetComponent<Interactable>();
				if (tmpInteractable && tmpInteractable.canInteract)
				{

					float tmpDist = Vector3.Distance(col.ClosestPoint(checkBoxPos), checkBoxPos);
					if (tmpDist < minDistance)
					{
						interactable = tmpInteractable;
						toPickup = null;
						deadPlayer = null;
						minDistance = tmpDist;
					}
				}

				// A downed teammate overrides whatever was chosen so far without updating
				// minDistance. For example, with minDistance at 0.3, a later pickup collider at
				// 0.2 clears the teammate again.
				if (col.attachedRigidbody)
				{
					Torso torso = col.attachedRigidbody.GetComponent<Torso>();
					if (torso)
					{
						Player dude = torso.transform.root.GetComponent<Player>();
						if (dude && dude.m_playerDeath.isDown && dude != Player.localPlayer && !dude.m_playerDeath.dead && !Player.localPlayer.m_resurection.isRessing)
						{
							toPickup = null;
							interactable = null;
							deadPlayer = dude;
						}
					}
				}
			}

			// Marks that an interactable is being looked at this frame; if it stays false, the
			// last one gets LookAtExit below.
			bool hiddingInteractable = false;

			// A press acts on the target; the highlight and prompt branches run only on frames
			// without a press, so on a press frame the last interactable also gets LookAtExit.
			if (m_PlayerActions.Interact.WasPressed)
			{
				if (deadPlayer)
				{
					player.m_resurection.RequestRessurection(deadPlayer);
				}
				else if (toPickup)
				{
					if (!toPickup.hasBeenPickedUp)
					{
						// A weapon with no free weapon space goes through the 0.3 second
						// hold-to-swap. pickupCor being non-null stops a second pickup from
						// starting while one runs.
						if(toPickup.weaponType == Pickup.WeaponType.Weapon && !player.m_inventory.HasSpaceForWeapon(toPickup))
                        {
							if (pickupCor == null)
								pickupCor = StartCoroutine(StartPickup(toPickup, true));
						}
						else
                        {
							if (pickupCor == null)
								pickupCor = StartCoroutine(StartPickup(toPickup));
						}
					}
						
				}
				else if (interactable)
				{
					interactable.Interact();
				}

			}
			else if (deadPlayer)
			{
				deadPlayer.transform.GetOrAddComponent<Highlighter>().On(Color.white);
				m_promptText = "PRESS [ " + TABGInput.PlayerActions.GetCurrentBinds(TABGInput.PlayerActions.Instance.m_Interact) + " ] TO RESSURECT TEAM MATE";
			}
			else if (toPickup)
			{
				canPickUpAction?.Invoke(toPickup);
				toPickup.transform.GetOrAddComponent<Highlighter>().On(Color.white);
			}
			else if (interactable)
			{
				m_promptText = interactable.GetPrompt();
				hiddingInteractable = true;
				
				// LookAtEnter fires on the first frame an interactable is targeted; switching
				// targets exits the old one first.
				if (!lastInteractable)
					interactable.LookAtEnter();
				else if (lastInteractable != interactable)
				{
					lastInteractable.LookAtExit();
					interactable.LookAtEnter();
				}
				lastInteractable = interactable;
				interactable.LookAt();
			}
			if (lastInteractable && !hiddingInteractable)
			{
				lastInteractable.LookAtExit();
				lastInteractable = null;
			}
		}
		
		// Raised whenever no pickup is targeted, including while an interface is open.
		if(toPickup == null)
        {
			canNotPickUpAction?.Invoke();
		}
	}


	IEnumerator StartPickup(Pickup toPickup, bool needHolding = false)
    {
		// The hold timer uses unscaled time; releasing Interact cancels the pickup and clears
		// pickupCor. For example, after 0.15 seconds the bar shows 0.5.
		if (needHolding)
		{
			var invUi = InventoryUI.instance;
			var progressBar = invUi.GetComponentInChildren<ProgressBar>();
			var time = 0.3f;
			var t = 0f;
			while (t < time)
            {
				if(!m_PlayerActions.Interact.IsPressed)
                {
					pickupCor = null;
					progressBar.StopAllProgress();
					yield break;
                }
				t += Time.unscaledDeltaTime;
				progressBar.SetCustomProgress("SWAPPING WEAPONS", t / time);
				yield return null;
			}
			progressBar.StopAllProgress();
		}

		// In a network match PickUp returns true as soon as the request is sent, so the arm
		// animation and hasBeenPickedUp follow before any server reply.
		if (PickUp(toPickup))
		{

			if (!lootArm)
				lootArm = GetComponentInChildren<PlayerLootArm>();

			yield return StartCoroutine(lootArm.Return(toPickup));

			toPickup.hasBeenPickedUp = true;
			// Offline, a picked-up weapon becomes the current weapon, using the slot it went into;
			// in network matches PickUp does this on the forced path.
			if(!PhotonServerConnector.IsNetworkMatch && toPickup.weaponType == Pickup.WeaponType.Weapon)
            {
				this.player.m_weaponHandler.CurrentWeapon = player.m_inventory.GetLatestPickedUpInto;
            }
		}
		// Cleared on every path that reaches the end, so LateUpdate can start the next pickup.
		pickupCor = null;
	}

	public void NetworkPickUpWIthDelay(int frames, Pickup objectToPickup)
	{
		// With frames at 0, the loop yields nothing and the pickup runs inside this call.
		StartCoroutine(NetworkPickUp(frames, objectToPickup));
	}

	IEnumerator NetworkPickUp(int frames, Pickup objectToPickup)
	{
		for (int i = 0; i < frames; i++)
			yield return null;
		// networkForce skips the request path, so the item goes into the inventory locally.
		PickUp(objectToPickup, true);
	}


	//Will not drop the currently held item.
	public void Equip2(Pickup objectToPickUp)
	{

		// Destroys whatever is in the off hand and holds the new weapon there; the main-hand
		// object is left alone.
		holding = GetComponent<Holding>();

		Pickup oldobject = null;
		if (holding.heldObjectOffHand)
		{
			oldobject = holding.heldObjectOffHand.GetComponent<Pickup>();

		}
		if (oldobject)
		{
			Destroy(oldobject.gameObject);
		}

		Weapon weapon = null;
		if (objectToPickUp)
		{
			objectToPickUp.GetComponent<Pickup>().canInteract = false;
			weapon = objectToPickUp.GetComponent<Weapon>();
			weaponHandler.SetWeapon(weapon, false);
			var holdable = weapon.GetComponent<HoldableObject>();

			holdable.holder = transform;
			holding.StartHolding(holdable, true);
		}
	}

	public Pickup Equip(Pickup objectToPickUp, bool hasOffhand = false)
	{

		holding = GetComponent<Holding>();

		Pickup oldobject = null;
		if (holding.heldObject)
		{
			oldobject = holding.heldObject.GetComponent<Pickup>();

		}
		// The held object is dropped before destruction so Holding no longer refers to it.
		holding.Drop();
		// Captured before DestroyImmediate because Unity's null check reports a destroyed object
		// as false.
		bool hadOldObject = oldobject;
		if (hadOldObject)
		{
			DestroyImmediate(oldobject.gameObject);
		}

		Weapon weapon = null;
		if (objectToPickUp != null)
		{
			objectToPickUp.GetComponent<Pickup>().canInteract = false;
			weapon = objectToPickUp.GetComponent<Weapon>();
			weaponHandler.SetWeapon(weapon, true);
			var holdable = weapon.GetComponent<HoldableObject>();

			holdable.holder = transform;
			holding.StartHolding(holdable, hasOffhand);
		}


        if (hadOldObject)
        {
			return oldobject;
        }
		return null;
	}

	public void OnHoldingThrowObjectUpdate()
	{
		// Starts a throw only for the local player on a Fire press, when no throw is running, no
		// interface is open and more than 3 seconds have passed.
		if (player == Player.localPlayer && m_PlayerActions.Fire.WasPressed && !isThrowing && !Player.IsInterface() && sinceThrow > 3)
		{
			StartCoroutine(Throwing());
		}
	}

	public void OnHoldingThrowObjectFixedUpdate()
	{
		if (!isThrowing)
		{
			HoldHandInPlace();
		}
	}

	void HoldHandInPlace()
	{
		if (!camera)
			return;
		// Offset from the hand's first child to a point 0.4 ahead of the camera and 0.1 right and
		// up.
		var delta = camera.position + camera.forward * 0.4f + camera.right * 0.1f + camera.up * 0.1f - hand.transform.GetChild(0).position;
		// A spring toward that point: a 0.1 offset gives an acceleration of 15, and velocity is
		// damped by 0.8 on each call.
		hand.AddForceAtPosition(delta * 150, hand.transform.GetChild(0).position, ForceMode.Acceleration);
		hand.velocity *= 0.8f;
			
	}
	/// <summary>
	/// Starts at 0, so the first throw also waits three seconds of LateUpdate time.
	/// </summary>
	float sinceThrow = 0;

	public IEnumerator Throwing()
	{

		isThrowing = true;
		float t = 0;
		RuntimeManager.PlayOneShot(throwSound, transform.position);

		var punch = hand.GetComponent<MeleeWeapon>();
		punch.Attack();


		while(t < 0.25f)
        {

			t += Time.deltaTime;
			yield return null;
        }

		// Resetting here, after the wind-up, restarts both the throw cooldown and the preview
		// hiding.
		sinceThrow = 0;

		

		isThrowing = false;

		var rec = player.m_inventory.GetGrenadeInSelectedSlot();
		var pickup = rec.Pickup;
		var quantity = rec.Quantity;

		// Items with a CountEvent are thrown one at a time; anything else throws the whole stack.
		if (pickup && pickup.GetComponent<CountEvent>() != null)
			quantity = 1;

		if (PhotonServerConnector.IsNetworkMatch)
		{
			Vector3 pos = player.m_rightHand.transform.position;
			Vector3 rot = player.m_playerCamera.transform.forward;

			// No object is created locally on this path; the request carries the hand position and
			// camera forward.
			m_NetworkPlayer.RequestThrow(pickup.m_itemIndex, quantity, pos, rot);
			yield break;
		}

		// Drop removes the stack from the inventory; it is local here because the network case has
		// already returned.
		GameObject oj = Drop(pickup.m_itemIndex, quantity, true, Pickup.EquipSlots.ThrowableSlot, false, true);
		{
			// Reassigning the slot to itself, as Drop does after returning bullets, refreshes the
			// weapon entries.
			weaponHandler.CurrentWeapon = weaponHandler.CurrentWeapon;
			oj.GetComponent<Pickup>().shouldNotBeCulled = true;

			oj.transform.rotation = Quaternion.LookRotation(player.m_playerCamera.transform.forward, Vector3.up);
			oj.transform.position = player.m_rightHand.transform.position;

			// Recentering after positioning puts the object's visual center at the hand.
			RecenterObject(oj);

			TrejectoryCalculator traj = oj.GetComponent<TrejectoryCalculator>();
			if (!traj)
            {
				traj = oj.AddComponent<TrejectoryCalculator>();
				// The snap flag is set only when the component is newly added.
				traj.snapRotationNormalOnHit = pickup.m_itemIndex == PhotonServerHandler.SOUL_ITEM_INDEX;
			}
			traj.enabled = true;

			CountEvent ce = oj.GetComponent<CountEvent>();
			traj.forwardForce = m_throwingForwardForce;
			traj.upForce = m_throwingUpForce;
			traj.mask = m_throwingMask;

			var pickUp = oj.GetComponent<Pickup>();
			pickUp.m_quanitity = quantity;
			if (ce)
			{
				ce.enabled = true;

				pickUp.shouldNotBeCulled = true;

				player.ThrowGrenadeAction?.Invoke(traj.gameObject);
			}

			weaponHandler.CurrentWeapon = Pickup.EquipSlots.ThrowableSlot;

			Rigidbody r = oj.GetComponent<Rigidbody>();
			if (r)
			{
				r.isKinematic = true;
			}
			if (player == Player.localPlayer)
			{
				InventoryUI.Redraw();
			}
		}
	}

	public GameObject Drop(int index, int count, bool remove = true, Pickup.EquipSlots equipSlot = Pickup.EquipSlots.None, bool localDrop = false, bool throwing = false)
	{
		// Inventory removal happens only while the player has control; the object is still spawned
		// or requested otherwise.
		if (remove && player.m_hasControl.hasControl)
		{
			player.m_inventory.RemoveItem(index, count, equipSlot);
		}

		
		if (PhotonServerConnector.IsNetworkMatch && !localDrop)
		{
			var position = player.m_torso.transform.position;
			// Network drops cast from a random point 0.5 around the torso, raised 0.5, roughly
			// downward for up to 500 units. They fall back to the torso position on a miss.
			var offsetPostion = (player.m_torso.transform.position + UnityEngine.Random.onUnitSphere * 0.5f);
			Ray ren = new Ray(offsetPostion + (Vector3.up * 0.5f), (Vector3.down + UnityEngine.Random.onUnitSphere * 0.3f));

			RaycastHit hit;

			Physics.Raycast(ren, out hit, 500);
			if (hit.transform)
			{
				position = hit.point;
			}

			m_NetworkPlayer.RequestDrop(index, count, position);

			Pickup pickup = LootDatabase.Instance.GetDataEntry(index).pickup;
			pickup.m_quanitity = count;

			// Callers get null in this case; NetworkThrow passes localDrop so it always gets an
			// object.
			return null;
		}

		// Local drops appear 0.35 below the torso.
		var go = (Instantiate(LootDatabase.Instance.GetDataEntry(index).pickup, player.m_torso.transform.position - Vector3.up * 0.35f, Quaternion.identity)).GetComponent<Pickup>();
		go.gameObject.AddComponent<OneShotSFX>().effect = "{e273ae04-06c4-4562-8fe9-0a8cde365e80}";
		if (!throwing)
		{
			// Non-thrown drops get a trajectory with zero forces.
			TrejectoryCalculator traj = go.gameObject.GetComponent<TrejectoryCalculator>();
			if (!traj)
            {
				traj = go.gameObject.AddComponent<TrejectoryCalculator>();
				traj.snapRotationNormalOnHit = index == PhotonServerHandler.SOUL_ITEM_INDEX;
			}
			traj.enabled = true;
			traj.forwardForce = 0;
			traj.upForce = 0;
			traj.mask = m_throwingMask;
			go.m_quanitity = count;
		}
		go.GetComponent<Rigidbody>().isKinematic = true;

		
		var weapon = go.TABGWeapon;
		// Only weapons dropped from a weapon slot return their magazine to the inventory.
		if (weapon && equipSlot != Pickup.EquipSlots.None && equipSlot != Pickup.EquipSlots.ThrowableSlot)
		{
			Gun gun = null;

			// The cast is wrapped in try so a weapon that is not a Gun leaves gun null.
			try
			{
				gun = (Gun)weapon;
			}
			catch { }
			

			if (gun)
                gun.ReturnBulletsInMag(equipSlot, player.m_inventory);

			// redraw for weapon entries 
			weaponHandler.CurrentWeapon = weaponHandler.CurrentWeapon;
		}

		
		return go.gameObject;
	}

	public enum PickupMode
    {
		Full,
		Partial
    }

	/// <summary>
	/// Stored on the request path of PickUp and read when the forwarded pickup arrives with
	/// networkForce.
	/// </summary>
	private PickupMode m_cachedPickupMode = PickupMode.Full;

	public bool PickUp(Pickup objectToPickUp, bool networkForce = false, Pickup.EquipSlots forceSlot = Pickup.EquipSlots.None, PickupMode pickupMode = PickupMode.Full)
	{
		// Checks run in order: inventory space, then downed state, then whether to send a network
		// request instead of acting.
		if (!player.m_inventory.CanPickUp(objectToPickUp))
		{
			UnityEngine.Debug.Log("Inventory is full, can't pick up items");
			return false;
		}

		if (player.m_playerDeath.isDown)
		{
			return false;
		}

		// we don't trigger pickup while in network match unless forced (aka forwarded from network)
		if (PhotonServerConnector.IsNetworkMatch && !networkForce)
		{
			m_cachedPickupMode = pickupMode;
			m_NetworkPlayer.RequestPickUp(objectToPickUp, (byte)forceSlot);

			return true;
		}

		// Raised before the inventory change, even in Partial mode.
		if (pickupAction != null && objectToPickUp)
			pickupAction.Invoke(objectToPickUp);

		if (m_cachedPickupMode == PickupMode.Full)
		{
			// In Full mode the result is the inventory's success; the world object is destroyed
			// only on success.
			bool success = player.m_inventory.PickupItem(objectToPickUp);

			if (success)
			{
				if (player == Player.localPlayer)
				{
					InventoryUI.instance.OnItemPickedUp(objectToPickUp);
				}


				if (PhotonServerConnector.IsNetworkMatch)
				{
					if (networkForce && player == Player.localPlayer && objectToPickUp.weaponType == Pickup.WeaponType.Weapon)
						player.m_weaponHandler.CurrentWeapon = player.m_inventory.GetLatestPickedUpInto;
				}

				Destroy(objectToPickUp.gameObject);

			}

			return success;
		}

		// we know this is a network match because we cant get here if not
		if (m_cachedPickupMode == PickupMode.Partial)
		{
			// Partial pickups only notify the inventory UI with the item index.
			m_WasPickedUpNetworkAction?.Invoke(objectToPickUp.m_itemIndex);
		}

		// We return false becausae its data is not stored to be recreated if we dropped it, we just know it needs to be removed
		return false;
	}




	/// <summary>
	/// The pickups within maxDistance of the torso that can be picked up, for the inventory's
	/// nearby list.
	/// </summary>
	public List<Pickup> GetNearbyPickups()
	{
		List<Pickup> pickups = new List<Pickup>();
		foreach (Collider col in Physics.OverlapSphere(player.m_torso.transform.position, maxDistance))
		{
			Pickup pickup = col.GetComponentInParent<Pickup>();
			// Contains prevents duplicates when one pickup has several colliders in range.
			if (pickup && pickup.canInteract && !pickups.Contains(pickup))
			{
				pickups.Add(pickup);
			}
		}
		return pickups;
	}

	public static void RegisterInteractable(Interactable pickup)
	{

	}

	public static void UnregisterInteractable(Interactable pickup)
	{


	}

	public void RecenterObject(GameObject objectToRecenter)
	{

		// Weapons and grenades keep their layout; other objects have their children shifted.
		if (objectToRecenter.GetComponent<TABGWeapon>())
			return ;

		if (objectToRecenter.GetComponent<Grenade>())
			return ;

		Renderer[] renderers = objectToRecenter.GetComponentsInChildren<Renderer>();

		Vector3 averageCenter = Vector3.zero;

		foreach (Renderer rend in renderers)
		{
			// Averages the renderer bound centers; for example, centers at (1,0,0) and (3,0,0)
			// average to (2,0,0), so with the root at the origin each direct child moves by
			// (-2,0,0).
			averageCenter += rend.bounds.center / renderers.Length;
		}

		Vector3 delta = objectToRecenter.transform.position - averageCenter;

		for (int i = 0; i < objectToRecenter.transform.childCount; i++)
		{
			objectToRecenter.transform.GetChild(i).position += delta;
		}
	}

	/// <summary>
	/// Raised from PickUp before the inventory change.
	/// </summary>
	public System.Action<Pickup> pickupAction;
	/// <summary>
	/// Raised each frame a pickup is targeted without a press.
	/// </summary>
	public System.Action<Pickup> canPickUpAction;
	/// <summary>
	/// Raised each LateUpdate pass with no pickup targeted.
	/// </summary>
	public System.Action canNotPickUpAction;

    public Pickup NetworkThrow(int identifier, int networkIndex, int count, Vector3 pos, Vector3 rot, byte owner, Transform ownerTransform, bool shallSync)
    {
		// localDrop makes Drop spawn the object even in a network match, so it is never null here.
		var gameObject = Drop(identifier, count, true, Pickup.EquipSlots.ThrowableSlot, true);
		weaponHandler.CurrentWeapon = weaponHandler.CurrentWeapon;


		gameObject.transform.rotation = Quaternion.LookRotation(rot, Vector3.up);
		gameObject.transform.position = pos;

		RecenterObject(gameObject);
		var nOwner = gameObject.FetchComponent<NetworkOwner>();
		// Ownership is set before the sync watcher and trajectory are configured.
		nOwner.Init(owner, ownerTransform);


		if (shallSync)
		{
			var syncWatch = gameObject.FetchComponent<ProjectileSyncWatcher>();
			if (syncWatch != null)
				syncWatch.Init(networkIndex, true);
			else
				Debug.LogError("Expecting a syncwatcher here!");
		}

		TrejectoryCalculator traj = gameObject.GetComponent<TrejectoryCalculator>();
		if (!traj)
        {
			traj = gameObject.AddComponent<TrejectoryCalculator>();
			traj.snapRotationNormalOnHit = identifier == PhotonServerHandler.SOUL_ITEM_INDEX;
		}

		traj.enabled = true;
		traj.forwardForce = m_throwingForwardForce;
		traj.upForce = m_throwingUpForce;
		traj.mask = m_throwingMask;

		var pickup = gameObject.GetComponent<Pickup>();

		// Ties the spawned pickup to its network index so later network messages can refer to it.
		pickup.InitNetworkIndex(networkIndex);
		pickup.m_quanitity = count;
		pickup.shouldNotBeCulled = true;

		weaponHandler.CurrentWeapon = Pickup.EquipSlots.ThrowableSlot;

		var rb = gameObject.GetComponent<Rigidbody>();

		var countEvent = gameObject.GetComponent<CountEvent>();
		if (countEvent)
		{
			countEvent.enabled = true;


			player.ThrowGrenadeAction?.Invoke(traj.gameObject);

		}

		if (rb)
		{
			rb.isKinematic = true;
		}


		RuntimeManager.PlayOneShot(throwSound, transform.position);

		return pickup;
	}

	

	/// <summary>
	/// Non-null while StartPickup runs; LateUpdate starts a new pickup only when it is null.
	/// </summary>
	Coroutine pickupCor;
}
