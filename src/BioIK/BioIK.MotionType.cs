/*
 * Instantaneous or realistic motion. Instantaneous is 0, so it is the default.
 */
namespace BioIK;

using UnityEngine;

public enum MotionType
{
    Instantaneous, Realistic
}
