/*
 * Searches a transform's hierarchy by name.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TransformExtensions
{
    public static Transform FindChildRecursive(this Transform aParent, string aName)
    {
        // Transform.Find checks direct children first. Only then does the search go depth-first
        // into each child in order, returning the first match or null.
        var result = aParent.Find(aName);
        if (result != null)
            return result;

        foreach (Transform child in aParent)
        {
            result = child.FindChildRecursive(aName);
            if (result != null)
                return result;
        }

        return null;
    }

    public static Transform[] FindChildrenRecursive(this Transform aParent, string aName)
    {
        List<Transform> transforms = new List<Transform>();

        // Collects a matching direct child plus at most the first match found under each child.
        var result = aParent.Find(aName);
        if (result != null)
            transforms.Add(result);

        foreach (Transform child in aParent)
        {
            result = child.FindChildRecursive(aName);
            if (result != null)
                transforms.Add(result);
        }

        return transforms.ToArray();
    }
}
