using UnityEngine;
using Landfall.Network;
using System.Text;

/// <summary>
/// Static wrapper around the WELVERIO client: startup, polling its events, forwarding its data to the
/// server, and teardown.
/// </summary>
public class AntiCheatClient
{
    private static PhotonServerHandler m_serverHandler;
    private static bool m_initialized = false;
    private static bool DEBUG_LOG = true;
    private static bool m_tearDown = false;
    private static bool m_didTearDown = false;
    private static bool m_sessionEstablished = false;

    public static void Initialize()
    {
        if (m_initialized) { return; }

        Debug.Log("[ACClient] Initializing Anti cheat");
        // WELVERIO is given the Plugins folder under the data path as its configuration location.
        string path = Application.dataPath + "/Plugins/";
        welverio.welverio_mode mode = welverio.welverio_mode.production;

        Debug.Log($"Client Config Path: {path}");
        welverio.welverio_err res =  welverio.client.initialize(path, mode);
        // A failed startup queues a message whose dismissal quits the application, and leaves
        // m_initialized false so Initialize can be tried again.
        if(!res.is_ok()) {
            string msg = "Anti Cheat Startup Error: " + welverio.client.pretty_error(res);
            System.Action action = Application.Quit;
            Singleton<GlobalCanvasSingleton>.Instance.UIMessageBox.QueueMessage(msg, action);
            Debug.Log("[ACClient] Failure initializing WELVERIO client!");
            return;
        }

        Debug.Log($"[ACClient] Successfully initialized WELVERIO. Mode: {mode}");
        // Marked initialized before the early-error wait, so Deinitialize will still shut WELVERIO
        // down if the process quits during it.
        m_initialized = true;

        // Wait for WELVERIO to determine if anti cheat engine is present or not.
        while(true)
        {
            // Blocks the calling thread until WELVERIO reports no early error or a detected cheat tool.
            res = welverio.client.get_early_error();

            if(res.is_ok()) {
                break;
            }

            uint error_code = res.get_pup();
            // Early error codes 1 and 2 are treated as a detected cheat tool and trigger a quit
            // prompt.
            if(error_code == 1u || error_code == 2u)
            {
                // CE detected operate...
                string msg = string.Format("Cheat Engine Running, Please Terminate Or Uninstall Before Continuing");
                System.Action onError = Application.Quit;
                Singleton<GlobalCanvasSingleton>.Instance.UIMessageBox.QueueMessage(msg, onError);
                return;
            }
        }
    }

    public static void SetServerHandler(PhotonServerHandler handler)
    {
        m_serverHandler = handler;
    }

    public static void Update()
    {
        // Nothing is polled until a server handler is set, and CloseSession clears it again.
        if (m_serverHandler == null) { return; }

        // One event is polled per call, so events are drained at one per frame.
        welverio.welverio_event ac_event = new welverio.welverio_event();
        welverio.client.poll_event(ac_event);
        welverio.welverio_event_id event_id = ac_event.get_event_id();
        switch(event_id) {
        case welverio.welverio_event_id.error:
            if(DEBUG_LOG)
            {
                Debug.Log("[AntiCheatClient] WELVERIO Event Error " + welverio.client.pretty_error(ac_event.get_error_code()));
            }

            // This causes loads of problems just do shut down the entire process
            Singleton<GlobalCanvasSingleton>.Instance.UIMessageBox.QueueMessage(("Anti Cheat Error: " + welverio.client.pretty_error(ac_event.get_error_code())), Application.Quit);

            if (m_serverHandler != null)
            {
                m_serverHandler.Disconnect(false);
            }

            return;
        case welverio.welverio_event_id.send_request:
            // Outgoing WELVERIO data is duplicated before it is handed to the server handler, which
            // sends it over the anti-cheat channel.
            m_serverHandler.ClientSendACDataChannelRequest(ac_event.duplicate_send_event());
            break;
        }

        // The teardown prompt fires at most once, and only while a session is established.
        if(m_tearDown && !m_didTearDown && m_sessionEstablished)
        {
            m_didTearDown = true;
            System.Action onError = Application.Quit;
            Singleton<GlobalCanvasSingleton>.Instance.UIMessageBox.QueueMessage(ErrorMessages.AC_LAUNCH_FAILURE, onError);
            if (m_serverHandler != null)
            {
                m_serverHandler.Disconnect(false);
            }
        }
    }

    public static void CloseSession()
    {
        // Clears the session flag and the server handler, so Update stops polling until a new
        // handler is set.
        m_sessionEstablished = false;
        welverio.client.close_session();
        if(DEBUG_LOG)
        {
            Debug.Log("[ACClient] Closing Session");
        }

        m_serverHandler = null;
    }

    public static void OnData(byte[] acMessage)
    {
        // Incoming anti-cheat payloads from the server are passed straight to WELVERIO.
        welverio.client.on_data_received(acMessage);
    }

    public static void PrintByteArray(byte[] bytes)
    {
        var sb = new StringBuilder("new byte[] { ");
        foreach (var b in bytes)
        {
            sb.Append(b + ", ");
        }
        sb.Append("}");
        Debug.Log(sb.ToString());
    }

    public static void Deinitialize()
    {
        // Guarded so that repeated or unmatched calls do not deinitialize WELVERIO twice.
        if (!m_initialized) { return; }
        m_initialized = false;
        welverio.client.deinitialize();
        if(DEBUG_LOG)
        {
            Debug.Log("[ACClient] Deinitialized.");
        }
    }
}
