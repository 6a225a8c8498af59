/*
 * Maps three keys to a reference-type value through one dictionary keyed by a struct. Reading a
 * missing key gives null instead of throwing, and writing adds or replaces the value.
 */
using System.Collections.Generic;

public class ThreeKeyDictionary<K1, K2, K3, V> where V : class
{
    private readonly Dictionary<Pair<K1, K2, K3>, V> _dict = new Dictionary<Pair<K1, K2, K3>, V>();

    private struct Pair<T1, T2, T3>
    {
        public readonly T1 First;
        public readonly T2 Second;
        public readonly T3 Third;

        public Pair(T1 k1, T2 k2, T3 t3)
        {
            this.First = k1;
            this.Second = k2;
            this.Third = t3;
        }

        /// <summary>
        /// XOR gives (1, 2, 3) and (2, 1, 3) the same hash, but the struct's default field-by-field
        /// Equals still tells them apart. A null reference key throws here.
        /// </summary>
        public override int GetHashCode()
        {
            return First.GetHashCode() ^ Second.GetHashCode() ^ Third.GetHashCode();
        }
    }

    public V this[K1 k1, K2 k2, K3 k3]
    {
        get
        {

            var pair = new Pair<K1, K2, K3>(k1, k2, k3);

            return _dict.ContainsKey(pair) ? _dict[pair] : null;
        }
        set
        {
            var pair = new Pair<K1, K2, K3>(k1, k2, k3);
            if (_dict.ContainsKey(pair))
                _dict[new Pair<K1, K2, K3>(k1, k2, k3)] = value;
            else
                _dict.Add(pair, value);
        }
    }
}
