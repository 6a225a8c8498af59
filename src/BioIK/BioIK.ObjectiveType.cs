/*
 * Objective kinds, numbered in declaration order from Position (0) to Projection (6).
 */
namespace BioIK;

using UnityEngine;

public enum ObjectiveType
{
    Position, Orientation, LookAt, Distance, Displacement, JointValue, Projection
}
