/*
 * One track of a recorded animation: a transform name plus its position and rotation for each
 * frame, matched index by index.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PlayerMoveKeyFrame
{
	public string transformPath;

	public List<Vector3> positions = new List<Vector3>();

	public List<Quaternion> rotations = new List<Quaternion>();
}
