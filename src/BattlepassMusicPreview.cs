/*
 * Previews a music kit. Setup activates the object, creates an FMOD instance and plays it from the
 * start. Update keeps the sound at the listener each frame. Disabling the object stops and
 * releases it.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class BattlepassMusicPreview : MonoBehaviour
{
	public void Setup(MusicKit musicKit)
	{
		base.gameObject.SetActive(true);
		// Each Setup call creates a new instance.
		if (this.soundInstance.isValid())
		{
			this.ReleaseSound();
		}
		this.soundInstance = RuntimeManager.CreateInstance(musicKit.soundEvent);
		this.Play();
	}

	public void Play()
	{
		this.soundInstance.setTimelinePosition(0);
		this.soundInstance.start();
		this.soundInstance.setVolume(1f);
		this.soundInstance.setPitch(1f);
	}

	private void Update()
	{
		// Placing the event at the listener every frame means the player never hears it from a
		// distance.
		this.soundInstance.set3DAttributes(this.listenerTransform.position.To3DAttributes());
	}

	public void Pause()
	{
		this.soundInstance.stop(STOP_MODE.IMMEDIATE);
	}

	private void OnDisable()
	{
		this.ReleaseSound();
	}

	public void ReleaseSound()
	{
		this.Pause();
		this.soundInstance.release();
	}

	public Transform listenerTransform;

	private EventInstance soundInstance;
}
