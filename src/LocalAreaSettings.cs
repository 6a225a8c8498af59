/*
 * Serialized settings asset holding scene collections, a collapse flag, list size, distance from
 * centre, tile and loading-point flags, and a centre point.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalAreaSettings : ScriptableObject
{
    public bool collectionsCollapsed = true;
    public List<SceneCollection> currentCollections = new List<SceneCollection>();

    public int listSizeCollections;
    public int distanceFromCenter;

    public bool tiles;
    public bool showLoadingPoint = true;
    public Vector3 CenterPoint;
}
