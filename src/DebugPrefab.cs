/*
 * Spawns the prefab as a child of m_parent at its position and rotation, holding one reference so
 * only one copy exists at a time. Win only spawns; DebugPref toggles, spawning when none exists
 * and destroying the current copy otherwise.
 */
using System;
using UnityEngine;

public class DebugPrefab : MonoBehaviour
{
	private void Start()
	{
		this.m_ref = null;
	}

	public void Win()
	{
		if (this.m_ref == null)
		{
			this.m_ref = UnityEngine.Object.Instantiate<GameObject>(this.m_pref, this.m_parent.position, this.m_parent.rotation, this.m_parent);
			Debug.Log("Spawn");
			return;
		}
	}

	public void DebugPref()
	{
		if (this.m_ref == null)
		{
			this.m_ref = UnityEngine.Object.Instantiate<GameObject>(this.m_pref, this.m_parent.transform.position, this.m_parent.rotation, this.m_parent);
			Debug.Log("Spawn");
			return;
		}
		if (this.m_ref != null)
		{
			UnityEngine.Object.Destroy(this.m_ref);
			Debug.Log("Remove");
		}
	}

	private void Update()
	{
	}

	public KeyCode m_toggleKey;

	public Transform m_parent;

	public GameObject m_pref;

	private GameObject m_ref;
}
