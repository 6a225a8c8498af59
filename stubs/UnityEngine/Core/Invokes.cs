// Stand-in for the Unity engine (UnityEngine): MonoBehaviour.Invoke and InvokeRepeating, called by
// name when their time comes in the stand-in's frame loop.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.StandIn
{
    internal static class Invokes
    {
        private class Entry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Time;
            public float RepeatRate;
        }

        private static readonly List<Entry> s_entries = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string method, float delay, float repeatRate)
        {
            s_entries.Add(new Entry { Owner = owner, Method = method, Time = UnityEngine.Time.time + delay, RepeatRate = repeatRate });
        }

        internal static void Cancel(MonoBehaviour owner, string method)
        {
            s_entries.RemoveAll(e => e.Owner == owner && (method == null || e.Method == method));
        }

        internal static void CancelAll(MonoBehaviour owner)
        {
            s_entries.RemoveAll(e => ReferenceEquals(e.Owner, owner));
        }

        internal static void Run()
        {
            float now = UnityEngine.Time.time;
            foreach (Entry entry in s_entries.Where(e => e.Time <= now).OrderBy(e => e.Time).ToList())
            {
                if (!s_entries.Contains(entry))
                {
                    continue;
                }
                if (entry.Owner == null)
                {
                    s_entries.Remove(entry);
                    continue;
                }
                if (entry.RepeatRate > 0f)
                {
                    entry.Time += entry.RepeatRate;
                }
                else
                {
                    s_entries.Remove(entry);
                }
                if (entry.Owner.gameObject.activeInHierarchy)
                {
                    Messages.Call(entry.Owner, entry.Method, new object[0]);
                }
            }
        }
    }
}
