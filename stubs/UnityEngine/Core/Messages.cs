// Stand-in for the Unity engine (UnityEngine): calls engine messages (Awake, Update, OnTriggerEnter,
// ...) on a script by name at any access level, as the engine does. An exception in a message is
// logged and the caller goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    public static class Messages
    {
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();

        public static MethodInfo Find(Type type, string name, int argumentCount)
        {
            var key = (type, name, argumentCount);
            MethodInfo found;
            if (s_methods.TryGetValue(key, out found))
            {
                return found;
            }
            MethodInfo withoutArguments = null;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name != name || method.IsAbstract || method.ContainsGenericParameters)
                    {
                        continue;
                    }
                    int count = method.GetParameters().Length;
                    if (count == argumentCount && found == null)
                    {
                        found = method;
                    }
                    else if (count == 0 && withoutArguments == null)
                    {
                        withoutArguments = method;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            found = found ?? withoutArguments;
            s_methods[key] = found;
            return found;
        }

        /// <summary>Calls the message and returns whether the target had it.</summary>
        public static bool Send(object target, string name, params object[] arguments)
        {
            MethodInfo method = Find(target.GetType(), name, arguments.Length);
            if (method == null)
            {
                return false;
            }
            object result = Invoke(target, method, arguments);
            IEnumerator routine = result as IEnumerator;
            MonoBehaviour behaviour = target as MonoBehaviour;
            if (routine != null && behaviour != null)
            {
                behaviour.StartCoroutine(routine);
            }
            return true;
        }

        /// <summary>Calls the method and returns its result (null when it has none or is missing).</summary>
        public static object Call(object target, string name, object[] arguments)
        {
            MethodInfo method = Find(target.GetType(), name, arguments.Length);
            if (method == null)
            {
                Debug.LogError("Trying to call " + name + " on " + target + ", which has no such method.");
                return null;
            }
            return Invoke(target, method, arguments);
        }

        private static object Invoke(object target, MethodInfo method, object[] arguments)
        {
            try
            {
                return method.Invoke(target, method.GetParameters().Length == 0 ? null : arguments);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }
}
