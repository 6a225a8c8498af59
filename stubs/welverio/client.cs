// Stand-in for the WELVERIO anti-cheat client binding (welverio): the static client that the game
// calls in place of the native library (the game's own welverio/dll_helper.cs is not used here).
// It starts with the success code and reports no early error and no error events; it answers each
// message that it takes from the server with one send request on a following poll, whose bytes are
// the message's SHA-256 digest.
using System.Collections.Generic;
using System.Security.Cryptography;

namespace welverio
{
#pragma warning disable CS8981 // the binding's own lower-case name
    public static class client
    {
        private static readonly Queue<byte[]> s_sendRequests = new Queue<byte[]>();

        public static welverio_err initialize(string path, welverio_mode mode)
        {
            return welverio_err.ok;
        }

        public static welverio_err get_early_error()
        {
            return welverio_err.ok;
        }

        public static string pretty_error(welverio_err err)
        {
            return err.is_ok() ? "No error" : "WELVERIO error " + err.get_pup();
        }

        /// <summary>Fills the event with the next send request, or with none when no answer is waiting.</summary>
        public static void poll_event(welverio_event ev)
        {
            ev.clear();
            if (s_sendRequests.Count > 0)
            {
                ev.set_send_request(s_sendRequests.Dequeue());
            }
        }

        public static void on_data_received(byte[] data)
        {
            s_sendRequests.Enqueue(SHA256.HashData(data));
        }

        public static void close_session()
        {
            s_sendRequests.Clear();
        }

        public static void deinitialize()
        {
        }
    }
#pragma warning restore CS8981
}
