// Stand-in for the WELVERIO anti-cheat client binding (welverio): the result code, the polled event
// and the enums the game reads.
namespace welverio
{
    public enum welverio_mode
    {
        production
    }

    public enum welverio_event_id
    {
        none,
        error,
        send_request
    }

    /// <summary>A result of the client: code 0 is success; get_pup gives the code shown to the user.</summary>
    public struct welverio_err
    {
        internal static readonly welverio_err ok = new welverio_err(0);

        private readonly uint m_code;

        internal welverio_err(uint code)
        {
            m_code = code;
        }

        public bool is_ok()
        {
            return m_code == 0;
        }

        public uint get_pup()
        {
            return m_code;
        }
    }

    /// <summary>An event that poll_event fills: its id, the error of an error event, the bytes of a send request.</summary>
    public class welverio_event
    {
        private welverio_event_id m_id = welverio_event_id.none;
        private welverio_err m_error = welverio_err.ok;
        private byte[] m_data = new byte[0];

        public welverio_event_id get_event_id()
        {
            return m_id;
        }

        public welverio_err get_error_code()
        {
            return m_error;
        }

        /// <summary>A copy of the bytes the client asks to send.</summary>
        public byte[] duplicate_send_event()
        {
            return (byte[])m_data.Clone();
        }

        internal void set_send_request(byte[] data)
        {
            m_id = welverio_event_id.send_request;
            m_data = data;
        }

        internal void clear()
        {
            m_id = welverio_event_id.none;
            m_error = welverio_err.ok;
            m_data = new byte[0];
        }
    }
}
