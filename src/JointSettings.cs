/*
 * Inspector-editable angular limits that JointUtilities copies onto a ConfigurableJoint.
 */
using System;
using UnityEngine;

[Serializable]
public class JointSettings
{
    [Header("X")]
    public float minX;
    public float maxX;

    [Header("Y")]
    public float limitY;

    [Header("z")]
    public float limitZ;
}
