/*
 * Serializable pair of transforms; PlayerIKHandlerLate copies t2's pose onto t1.
 */
using UnityEngine;

[System.Serializable]
public class Transform2
{
	public Transform t1;

	public Transform t2;
}
