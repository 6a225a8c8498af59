/*
 * Position, rotation and speed factor held together. A default struct has an all-zero quaternion,
 * not the identity rotation.
 */
using UnityEngine;

public struct TurbineState
{
    public Vector3 Position;

    public Quaternion Rotation;

    public float SpeedFactor;
}
