/*
 * Counts a timer down each frame and then destroys its object. Removal is either immediate or
 * comes after a coroutine shrinks the scale to zero. Sound hooks are called at the shrink and
 * removal steps, along with optional sound events placed at the object's position. The
 * shrinkSoundPlayed flag is shared by Update and Shrink. Once the early grenade shrink sound sets
 * it, the shrink event is not played later.
 */
using System.Collections;
using UnityEngine;

public class RemoveAfterSeconds : MonoBehaviour
{
	public float seconds = 2f;

	public float randomExtra;

	public bool shrink;

	[SerializeField]
	[FMODUnity.EventRef]
	private string shrinkFMODEvent;

	[SerializeField]
	[FMODUnity.EventRef]
	private string removeFMODEvent;

	private float defaultSize;

	private bool shrinkSoundPlayed;

	private SonigonVegetationDestroySound vegetationDestroySound;

	private SonigonGrenadeSounds grenadeSounds;

	private void Start()
	{
		if (randomExtra != 0f)
		{
			// The random extra is added once. For example, seconds 2 with randomExtra 1 gives a
			// lifetime between 2 and 3 seconds.
			seconds += Random.Range(0f, randomExtra);
		}
		// Only the x scale is stored. Shrink subtracts a rate based on it from all three axes.
		defaultSize = base.transform.localScale.x;
		if (GetComponent<SonigonVegetationDestroySound>() != null)
		{
			vegetationDestroySound = GetComponent<SonigonVegetationDestroySound>();
		}
		if (GetComponent<SonigonGrenadeSounds>() != null)
		{
			grenadeSounds = GetComponent<SonigonGrenadeSounds>();
		}
	}

	private void Update()
	{
		seconds -= Time.deltaTime;
		// Fires the grenade shrink sound once, as soon as the remaining time drops below that
		// sound's lead time, so it can begin before the shrink starts.
		if (grenadeSounds != null && grenadeSounds.playShrinkSFX && !shrinkSoundPlayed && seconds < grenadeSounds.shrinkSFXSecondsBeforeRemove)
		{
			grenadeSounds.GrenadeSFXShrink();
			shrinkSoundPlayed = true;
		}
		if (seconds < 0f)
		{
			if (shrink)
			{
				StartCoroutine(Shrink());
				// Disabling stops Update from starting the coroutine again every frame. The
				// coroutine keeps running on a disabled component.
				enabled = false;
			}
			else
			{
				Remove();
			}
		}
	}

	private IEnumerator Shrink()
	{
		// The vegetation hook is looked up on the root here, while Remove uses the one cached from
		// this object.
		if (base.transform.root.GetComponent<SonigonVegetationDestroySound>() != null)
		{
			base.transform.root.GetComponent<SonigonVegetationDestroySound>().ShrinkTreeStart();
		}
		if (grenadeSounds != null)
		{
			grenadeSounds.GrenadeSFXShrink();
		}
		if (!string.IsNullOrEmpty(shrinkFMODEvent) && !shrinkSoundPlayed)
		{
			FMOD.Studio.EventInstance eventInstance = FMODUnity.RuntimeManager.CreateInstance(shrinkFMODEvent);
			eventInstance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(base.gameObject.transform.position));
			eventInstance.start();
			// Releasing right after start lets the event play to its end and then free itself.
			eventInstance.release();
			shrinkSoundPlayed = true;
		}
		while (base.transform.localScale.x > 0f)
		{
			// Each frame removes defaultSize × 3 × deltaTime, so a full shrink takes about a third
			// of a second. The last step can leave the scale slightly below zero.
			base.transform.localScale -= Vector3.one * defaultSize * Time.deltaTime * 3f;
			yield return null;
		}
		Remove();
	}

	/// <summary>
	/// Can also be called from outside to skip the timer. It plays the removal hooks and event,
	/// then destroys the whole object.
	/// </summary>
	public void Remove()
	{
		if (vegetationDestroySound != null)
		{
			vegetationDestroySound.RemoveTree();
		}
		if (grenadeSounds != null)
		{
			grenadeSounds.GrenadeSFXRemove();
		}
		if (!string.IsNullOrEmpty(removeFMODEvent))
		{
			FMOD.Studio.EventInstance eventInstance = FMODUnity.RuntimeManager.CreateInstance(removeFMODEvent);
			eventInstance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(base.gameObject.transform.position));
			eventInstance.start();
			eventInstance.release();
		}
		Object.Destroy(base.gameObject);
	}
}
