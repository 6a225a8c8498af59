/*
 * Transform and Component helpers: a depth-first name search through all descendants, destroying
 * every child, and getting or adding a component.
 */
using System;
using UnityEngine;

public static class TransformExtension
{
    #region Methods
    /// <summary>
    /// Find child recursively, slower but necessary because default method only works at first hierachache level!
    /// </summary>
    public static Transform FindChildRecursively(this Transform aParent, string name)
    {
        // Each child is checked and then its whole subtree before the next sibling, so a deep
        // match under an earlier child wins over a later direct child.
        foreach (Transform child in aParent)
        {
            if (child.name == name)
                return child;
            var result = child.FindChildRecursively(name);
            if (result != null)
                return result;
        }
        return null;
    }
    /// <summary>
    /// Removes all children from a transform.
    /// </summary>
    public static Transform Clear(this Transform transform)
    {
        foreach (Transform child in transform)
        {
            // Object.Destroy waits until the end of the frame, so the children still exist right
            // after this returns.
            UnityEngine.Object.Destroy(child.gameObject);
        }
        return transform;
    }
    /// <summary>
    /// Used to make it easier to fetch components from gameObjects. 
    /// If the component exists on the gameobject it will return it, if it doesn't exist it will add it to the your gameObject and return it.
    /// </summary>
    public static T GetOrAddComponent<T>(this Component child) where T : Component
    {
        T result = child.GetComponent<T>();
        if (result == null)
            result = child.gameObject.AddComponent<T>();
        return result;
    }

    #endregion
}
