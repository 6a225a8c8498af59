/*
 * Asset holding a recorded animation. It stores one track per transform name, the frame count, the
 * seconds between frames, and the start position that recorded positions are relative to.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "PlayerMoveAnimation")]
public class PlayerMoveAnimation : ScriptableObject
{
	public List<PlayerMoveKeyFrame> animationObjects = new List<PlayerMoveKeyFrame>();

	public int frames;

	public float frameInterval;

	[HideInInspector]
	public Vector3 relativeStartPos;

	/// <summary>
	/// Returns the first track whose path equals name, or null if none does.
	/// </summary>
	public PlayerMoveKeyFrame GetAnimObject(string name)
	{
		for (int i = 0; i < animationObjects.Count; i++)
		{
			if (animationObjects[i].transformPath == name)
			{
				return animationObjects[i];
			}
		}
		return null;
	}
}
