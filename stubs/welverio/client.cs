// Stand-in for the WELVERIO anti-cheat client binding (welverio): the static client that the game
// calls in place of the native library (the game's own welverio/dll_helper.cs is not used here).
// It starts with the success code, reports no early error, polls no events and sends nothing;
// data from the server is taken and dropped.
namespace welverio
{
#pragma warning disable CS8981 // the binding's own lower-case name
    public static class client
    {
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

        /// <summary>Fills the event with the next one; there never is one, so its id is none.</summary>
        public static void poll_event(welverio_event ev)
        {
            ev.clear();
        }

        public static void on_data_received(byte[] data)
        {
        }

        public static void close_session()
        {
        }

        public static void deinitialize()
        {
        }
    }
#pragma warning restore CS8981
}
