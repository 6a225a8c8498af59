// Stand-in for Steamworks.NET (Steamworks): Callback<T> and CallResult<T>. The stand-in's services
// queue their results here; SteamAPI.RunCallbacks hands each one to every registered Callback of
// its type and to the CallResult waiting on its call handle, as the Steam client's dispatch does.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public sealed class Callback<T> : ISteamCallback where T : struct
    {
        public delegate void DispatchDelegate(T param);

        private readonly DispatchDelegate m_Func;

        private Callback(DispatchDelegate func)
        {
            m_Func = func;
            SteamDispatch.Register(typeof(T), this);
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            return new Callback<T>(func);
        }

        void ISteamCallback.Dispatch(object param)
        {
            if (m_Func != null)
            {
                m_Func((T)param);
            }
        }
    }

    public sealed class CallResult<T> : ISteamCallback where T : struct
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private APIDispatchDelegate m_Func;
        private SteamAPICall_t m_hAPICall;

        private CallResult(APIDispatchDelegate func)
        {
            m_Func = func;
        }

        public static CallResult<T> Create(APIDispatchDelegate func = null)
        {
            return new CallResult<T>(func);
        }

        /// <summary>Waits for the given call; a call this result was still waiting for is dropped.</summary>
        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null)
            {
                m_Func = func;
            }
            if (m_hAPICall.m_SteamAPICall != SteamDispatch.InvalidCall)
            {
                SteamDispatch.UnregisterCall(m_hAPICall, this);
            }
            m_hAPICall = hAPICall;
            if (hAPICall.m_SteamAPICall != SteamDispatch.InvalidCall)
            {
                SteamDispatch.RegisterCall(hAPICall, this);
            }
        }

        void ISteamCallback.Dispatch(object param)
        {
            m_hAPICall = new SteamAPICall_t(SteamDispatch.InvalidCall);
            if (m_Func != null)
            {
                m_Func((T)param, false);
            }
        }
    }

    internal interface ISteamCallback
    {
        void Dispatch(object param);
    }

    /// <summary>The queue of results waiting for SteamAPI.RunCallbacks, and the registrations they go to.</summary>
    internal static class SteamDispatch
    {
        internal const ulong InvalidCall = 0;

        private struct Pending
        {
            public object Data;
            public ulong Call;
        }

        private static readonly Dictionary<Type, List<ISteamCallback>> s_callbacks = new Dictionary<Type, List<ISteamCallback>>();
        private static readonly Dictionary<ulong, ISteamCallback> s_callResults = new Dictionary<ulong, ISteamCallback>();
        private static readonly List<Pending> s_queue = new List<Pending>();
        private static ulong s_lastCall;

        internal static void Register(Type type, ISteamCallback callback)
        {
            List<ISteamCallback> list;
            if (!s_callbacks.TryGetValue(type, out list))
            {
                list = new List<ISteamCallback>();
                s_callbacks[type] = list;
            }
            list.Add(callback);
        }

        internal static void RegisterCall(SteamAPICall_t call, ISteamCallback callResult)
        {
            s_callResults[call.m_SteamAPICall] = callResult;
        }

        internal static void UnregisterCall(SteamAPICall_t call, ISteamCallback callResult)
        {
            ISteamCallback registered;
            if (s_callResults.TryGetValue(call.m_SteamAPICall, out registered) && registered == callResult)
            {
                s_callResults.Remove(call.m_SteamAPICall);
            }
        }

        internal static SteamAPICall_t NewCall()
        {
            s_lastCall++;
            return new SteamAPICall_t(s_lastCall);
        }

        /// <summary>Queues a callback for every registered Callback of its type.</summary>
        internal static void Post<T>(T data) where T : struct
        {
            s_queue.Add(new Pending { Data = data, Call = InvalidCall });
        }

        /// <summary>Queues the result of a call: it goes to the CallResult set on that call, and to the Callbacks of its type.</summary>
        internal static void PostResult<T>(SteamAPICall_t call, T data) where T : struct
        {
            s_queue.Add(new Pending { Data = data, Call = call.m_SteamAPICall });
        }

        /// <summary>Delivers what was queued before this run; what the handlers queue waits for the next run.</summary>
        internal static void Run()
        {
            List<Pending> batch = new List<Pending>(s_queue);
            s_queue.Clear();
            foreach (Pending pending in batch)
            {
                List<ISteamCallback> callbacks;
                if (s_callbacks.TryGetValue(pending.Data.GetType(), out callbacks))
                {
                    foreach (ISteamCallback callback in callbacks.ToArray())
                    {
                        Deliver(callback, pending.Data);
                    }
                }
                ISteamCallback callResult;
                if (pending.Call != InvalidCall && s_callResults.TryGetValue(pending.Call, out callResult))
                {
                    s_callResults.Remove(pending.Call);
                    Deliver(callResult, pending.Data);
                }
            }
        }

        /// <summary>At shutdown the queue goes and every registration is dropped, as the dispatcher unregisters them all.</summary>
        internal static void Clear()
        {
            s_queue.Clear();
            s_callResults.Clear();
            s_callbacks.Clear();
        }

        private static void Deliver(ISteamCallback target, object data)
        {
            try
            {
                target.Dispatch(data);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
