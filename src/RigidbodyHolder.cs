/*
 * Keeps a current list of the character's rigidbodies and their drag handlers. The list is made of
 * the body parts found at Awake plus the rigs of any held left and right weapons. FetchAllRigs
 * rebuilds both lists from that base each time it runs. Update refetches every frame while a
 * weapon has a rig. It refetches once more after the last rig goes away, so the weapon entries are
 * dropped.
 */
using System.Collections.Generic;
using UnityEngine;

public class RigidbodyHolder : MonoBehaviour
{
	private WeaponHandler weapons;

	public Rigidbody[] bodyRigs;

	public Collider[] colliders;

	private List<Rigidbody> m_initialRigList;

	private bool m_lastFrameWeaponState;

	private List<Rigidbody> m_allRigs = new List<Rigidbody>();

	private List<DragHandler> m_allDragHandlers = new List<DragHandler>();

	private List<DragHandler> m_initialDragHandlerList = new List<DragHandler>();

	public List<Rigidbody> AllRigs
	{
		get
		{
			return m_allRigs;
		}
	}

	public List<DragHandler> DragHandlers
	{
		get
		{
			return m_allDragHandlers;
		}
	}

	private void Awake()
	{
		colliders = GetComponentsInChildren<Collider>();
		List<Rigidbody> list = new List<Rigidbody>();
		GetComponentsInChildren(list);
		bodyRigs = list.ToArray();
		// Rigidbodies on Pickup objects are left out of the base list. They can enter the lists
		// only through the two weapon slots.
		m_initialRigList = new List<Rigidbody>(list.FindAll((Rigidbody p) => p.GetComponent<Pickup>() == null));
		for (int i = 0; i < m_initialRigList.Count; i++)
		{
			// A missing DragHandler adds null, so this list stays index-aligned with
			// m_initialRigList.
			m_initialDragHandlerList.Add(m_initialRigList[i].GetComponent<DragHandler>());
		}
		weapons = GetComponent<WeaponHandler>();
		// Runs after weapons is set, so any weapon rigs already held are included from the start.
		FetchAllRigs();
	}

	private void Start()
	{
	}

	public void Update()
	{
		if (!weapons)
		{
			return;
		}
		if (!weapons.leftWeapon || !weapons.leftWeapon.rig)
		{
			if (weapons.rightWeapon && weapons.rightWeapon.rig)
			{
				FetchAllRigs();
			}
			else if (m_lastFrameWeaponState)
			{
				// m_lastFrameWeaponState is set only by a fetch that saw a weapon rig. This branch
				// drops those rigs once and clears the flag.
				FetchAllRigs();
				m_lastFrameWeaponState = false;
			}
		}
		else
		{
			FetchAllRigs();
		}
	}

	public void FetchAllRigs()
	{
		// Both lists are cleared and refilled in place, so callers holding AllRigs or DragHandlers
		// see the new contents.
		m_allRigs.Clear();
		m_allDragHandlers.Clear();
		if (m_initialRigList != null)
		{
			for (int i = 0; i < m_initialRigList.Count; i++)
			{
				m_allRigs.Add(m_initialRigList[i]);
				m_allDragHandlers.Add(m_initialDragHandlerList[i]);
			}
		}
		if (!weapons)
		{
			return;
		}
		if (weapons.leftWeapon && weapons.leftWeapon.rig)
		{
			m_allRigs.Add(weapons.leftWeapon.rig);
			// May add null when the weapon rig has no DragHandler, which keeps the indexes matched
			// with m_allRigs.
			m_allDragHandlers.Add(weapons.leftWeapon.rig.GetComponent<DragHandler>());
			if (!m_lastFrameWeaponState)
			{
				m_lastFrameWeaponState = true;
			}
		}
		if (weapons.rightWeapon && weapons.rightWeapon.rig)
		{
			m_allRigs.Add(weapons.rightWeapon.rig);
			m_allDragHandlers.Add(weapons.rightWeapon.rig.GetComponent<DragHandler>());
			if (!m_lastFrameWeaponState)
			{
				m_lastFrameWeaponState = true;
			}
		}
	}
}
