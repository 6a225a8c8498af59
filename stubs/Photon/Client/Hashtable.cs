// Stand-in for the Photon client library (ExitGames.Client.Photon): the library's Hashtable, a
// Dictionary<object, object> whose indexer returns null for a missing key and whose enumerator
// yields DictionaryEntry items, as System.Collections.Hashtable does.
using System.Collections;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable()
        {
        }

        public Hashtable(int x) : base(x)
        {
        }

        public new object this[object key]
        {
            get
            {
                object value;
                TryGetValue(key, out value);
                return value;
            }
            set
            {
                base[key] = value;
            }
        }

        public new IEnumerator<DictionaryEntry> GetEnumerator()
        {
            foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)this)
            {
                yield return new DictionaryEntry(pair.Key, pair.Value);
            }
        }

        public override string ToString()
        {
            List<string> entries = new List<string>();
            foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)this)
            {
                entries.Add(pair.Key + "=" + pair.Value);
            }
            return "{" + string.Join(", ", entries) + "}";
        }
    }
}
