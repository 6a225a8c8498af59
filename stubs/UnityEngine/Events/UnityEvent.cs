// Stand-in for the Unity engine (UnityEngine.Events): UnityEvent and UnityAction. Listeners added in
// code are called in order by Invoke, after the persistent calls that a scene or prefab stores (here
// added by the start, as there are no scene files); Instantiate copies the persistent calls, pointed at
// the copy's objects, and not the listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> m_calls = new List<Delegate>();

        protected void AddCall(Delegate call)
        {
            m_calls.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            m_calls.Remove(call);
        }

        public void RemoveAllListeners()
        {
            m_calls.Clear();
        }

        protected Delegate[] Calls
        {
            get { return m_calls.ToArray(); }
        }
    }

    /// <summary>A call that a scene or prefab stores with an event: a method of an object, with its arguments.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object[] arguments;

        public void Invoke()
        {
            if (target != null)
            {
                target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .First(m => m.Name == methodName && m.GetParameters().Length == arguments.Length).Invoke(target, arguments);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        /// <summary>Stand-in only: adds a call as a scene or prefab stores it.</summary>
        public void AddPersistentListener(Object target, string methodName, params object[] arguments)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, arguments = arguments });
        }

        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveCall(call);
        }

        public void Invoke()
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                call.Invoke();
            }
            foreach (UnityAction call in Calls)
            {
                call();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls)
            {
                call(arg0);
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction<T0, T1> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> call in Calls)
            {
                call(arg0, arg1);
            }
        }
    }
}
