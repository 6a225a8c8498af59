// Stand-in for the Unity engine (UnityEngine): coroutines and the yield instructions they wait on,
// stepped by the stand-in's frame loop as the engine steps them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float m_waitUntil = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (m_waitUntil < 0f)
                {
                    m_waitUntil = Time.realtimeSinceStartup + waitTime;
                }
                if (Time.realtimeSinceStartup < m_waitUntil)
                {
                    return true;
                }
                m_waitUntil = -1f;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !m_predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return m_predicate(); }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_waitingOn;
        internal float m_resumeTime;
        internal int m_resumeFrame;
        internal int m_resumeFixedStep;
        internal bool m_done;

        internal Coroutine()
        {
        }
    }
}

namespace UnityEngine.StandIn
{
    public static class Coroutines
    {
        private static readonly List<Coroutine> s_running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine { m_owner = owner, m_routine = routine };
            coroutine.m_stack.Push(routine);
            s_running.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void Stop(MonoBehaviour owner, Coroutine coroutine)
        {
            if (coroutine != null && coroutine.m_owner == owner)
            {
                Finish(coroutine);
            }
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine coroutine in s_running.Where(c => c.m_owner == owner && c.m_routine == routine).ToList())
            {
                Finish(coroutine);
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in s_running.Where(c => c.m_owner == owner).ToList())
            {
                Finish(coroutine);
            }
        }

        internal static void StopAll(GameObject gameObject)
        {
            foreach (Coroutine coroutine in s_running.Where(c => c.m_owner.m_gameObject == gameObject).ToList())
            {
                Finish(coroutine);
            }
        }

        private static void Finish(Coroutine coroutine)
        {
            coroutine.m_done = true;
            s_running.Remove(coroutine);
        }

        /// <summary>Resumes the coroutines that wait for the given point of the frame.</summary>
        internal static void Step(FramePoint point)
        {
            foreach (Coroutine coroutine in s_running.ToList())
            {
                if (!coroutine.m_done && IsReady(coroutine, point))
                {
                    Advance(coroutine);
                }
            }
        }

        private static bool IsReady(Coroutine coroutine, FramePoint point)
        {
            object waitingOn = coroutine.m_waitingOn;
            if (waitingOn is WaitForFixedUpdate)
            {
                return point == FramePoint.FixedUpdate && Time.s_fixedStepCount >= coroutine.m_resumeFixedStep;
            }
            if (waitingOn is WaitForEndOfFrame)
            {
                return point == FramePoint.EndOfFrame && Time.frameCount >= coroutine.m_resumeFrame;
            }
            if (point != FramePoint.Update || Time.frameCount < coroutine.m_resumeFrame)
            {
                return false;
            }
            if (waitingOn is WaitForSeconds)
            {
                return Time.time >= coroutine.m_resumeTime;
            }
            if (waitingOn is CustomYieldInstruction)
            {
                return !((CustomYieldInstruction)waitingOn).keepWaiting;
            }
            if (waitingOn is Coroutine)
            {
                return ((Coroutine)waitingOn).m_done;
            }
            if (waitingOn is AsyncOperation)
            {
                return ((AsyncOperation)waitingOn).isDone;
            }
            return true;
        }

        private static void Advance(Coroutine coroutine)
        {
            while (!coroutine.m_done)
            {
                if (coroutine.m_owner == null)
                {
                    Finish(coroutine);
                    return;
                }
                IEnumerator top = coroutine.m_stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(coroutine);
                    return;
                }
                if (coroutine.m_done)
                {
                    return;
                }
                if (!moved)
                {
                    coroutine.m_stack.Pop();
                    if (coroutine.m_stack.Count == 0)
                    {
                        Finish(coroutine);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator && !(current is CustomYieldInstruction))
                {
                    coroutine.m_stack.Push((IEnumerator)current);
                    continue;
                }
                coroutine.m_waitingOn = current;
                coroutine.m_resumeFrame = Time.frameCount + (current is WaitForEndOfFrame ? 0 : 1);
                coroutine.m_resumeFixedStep = Time.s_fixedStepCount + 1;
                if (current is WaitForSeconds)
                {
                    coroutine.m_resumeTime = Time.time + ((WaitForSeconds)current).m_Seconds;
                }
                return;
            }
        }
    }

    internal enum FramePoint
    {
        FixedUpdate,
        Update,
        EndOfFrame
    }
}
