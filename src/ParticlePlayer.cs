/*
 * Plays indexed, pre-placed effects from anywhere through a static method. The last ParticlePlayer
 * to run Start publishes its effects into a static array. PlayEffect moves that effect's root
 * object and fires its particles, then its optional explosion, screen shake and sound. OnDestroy
 * clears the array, so calls made after that return silently.
 */
using System;
using UnityEngine;

[Serializable]
public class PooledEffect
{
	[Header("")]
	public string effectName = "";

	public Transform rootObject;

	public ParticleSystem[] particles;

	public Explosion explosion;

	public AddScreenShake screenShake;

	public OneShotSFX sound;

	/// <summary>
	/// Zero calls Play on each particle system; any other value emits that many particles at once
	/// instead.
	/// </summary>
	public int emits;

	public bool active = true;
}

public class ParticlePlayer : MonoBehaviour
{
	public PooledEffect[] effects;

	private static PooledEffect[] internalEffects;

	private void Start()
	{
		internalEffects = effects;
	}

	private void OnDestroy()
	{
		internalEffects = null;
	}

	private void Update()
	{
	}

	public static void PlayEffect(int index, Vector3 position, Vector3 rotation, NetworkOwner owner = null)
	{
		if (internalEffects == null || internalEffects.Length == 0)
		{
			return;
		}

		if (index < 0 || index >= internalEffects.Length)
		{
			Debug.Log("Effect index not in range");
			return;
		}

		PooledEffect effect = internalEffects[index];
		if (!effect.active)
		{
			return;
		}

		effect.rootObject.transform.position = position;
		// The rotation argument is a look direction, not Euler angles; the root is turned to face
		// along it.
		effect.rootObject.transform.rotation = Quaternion.LookRotation(rotation);
		foreach (ParticleSystem particle in effect.particles)
		{
			if (effect.emits == 0)
			{
				particle.Play();
			}
			else
			{
				particle.Emit(effect.emits);
			}
		}

		if (effect.explosion)
		{
			effect.explosion.Explode(owner);
		}

		if (effect.screenShake)
		{
			effect.screenShake.DoShake();
		}

		if (effect.sound)
		{
			effect.sound.Play(position);
		}
	}
}
