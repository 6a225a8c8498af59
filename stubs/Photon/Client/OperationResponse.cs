// Stand-in for the Photon client library (ExitGames.Client.Photon): the server's answer to an
// operation, with the operation's code, a return code (0 is success), an optional debug message
// and the parameters.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class OperationResponse
    {
        public byte OperationCode;

        public short ReturnCode;

        public string DebugMessage;

        public Dictionary<byte, object> Parameters;

        /// <summary>Set on the answer to a custom operation, which the client's own bookkeeping skips.</summary>
        internal bool AnswersCustomOperation;

        /// <summary>The parameter under the key, or null when the response does not carry it.</summary>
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
            return string.Format("OperationResponse {0}: ReturnCode: {1}.", OperationCode, ReturnCode);
        }
    }
}
