/*
 * Stores up to three holster poses for a weapon and mounts attachment objects on it.
 * SetHolsterPoint measures the weapon's current pose relative to the scene Player's torso or hip
 * and saves it, with that body part, at the index chosen by slot. Holster later reparents the
 * weapon to the recorded body part and applies the saved pose, and LoadHolsterPoint replays that
 * for the current slot and then detaches. Attatch places an attachment on the mount transforms
 * listed for its slot and toggles scope-dependent objects, while GetAllAvailableSlots reports the
 * distinct coarse slots the weapon accepts.
 */
using System;
using UnityEngine;

public class TABGWeapon : MonoBehaviour
{
	public enum AttatchSlot
	{
		RedDotScope,
		TwoXScope,
		FourXScope,
		EightXScope,
		BarrelAttatchment,
		LaserSight
	}

	public enum GunHolsterParent
	{
		Torso,
		Hip
	}

	public enum GunHolsterPoint
	{
		Slot01,
		Slot02,
		Slot03
	}

	/// <summary>
	/// Attatch puts the passed object on attachParents[0] and clones onto the rest, so every entry
	/// it matches needs at least one parent transform.
	/// </summary>
	public WeaponAttatchmentData[] attatchments = new WeaponAttatchmentData[0];

	public GameObject[] m_removeIfHasScope = new GameObject[0];

	public GameObject[] m_activateIfHasScope = new GameObject[0];

	protected bool isDualWeilding;

	[Header("--HOLSTER POINTS--")]
	public GunHolsterPoint slot;

	[Space(20f)]
	public GunHolsterParent parent;

	[Space(40f)]
	public Vector3[] holsterLocalPos = new Vector3[3];

	public Quaternion[] holsterLocalRot = new Quaternion[3];

	public GunHolsterParent[] holsterSlot = new GunHolsterParent[3];

	public bool slot01 = true;

	protected Pickup.EquipSlots weaponSlot;

	protected Player player;

	public void SetHolsterPoint()
	{
		if (holsterLocalPos.Length != 3 || holsterLocalRot.Length != 3 || holsterSlot.Length != 3)
		{
			holsterLocalPos = new Vector3[3];
			holsterLocalRot = new Quaternion[3];
			holsterSlot = new GunHolsterParent[3];
		}
		// Parenting to the body part and reading the local pose converts the weapon's world pose
		// into that part's space; unparenting keeps the world pose, so the weapon does not move.
		Transform transform = null;
		// Uses whichever active Player the search returns first, not the weapon's owner.
		Player player = UnityEngine.Object.FindObjectOfType<Player>();
		switch (parent)
		{
			case GunHolsterParent.Torso:
				transform = player.Torso.transform;
				break;
			case GunHolsterParent.Hip:
				transform = player.Hip.transform;
				break;
		}
		base.transform.parent = transform;
		Vector3 localPosition = base.transform.localPosition;
		Quaternion localRotation = base.transform.localRotation;
		base.transform.parent = null;
		int num = 0;
		switch (slot)
		{
			case GunHolsterPoint.Slot01:
				num = 0;
				break;
			case GunHolsterPoint.Slot02:
				num = 1;
				break;
			case GunHolsterPoint.Slot03:
				num = 2;
				break;
		}
		holsterLocalPos[num] = localPosition;
		holsterLocalRot[num] = localRotation;
		// Storing the parent lets Holster attach to the same body part the pose was measured
		// against.
		holsterSlot[num] = parent;
	}

	public void LoadHolsterPoint()
	{
		// Applies the saved pose for the field slot, then unparents, leaving the weapon at that
		// world pose.
		var player = UnityEngine.Object.FindObjectOfType<Player>();
		Holster(player, slot);
		base.transform.parent = null;
	}

	public void Setup(Pickup.EquipSlots slot, bool isDualWield, Player player, bool slot01 = true)
	{
		// Only stores these values; nothing else in this class runs here.
		weaponSlot = slot;
		isDualWeilding = isDualWield;
		this.player = player;
		this.slot01 = slot01;
	}

	public void Holster(Player player, GunHolsterPoint slot01)
	{
		if (holsterLocalPos.Length != 3 || holsterLocalRot.Length != 3 || holsterSlot.Length != 3)
		{
			holsterLocalPos = new Vector3[3];
			holsterLocalRot = new Quaternion[3];
			holsterSlot = new GunHolsterParent[3];
		}
		int num = 0;
		switch (slot01)
		{
			case GunHolsterPoint.Slot01:
				num = 0;
				break;
			case GunHolsterPoint.Slot02:
				num = 1;
				break;
			case GunHolsterPoint.Slot03:
				num = 2;
				break;
		}
		// The body part's centerOfMass is read before reparenting and written back after, so it
		// stays at its earlier value once the weapon becomes a child.
		Vector3 centerOfMass = Vector3.zero;
		// If the stored value matches neither case, the parent is unchanged but the saved local
		// pose is still applied.
		switch (holsterSlot[num])
		{
			case GunHolsterParent.Torso:
				{
					Rigidbody component2 = player.Torso.GetComponent<Rigidbody>();
					centerOfMass = component2.centerOfMass;
					base.transform.parent = player.Torso.transform;
					component2.centerOfMass = centerOfMass;
					break;
				}
			case GunHolsterParent.Hip:
				{
					Rigidbody component = player.Hip.GetComponent<Rigidbody>();
					centerOfMass = component.centerOfMass;
					base.transform.parent = player.Hip.transform;
					component.centerOfMass = centerOfMass;
					break;
				}
		}
		base.transform.localPosition = holsterLocalPos[num];
		base.transform.localRotation = holsterLocalRot[num];
	}

	public void Attatch(WeaponAttatchment weaponAttatchment, bool active = false)
	{
		// Every entry with a matching slot is handled, so duplicate entries attach the object
		// again.
		for (int i = 0; i < attatchments.Length; i++)
		{
			if (attatchments[i].slot == weaponAttatchment.m_attatchSlot)
			{
				Pickup component = weaponAttatchment.GetComponent<Pickup>();
				weaponAttatchment.Attatch(attatchments[i].attachParents[0], active);
				if (attatchments[i].attachParents.Length > 1)
				{
					for (int j = 1; j < attatchments[i].attachParents.Length; j++)
					{
						// Each extra mount gets a new instance of the prefab for the pickup's item
						// index, since one object can have only one parent.
						UnityEngine.Object.Instantiate(LootDatabase.Instance.GetDataEntry(component.m_itemIndex).prefab).GetComponent<WeaponAttatchment>().Attatch(attatchments[i].attachParents[j], active);
					}
				}
				// Only the four scope kinds toggle these objects; null array entries are skipped.
				if (weaponAttatchment.m_attatchSlot != AttatchSlot.BarrelAttatchment && weaponAttatchment.m_attatchSlot != AttatchSlot.LaserSight)
				{
					for (int k = 0; k < m_removeIfHasScope.Length; k++)
					{
						if (m_removeIfHasScope[k])
						{
							m_removeIfHasScope[k].SetActive(value: false);
						}
					}
					for (int l = 0; l < m_activateIfHasScope.Length; l++)
					{
						if (m_activateIfHasScope[l])
						{
							m_activateIfHasScope[l].SetActive(value: true);
						}
					}
				}
			}
		}
	}

	public static Pickup.AttatchSlot GetAttatchmentSlot(AttatchSlot attatchSlot)
	{
		// All four scope kinds collapse to Scope; e.g. FourXScope gives Scope and LaserSight gives
		// SideBarrel.
		switch (attatchSlot)
		{
			case AttatchSlot.RedDotScope:
				return Pickup.AttatchSlot.Scope;
			case AttatchSlot.TwoXScope:
				return Pickup.AttatchSlot.Scope;
			case AttatchSlot.FourXScope:
				return Pickup.AttatchSlot.Scope;
			case AttatchSlot.EightXScope:
				return Pickup.AttatchSlot.Scope;
			case AttatchSlot.BarrelAttatchment:
				return Pickup.AttatchSlot.Barrel;
			case AttatchSlot.LaserSight:
				return Pickup.AttatchSlot.SideBarrel;
			default:
				return Pickup.AttatchSlot.None;
		}
	}

	public Pickup.AttatchSlot[] GetAllAvailableSlots()
	{
		// Keeps first-seen order without duplicates; e.g. RedDotScope, TwoXScope,
		// BarrelAttatchment give [Scope, Barrel].
		var list = new System.Collections.Generic.List<Pickup.AttatchSlot>();
		for (int i = 0; i < attatchments.Length; i++)
		{
			Pickup.AttatchSlot attatchmentSlot = GetAttatchmentSlot(attatchments[i].slot);
			if (!list.Contains(attatchmentSlot))
			{
				list.Add(attatchmentSlot);
			}
		}
		return list.ToArray();
	}
}
