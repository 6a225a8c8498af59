/*
 * Serializable settings for an effect spawned on a projectile hit, with flags for which hits
 * trigger it and a rotation choice.
 */
using System;
using UnityEngine;

[Serializable]
public class ProjectileHitSpawn
{
    public GameObject effectObject;

    public int effectID = -1;

    public ProjectileHitSpawn.SpawnRotation spawnRotation;

    public float stacking = 1f;

    public bool any;

    public bool onPlayerHit;

    public bool onWaterHit;

    public enum SpawnRotation
    {
        normal,

        forward,

        up,

        Identity
    }
}
