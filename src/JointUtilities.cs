/*
 * Copies the four angular limits from a JointSettings object onto a ConfigurableJoint, leaving
 * every other joint setting untouched.
 */
using UnityEngine;

public static class JointUtilities
{
    /// Sets the settings for a ConfigurableJoint using the values in
    /// a JointSettings object.
    public static void SetJointSettings(JointSettings settings, ConfigurableJoint jointToConfigure)
    {
        // A null joint is skipped silently; a null settings object would throw on the first field
        // read.
        if (jointToConfigure == null)
        {
            return;
        }

        // SoftJointLimit is a struct, so each limit is read as a copy, changed and assigned back,
        // which keeps its bounciness and contact distance; for example minX -30 and maxX 60 allow
        // X rotation from -30 to 60 degrees.
        SoftJointLimit jointLimits = jointToConfigure.lowAngularXLimit;
        jointLimits.limit = settings.minX;
        jointToConfigure.lowAngularXLimit = jointLimits;

        jointLimits = jointToConfigure.highAngularXLimit;
        jointLimits.limit = settings.maxX;
        jointToConfigure.highAngularXLimit = jointLimits;

        jointLimits = jointToConfigure.angularYLimit;
        jointLimits.limit = settings.limitY;
        jointToConfigure.angularYLimit = jointLimits;

        jointLimits = jointToConfigure.angularZLimit;
        jointLimits.limit = settings.limitZ;
        jointToConfigure.angularZLimit = jointLimits;
    }
}
