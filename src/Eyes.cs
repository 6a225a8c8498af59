/*
 * Closes the eyes when Blink is called and opens them again 0.2 seconds later. Once the parent
 * PlayerDeath is dead, every EyeObjects gets Die and this component disables itself, which stops
 * the updates. Without a PlayerDeath in the parents, Update does nothing.
 */
using UnityEngine;

public class Eyes : MonoBehaviour
{
	private void Start()
	{
		this.eyeObjects = base.GetComponentsInChildren<EyeObjects>(true);
		this.death = base.GetComponentInParent<PlayerDeath>();
	}

	public void Update()
	{
		if (!this.death)
		{
			return;
		}
		this.sinceDamage += Time.deltaTime;
		if (this.sinceDamage > 0.2f && !this.openEyes)
		{
			this.OpenEyes();
		}
		if (this.death.dead)
		{
			this.Die();
		}
	}

	private void CloseEyes()
	{
		if (this.eyeObjects == null)
		{
			return;
		}
		this.openEyes = false;
		for (int i = 0; i < this.eyeObjects.Length; i++)
		{
			this.eyeObjects[i].Blink(false);
		}
	}

	private void OpenEyes()
	{
		if (this.eyeObjects == null)
		{
			return;
		}
		this.openEyes = true;
		for (int i = 0; i < this.eyeObjects.Length; i++)
		{
			this.eyeObjects[i].Blink(true);
		}
	}

	public void Blink()
	{
		if (this.eyeObjects == null)
		{
			return;
		}
		// Resetting sinceDamage restarts the 0.2-second window, so repeated blinks keep the eyes
		// shut.
		this.sinceDamage = 0f;
		this.openEyes = false;
		this.CloseEyes();
	}

	public void Die()
	{
		if (this.eyeObjects == null)
		{
			return;
		}
		for (int i = 0; i < this.eyeObjects.Length; i++)
		{
			this.eyeObjects[i].Die();
		}
		base.enabled = false;
	}

	private EyeObjects[] eyeObjects;

	private PlayerDeath death;

	private float sinceDamage;

	private bool openEyes;
}
