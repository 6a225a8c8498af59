/*
 * Controls one wall pillar. While the pillar is active, each physics step pulls its cube's rise
 * velocity toward the ground height reported by the Raycast, and Update moves the cube by that
 * velocity. Stop plays the close animations. Twenty-five seconds later it stops the pillar
 * following its target, moves its colliders to layer 12 and turns off the raycast. GoAgain turns
 * these back on, moves the colliders to layer 9 and marks the pillar final, so Stop ignores it
 * afterwards.
 */
using System.Collections;
using UnityEngine;

public class RingPillar : MonoBehaviour
{
	private void Awake()
	{
		// The raycast and renderers are found under pillar before SetFree moves it away.
		// forceAnimations are searched under this object instead.
		this.rayCast = this.pillar.GetComponentInChildren<Raycast>(true);
		this.forceAnimations = base.GetComponentsInChildren<PhysicsLerp>(true);
		this.renderers = this.pillar.GetComponentsInChildren<Renderer>(true);
	}

	public void SetFree()
	{
		this.pillar.transform.SetParent(this.pillarParent, true);
		this.cube = this.pillar.GetChild(0);
	}

	public void FixedUpdate()
	{
		if (!this.isActive)
		{
			return;
		}
		// Works as a damped spring: the height gap, clamped to ±50, is added on each step, and
		// then the velocity is multiplied by 0.9. If the gap stays at 50, v = 0.9(v + 50) settles
		// at 450.
		this.riseVelocity += Mathf.Clamp(this.rayCast.groundHeight - this.cube.position.y, -50f, 50f);
		this.riseVelocity *= 0.9f;
	}

	private void Update()
	{
		if (!this.isActive)
		{
			return;
		}
		this.hasBeenActiveFor += Time.deltaTime;
		// The factor 0.0001 keeps the motion slow: a velocity of 450 moves the cube about 0.045
		// units per second.
		this.cube.transform.localPosition += Vector3.up * this.riseVelocity * Time.deltaTime * 0.0001f;
	}

	public void CloseGate()
	{
		base.StartCoroutine(this.PlayCloseAnimations());
	}

	/// <summary>
	/// Waits 2 seconds, then steps every force animation once per fixed update for 60 seconds of
	/// fixed time. It switches anims on after 5 seconds and finally marks all animations done.
	/// </summary>
	private IEnumerator PlayCloseAnimations()
	{
		yield return new WaitForSeconds(2f);
		float t = 0f;
		while (t < 60f)
		{
			yield return new WaitForFixedUpdate();
			t += Time.fixedDeltaTime;
			if (t > 5f && !this.anims.activeSelf)
			{
				this.anims.SetActive(true);
			}
			for (int i = 0; i < this.forceAnimations.Length; i++)
			{
				this.forceAnimations[i].UpdateAnim();
			}
		}
		for (int j = 0; j < this.forceAnimations.Length; j++)
		{
			this.forceAnimations[j].done = true;
		}
		yield break;
	}

	public void Stop()
	{
		if (this.finalRing)
		{
			return;
		}
		this.CloseGate();
		this.isClosed = true;
		this.hasQuit = true;
		base.StartCoroutine(this.DelayStop());
	}

	public void GoAgain()
	{
		this.finalRing = true;
		this.pillar.GetComponentInChildren<Raycast>(true).enabled = true;
		this.pillar.GetComponent<FollowTransform>().enabled = true;
		foreach (CodeAnimationTABG codeAnimationTABG in this.pillar.GetComponentsInChildren<CodeAnimationTABG>(true))
		{
			codeAnimationTABG.Play();
			Debug.Log("PLAYING IT");
		}
		Collider[] colliders = this.pillar.GetComponentsInChildren<Collider>(true);
		for (int i = 0; i < colliders.Length; i++)
		{
			colliders[i].gameObject.layer = 9;
		}
	}

	private IEnumerator DelayStop()
	{
		// At 10 seconds the shared move-sound flag is cleared. At 25 seconds in total, the pillar
		// stops following its target and its colliders move to layer 12.
		yield return new WaitForSeconds(10f);
		TheRing.Instance.isPlayingMoveSound = false;
		yield return new WaitForSeconds(15f);
		this.pillar.GetComponent<FollowTransform>().enabled = false;
		Collider[] colliders = this.pillar.GetComponentsInChildren<Collider>(true);
		for (int i = 0; i < colliders.Length; i++)
		{
			colliders[i].gameObject.layer = 12;
		}
		this.pillar.GetComponentInChildren<Raycast>(true).enabled = false;
		yield break;
	}

	/// <summary>
	/// Only a true argument changes state; passing false leaves the pillar as it is.
	/// </summary>
	public void Disable(bool decicive = true)
	{
		if (decicive)
		{
			this.isActive = false;
		}
	}

	/// <summary>
	/// When passed false, this shows the cube only if the pillar is already active.
	/// </summary>
	public void Enable(bool decicive = true)
	{
		if (decicive)
		{
			this.isActive = true;
		}
		else if (!this.isActive)
		{
			return;
		}
		this.cube.gameObject.SetActive(true);
	}

	public Transform pillar;

	private Transform cube;

	public Transform pillarParent;

	private bool hasQuit;

	private float riseVelocity;

	private PhysicsLerp[] forceAnimations;

	private float pillarRiseVelocity;

	private Raycast rayCast;

	private bool isClosed;

	public GameObject anims;

	public bool isActive;

	private float hasBeenActiveFor;

	private Renderer[] renderers;

	private bool finalRing;
}
