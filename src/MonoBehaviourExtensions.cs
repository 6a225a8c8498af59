/*
 * Looks for a component on the object itself, then on its children, then on its parents, and
 * returns the first found or null; by default GetComponentInChildren skips inactive children.
 */
using UnityEngine;

public static class MonoBehaviourExtensions
{
    public static T GetComponentInHierarchy<T>(this MonoBehaviour component) where T : Component
    {
        T comp = component.GetComponent<T>();
        if (comp != null)
        {
            return comp;
        }

        comp = component.GetComponentInChildren<T>();
        if (comp != null)
        {
            return comp;
        }

        comp = component.GetComponentInParent<T>();

        return comp;
    }
}
