/*
 * Builds four rings of wall pillars from one prefab, then enables, closes and retires them on a
 * timed schedule. Awake clones the prefab around this object and sorts the clones into ring1 to
 * ring4 and into the shared pillar list. SetRing enables a ring, and for rings 3 and 4 it also
 * hides an older ring after a delay. CloseGates stops a ring's pillars and calls
 * KillPlayersOutside 50 seconds later. Ring 4 also places the lava and starts the final inward
 * move. GetClosestWallSegment searches only the pillars that are currently active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RingEffect : MonoBehaviour
{
	private void Awake()
	{
		// Angles are i × 9 degrees for i = 1 to 39, which covers 9 to 351 degrees. Angle 0 is
		// filled after the loop. Ring 2 takes every 2nd angle, ring 3 every 4th and ring 4 every
		// 8th, so ring 4 sits at 72, 144, 216 and 288 degrees. For example, i = 8 adds a pillar to
		// all four rings.
		for (int i = 1; i < 40; i++)
		{
			GameObject gameObject = Object.Instantiate<GameObject>(this.pillarBase, base.transform.position, Quaternion.Euler(0f, (float)(i * 9), 0f));
			gameObject.name = "RING PILLAR 1";
			gameObject.transform.parent = base.transform;
			gameObject.transform.localScale = Vector3.one;
			RingPillar firstRingPillar = gameObject.GetComponent<RingPillar>();
			this.pillar.Add(firstRingPillar);
			// SetFree reparents the inner pillar to pillarParent and caches its cube, so it must
			// run before the pillar is enabled or updated.
			firstRingPillar.SetFree();
			this.ring1.Add(firstRingPillar);
			firstRingPillar.pillar.gameObject.name = "RING PILLAR 1";
			if (i % 2 == 0)
			{
				RingPillar secondRingPillar = this.SpawnPillar(i).GetComponent<RingPillar>();
				this.pillar.Add(secondRingPillar);
				secondRingPillar.SetFree();
				this.ring2.Add(secondRingPillar);
			}
			if (i % 4 == 0)
			{
				RingPillar thirdRingPillar = this.SpawnPillar(i).GetComponent<RingPillar>();
				this.pillar.Add(thirdRingPillar);
				thirdRingPillar.SetFree();
				this.ring3.Add(thirdRingPillar);
			}
			if (i % 8 == 0)
			{
				RingPillar fourthRingPillar = this.SpawnPillar(i).GetComponent<RingPillar>();
				this.pillar.Add(fourthRingPillar);
				fourthRingPillar.SetFree();
				this.ring4.Add(fourthRingPillar);
			}
		}
		RingPillar secondStartPillar = this.SpawnPillar(0).GetComponent<RingPillar>();
		this.pillar.Add(secondStartPillar);
		secondStartPillar.SetFree();
		this.ring2.Add(secondStartPillar);
		RingPillar thirdStartPillar = this.SpawnPillar(0).GetComponent<RingPillar>();
		this.pillar.Add(thirdStartPillar);
		thirdStartPillar.SetFree();
		this.ring3.Add(thirdStartPillar);
		RingPillar fourthStartPillar = this.SpawnPillar(0).GetComponent<RingPillar>();
		this.pillar.Add(fourthStartPillar);
		fourthStartPillar.SetFree();
		this.ring4.Add(fourthStartPillar);
		// The prefab itself becomes the ring 1 pillar at angle 0. It is freed last because SetFree
		// moves its pillar out of pillarBase, and every clone above is copied from pillarBase.
		RingPillar basePillar = this.pillarBase.GetComponent<RingPillar>();
		this.pillar.Add(basePillar);
		basePillar.SetFree();
		this.ring1.Add(basePillar);
		// Only ring 1 starts active; the other rings stay inactive until SetRing is called for
		// them.
		this.SetRing(1);
	}

	/// <summary>
	/// angle is a step index, not degrees: step 8 becomes 72 degrees. Raising the GroundMover child
	/// by 5000 units starts these pillars far above the ones in ring 1.
	/// </summary>
	private GameObject SpawnPillar(int angle)
	{
		GameObject gameObject = Object.Instantiate<GameObject>(this.pillarBase, base.transform.position, Quaternion.Euler(0f, (float)(angle * 9), 0f));
		gameObject.transform.parent = base.transform;
		gameObject.transform.localScale = Vector3.one;
		gameObject.GetComponentInChildren<GroundMover>(true).transform.position += Vector3.up * 5000f;
		return gameObject;
	}

	private void Update()
	{
	}

	/// <summary>
	/// Every call starts its own kill timer, including ids outside 1 to 4, which start only the
	/// timer.
	/// </summary>
	public void CloseGates(int ringID)
	{
		base.StartCoroutine(this.KillPlayersAfterDelay());
		if (ringID == 1)
		{
			for (int i = 0; i < this.ring1.Count; i++)
			{
				this.ring1[i].Stop();
			}
		}
		if (ringID == 2)
		{
			for (int j = 0; j < this.ring2.Count; j++)
			{
				this.ring2[j].Stop();
			}
		}
		if (ringID == 3)
		{
			for (int k = 0; k < this.ring3.Count; k++)
			{
				this.ring3[k].Stop();
			}
		}
		if (ringID == 4)
		{
			// Lava is centred horizontally on the current white ring position and keeps its own
			// height.
			this.lava.transform.position = new Vector3(TheRing.Instance.currentWhiteRingPosition.x, this.lava.transform.position.y, TheRing.Instance.currentWhiteRingPosition.z);
			this.lava.gameObject.SetActive(true);
			base.StartCoroutine(this.StartMovingInwards());
			for (int l = 0; l < this.ring4.Count; l++)
			{
				this.ring4[l].Stop();
			}
		}
	}

	/// <summary>
	/// After 40 seconds, GoAgain marks the ring 4 pillars final, so any later Stop call on them
	/// returns at once.
	/// </summary>
	private IEnumerator StartMovingInwards()
	{
		yield return new WaitForSeconds(40f);
		for (int i = 0; i < this.ring4.Count; i++)
		{
			this.ring4[i].GoAgain();
		}
		yield break;
	}

	private IEnumerator KillPlayersAfterDelay()
	{
		yield return new WaitForSeconds(50f);
		TheRing.Instance.KillPlayersOutside();
		yield break;
	}

	/// <summary>
	/// Enabling ring 3 disables ring 1, and enabling ring 4 disables ring 2. Each of these happens
	/// 10 seconds later, through DisableAfterDelay.
	/// </summary>
	public void SetRing(int id)
	{
		if (id == 1)
		{
			for (int i = 0; i < this.ring1.Count; i++)
			{
				this.ring1[i].Enable(true);
			}
		}
		if (id == 2)
		{
			for (int j = 0; j < this.ring2.Count; j++)
			{
				this.ring2[j].Enable(true);
			}
		}
		if (id == 3)
		{
			base.StartCoroutine(this.DisableAfterDelay(this.ring1));
			for (int k = 0; k < this.ring3.Count; k++)
			{
				this.ring3[k].Enable(true);
			}
		}
		if (id == 4)
		{
			base.StartCoroutine(this.DisableAfterDelay(this.ring2));
			for (int l = 0; l < this.ring4.Count; l++)
			{
				this.ring4[l].Enable(true);
			}
		}
	}

	private IEnumerator DisableAfterDelay(List<RingPillar> ringList)
	{
		yield return new WaitForSeconds(10f);
		for (int i = 0; i < ringList.Count; i++)
		{
			ringList[i].Disable(true);
		}
		yield break;
	}

	/// <summary>
	/// Returns null when no pillar is active. The 99999 start value is never compared, because the
	/// first active pillar sets the distance directly.
	/// </summary>
	public Transform GetClosestWallSegment(Transform player)
	{
		Transform closestSegment = null;
		float closestDistance = 99999f;
		for (int i = 0; i < this.pillar.Count; i++)
		{
			if (this.pillar[i].isActive)
			{
				if (closestSegment == null)
				{
					closestSegment = this.pillar[i].pillar;
					closestDistance = Vector3.Distance(player.transform.position, this.pillar[i].pillar.position);
				}
				else
				{
					float distance = Vector3.Distance(player.transform.position, this.pillar[i].pillar.position);
					if (distance < closestDistance)
					{
						closestSegment = this.pillar[i].pillar;
						closestDistance = distance;
					}
				}
			}
		}
		return closestSegment;
	}

	public GameObject pillarBase;

	public GameObject lava;

	/// <summary>
	/// Holds every pillar of all four rings, so the closest-segment search covers them all.
	/// </summary>
	private List<RingPillar> pillar = new List<RingPillar>();

	private List<RingPillar> ring1 = new List<RingPillar>();

	private List<RingPillar> ring2 = new List<RingPillar>();

	private List<RingPillar> ring3 = new List<RingPillar>();

	private List<RingPillar> ring4 = new List<RingPillar>();

	private List<RingPillar> allRings = new List<RingPillar>();
}
