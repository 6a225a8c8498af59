/*
 * Extension helpers for GameObject and Component. They set layers down a hierarchy, get or add
 * components, and copy one component's reflected state onto a new one. AddComponent with a
 * template adds a fresh component of the same type and fills it through GetCopyOf.
 */
using System;
using UnityEngine;
using System.Reflection;

public static class GameObjectExtensions
{
    #region Methods

    public static void SetLayerRecursively(this GameObject obj, int layer, int ignorelayer = -1, bool onlyColliders = false)
    {
        // With onlyColliders off, every object is eligible; with it on, only objects that carry a
        // Collider change. Children are visited either way.
        if (!onlyColliders || onlyColliders && obj.GetComponent<Collider>())
        {
            // The default -1 means nothing is excluded. Otherwise, objects already on ignorelayer
            // keep their layer. For example, setting layer 8 with ignorelayer 2 leaves layer 2
            // children as they are.
            if (ignorelayer != -1)
            {
                if (obj.layer != ignorelayer)
                    obj.layer = layer;
            }
            else
                obj.layer = layer;
        }

        foreach (Transform child in obj.transform)
        {
            child.gameObject.SetLayerRecursively(layer, ignorelayer, onlyColliders);
        }
    }

    //Used to make it easier to fetch components from gameObjects. 
    //If the component exists on the gameobject it will return it, if it doesn't exist it will add it to the your gameObject and return it.
    public static T FetchComponent<T>(this GameObject obj) where T : Component
    {
        T component = obj.GetComponent<T>();

        if (component != null) return component;

        return obj.AddComponent<T>();
    }

    public static T AddComponent<T>(this GameObject go, T template) where T : Component
    {
        return go.AddComponent<T>().GetCopyOf(template);
    }

    public static T GetCopyOf<T>(this Component comp, T other) where T : Component
    {
        Type type = comp.GetType();
        // Exact runtime types must match, so a subclass counts as a mismatch and gives null.
        if (type != other.GetType()) return null; // type mis-match
        // DeclaredOnly limits the copy to members declared on the runtime type itself, so
        // inherited fields and properties are not copied.
        BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Default | BindingFlags.DeclaredOnly;
        PropertyInfo[] pinfos = type.GetProperties(flags);
        foreach (var pinfo in pinfos)
        {
            if (pinfo.CanWrite)
            {
                try
                {
                    pinfo.SetValue(comp, pinfo.GetValue(other, null), null);
                }
                catch { } // In case of NotImplementedException being thrown. For some reason specifying that exception didn't seem to catch it, so I didn't catch anything specific.
            }
        }
        // Fields are copied after properties, so a field value overrides anything a property
        // setter wrote. Reference-type values are assigned, not cloned, so both components share
        // them.
        FieldInfo[] finfos = type.GetFields(flags);
        foreach (var finfo in finfos)
        {
            finfo.SetValue(comp, finfo.GetValue(other));
        }
        return comp as T;
    }

    public static bool GetActive(this GameObject target)
    {
        // Gives false when any parent is inactive, even if the object's own flag is set.
        return target.activeInHierarchy;
    }


    #endregion
}
