// Stand-in for the Unity engine (UnityEngine): ScriptableObject, a data object that is not in a scene.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
            StandIn.Serialization.InitializeDefaults(instance);
            instance.Register();
            return instance;
        }

        internal void Register()
        {
            Engine.RegisterScriptableObject(this);
            Messages.Send(this, "Awake");
            Messages.Send(this, "OnEnable");
        }

        /// <summary>
        /// Does nothing in this stub, while in Unity it marks the object as changed so the editor
        /// saves it.
        /// </summary>
        public void SetDirty()
        {
        }
    }
}
