/*
 * A joint either rotates or translates. Rotational is 0, so it is the default.
 */
namespace BioIK;

using UnityEngine;

public enum JointType
{
    Rotational, Translational
}
