/*
 * While hoverTime is positive, FixedUpdate counts it down, marks the player as grounded and pushes
 * every rig up by upForce each physics step. The controlling client starts a hover sound once and
 * stops it with a fade when the time runs out or the object is destroyed.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class PlayerHoverEffect : MonoBehaviour
{
	public float hoverTime;

	public float upForce;

	private Player player;

	private HasControl hasControl;

	private bool hoverSoundPlaying;
	private EventInstance playerHoverEventInstance;

	private void Start()
	{
		player = GetComponentInParent<Player>();
		hasControl = GetComponentInParent<HasControl>();
	}

	private void FixedUpdate()
	{
		if (hoverTime > 0f)
		{
			// Inside FixedUpdate, Time.deltaTime returns the fixed step.
			hoverTime -= Time.deltaTime;
			player.standingData.sinceGrounded = 0f;
			player.standingData.isGrounded = true;
			for (int i = 0; i < player.rigHolder.AllRigs.Count; i++)
			{
				player.rigHolder.AllRigs[i].AddForce(Vector3.up * upForce);
			}
			if (hasControl.hasControl && !hoverSoundPlaying) {
				playerHoverEventInstance = RuntimeManager.CreateInstance("{a48ee246-0779-4d04-a93b-edb02b61a5f8}");
				RuntimeManager.AttachInstanceToGameObject(playerHoverEventInstance, player.gameObject);
				playerHoverEventInstance.start();
				// Releasing right after start lets FMOD free the instance once it stops; the
				// handle is still used for stop.
				playerHoverEventInstance.release();
				hoverSoundPlaying = true;
			}
		} else {
			if (hoverSoundPlaying) {
				playerHoverEventInstance.stop(STOP_MODE.ALLOWFADEOUT);
				hoverSoundPlaying = false;
			}
		}
	}

	public void AddHover(float t)
	{
		hoverTime = t;
	}

	private void OnDestroy() {
		playerHoverEventInstance.stop(STOP_MODE.ALLOWFADEOUT);
	}


}
