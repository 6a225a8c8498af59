// Stand-in for the Photon client library (ExitGames.Client.Photon): an event as the client receives
// it, with its code and parameters.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class EventData
    {
        public byte Code;

        public Dictionary<byte, object> Parameters;

        /// <summary>The parameter under the key, or null when the event does not carry it.</summary>
        public object this[byte key]
        {
            get
            {
                object value;
                if (Parameters == null || !Parameters.TryGetValue(key, out value))
                {
                    return null;
                }
                return value;
            }
            set
            {
                if (Parameters == null)
                {
                    Parameters = new Dictionary<byte, object>();
                }
                Parameters[key] = value;
            }
        }

        public override string ToString()
        {
            return string.Format("Event {0}.", Code);
        }
    }
}
