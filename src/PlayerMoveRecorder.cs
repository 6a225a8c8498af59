/*
 * Records and replays the motion of recordedRootTransform's direct children into a
 * PlayerMoveAnimation asset. O toggles recording; starting rebuilds the tracks, and Update then
 * appends one frame per frameInterval. Shift+O plays the stored frames back onto the children,
 * looked up by name. Positions are stored relative to the first child's position at the start of
 * recording. They are replayed relative to where that child is when playback begins.
 */
using System.Collections;
using UnityEngine;

public class PlayerMoveRecorder : MonoBehaviour
{
	public PlayerMoveAnimation currentTargetAnimation;

	public Transform recordedRootTransform;

	public float frameInterval;

	private bool isRecording;

	private float counter;

	public bool recordWeapon;

	private Transform weaponObj;

	private void Awake()
	{
		if (recordWeapon)
		{
			// Created in Awake, so it is already a child when StartRecording builds tracks and
			// gets a track of its own, mirroring the right weapon's pose.
			weaponObj = new GameObject("WeaponObject").transform;
			weaponObj.SetParent(recordedRootTransform);
		}
	}

	/// <summary>
	/// Rebuilds one track per direct child by name. Children sharing a name each fill the track
	/// built at their own index when frames are saved.
	/// </summary>
	public void StartRecording()
	{
		Debug.Log("Start");
		currentTargetAnimation.animationObjects.Clear();
		currentTargetAnimation.frames = 0;
		for (int i = 0; i < recordedRootTransform.childCount; i++)
		{
			Transform child = recordedRootTransform.GetChild(i);
			PlayerMoveKeyFrame playerMoveKeyFrame = new PlayerMoveKeyFrame();
			playerMoveKeyFrame.transformPath = child.name;
			currentTargetAnimation.animationObjects.Add(playerMoveKeyFrame);
		}
		currentTargetAnimation.frameInterval = frameInterval;
		// Every recorded position subtracts this, so the first child starts at zero offset.
		currentTargetAnimation.relativeStartPos = recordedRootTransform.GetChild(0).position;
		isRecording = true;
	}

	public void StopRecording()
	{
		Debug.Log("Stop");
		isRecording = false;
	}

	private void Update()
	{
		if (weaponObj && isRecording)
		{
			weaponObj.transform.position = recordedRootTransform.transform.root.GetComponent<WeaponHandler>().rightWeapon.transform.position;
			weaponObj.transform.rotation = recordedRootTransform.transform.root.GetComponent<WeaponHandler>().rightWeapon.transform.rotation;
		}
		if (Input.GetKeyDown(KeyCode.O) && Input.GetKey(KeyCode.LeftShift))
		{
			StartCoroutine(PlayAnimation());
		}
		else if (Input.GetKeyDown(KeyCode.O))
		{
			if (isRecording)
			{
				StopRecording();
			}
			else
			{
				StartRecording();
			}
		}
		// The counter keeps running while not recording, so the first Update after starting can
		// save a frame at once.
		counter += Time.deltaTime;
		if (isRecording && counter > frameInterval)
		{
			SaveFrame();
			counter = 0f;
		}
	}

	private IEnumerator PlayAnimation()
	{
		// Playback anchors on the first track's transform where it stands now, so the motion
		// replays offset to that child's current spot. Each frame waits frameInterval before the
		// next.
		Vector3 relativePos = recordedRootTransform.Find(currentTargetAnimation.animationObjects[0].transformPath).position;
		int animFrames = 0;
		while (animFrames < currentTargetAnimation.frames)
		{
			for (int i = 0; i < currentTargetAnimation.animationObjects.Count; i++)
			{
				Transform transform = recordedRootTransform.Find(currentTargetAnimation.animationObjects[i].transformPath);
				transform.position = currentTargetAnimation.animationObjects[i].positions[animFrames] + relativePos;
				transform.rotation = currentTargetAnimation.animationObjects[i].rotations[animFrames];
			}
			int num = animFrames + 1;
			animFrames = num;
			yield return new WaitForSeconds(currentTargetAnimation.frameInterval);
		}
	}

	private void SaveFrame()
	{
		currentTargetAnimation.frames++;
		for (int i = 0; i < recordedRootTransform.childCount; i++)
		{
			Transform child = recordedRootTransform.GetChild(i);
			// Uses the track at the same index when its name matches, which keeps same-named
			// children apart. Otherwise it falls back to the first track with that name.
			PlayerMoveKeyFrame animObject = (i < currentTargetAnimation.animationObjects.Count && currentTargetAnimation.animationObjects[i].transformPath == child.name) ? currentTargetAnimation.animationObjects[i] : currentTargetAnimation.GetAnimObject(child.name);
			animObject.positions.Add(child.position - currentTargetAnimation.relativeStartPos);
			animObject.rotations.Add(child.rotation);
		}
		currentTargetAnimation.SetDirty();
	}
}
