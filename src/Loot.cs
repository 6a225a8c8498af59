/*
 * Serializable pair of a GameObject and a count. The Range attribute limits inspector input to
 * 1–499 but does not limit values set in code.
 */
using System;
using UnityEngine;

[Serializable]
public struct Loot
{
    public GameObject loot;

    [Range(1f, 499f)]
    public int quanitity;
}
