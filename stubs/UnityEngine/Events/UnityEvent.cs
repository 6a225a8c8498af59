// Stand-in for the Unity engine (UnityEngine.Events): UnityEvent and UnityAction. Listeners added in
// code are called in order by Invoke, after the persistent calls that a scene or prefab stores (here
// added by the start, as there are no scene files): a method found by its name and its arguments'
// types, called with the call's own arguments or, in a dynamic call, with the event's. Instantiate
// copies the persistent calls, pointed at the copy's objects, and not the listeners.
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
        private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        /// <summary>Stand-in only: adds a call as a scene or prefab stores it, with its own arguments, or with null to pass on the event's.</summary>
        public void AddPersistentListener(Object target, string methodName, object[] arguments)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, arguments = arguments });
        }

        protected void InvokePersistentCalls(Type[] eventTypes, object[] eventArguments)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                call.Invoke(eventTypes, eventArguments);
            }
        }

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

    /// <summary>A call that a scene or prefab stores with an event: a method of an object, with its arguments (null in a dynamic call).</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object[] arguments;

        public void Invoke(Type[] eventTypes, object[] eventArguments)
        {
            if (target != null)
            {
                Type[] types = arguments == null ? eventTypes : arguments.Select(a => a.GetType()).ToArray();
                target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, types, null)
                    .Invoke(target, arguments ?? eventArguments);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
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
            InvokePersistentCalls(Type.EmptyTypes, new object[0]);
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
            InvokePersistentCalls(new[] { typeof(T0) }, new object[] { arg0 });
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
            InvokePersistentCalls(new[] { typeof(T0), typeof(T1) }, new object[] { arg0, arg1 });
            foreach (UnityAction<T0, T1> call in Calls)
            {
                call(arg0, arg1);
            }
        }
    }
}
