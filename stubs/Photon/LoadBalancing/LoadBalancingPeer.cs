// Stand-in for the Photon LoadBalancing client (ExitGames.Client.Photon.LoadBalancing): the peer of a
// LoadBalancingClient. It opens no socket: its "connection" is to the in-process stand-in server
// (ExitGames.Client.Photon.StandIn.PhotonServerStandIn). Operations wait in an outgoing queue until
// the client's Service(), which hands them to the server and then dispatches what came back
// (responses, events, status changes) to the client's OnOperationResponse, OnEvent and
// OnStatusChanged.
using System.Collections.Generic;
using ExitGames.Client.Photon.StandIn;

namespace ExitGames.Client.Photon.LoadBalancing
{
    public class LoadBalancingPeer
    {
        private enum PeerState
        {
            Disconnected,
            Connecting,
            Connected,
            Disconnecting
        }

        private readonly LoadBalancingClient m_listener;
        private readonly object m_lock = new object();
        private readonly Queue<(byte Code, Dictionary<byte, object> Parameters, bool Custom)> m_outgoing = new Queue<(byte, Dictionary<byte, object>, bool)>();
        private readonly Queue<object> m_incoming = new Queue<object>();
        private readonly TrafficStats m_trafficStatsIncoming = new TrafficStats();
        private readonly TrafficStats m_trafficStatsOutgoing = new TrafficStats();
        private PeerState m_state = PeerState.Disconnected;

        internal LoadBalancingPeer(LoadBalancingClient listener, ConnectionProtocol protocol)
        {
            m_listener = listener;
        }

        /// <summary>Milliseconds without an answer before a timeout; the in-process server always answers.</summary>
        public int DisconnectTimeout { get; set; } = 10000;

        public bool TrafficStatsEnabled { get; set; }

        public TrafficStats TrafficStatsIncoming
        {
            get { return m_trafficStatsIncoming; }
        }

        public TrafficStats TrafficStatsOutgoing
        {
            get { return m_trafficStatsOutgoing; }
        }

        /// <summary>The server runs in the process, so an answer takes no time on the wire.</summary>
        public int RoundTripTime
        {
            get { return 0; }
        }

        internal bool IsConnected
        {
            get { return m_state == PeerState.Connected; }
        }

        internal bool IsDisconnected
        {
            get { return m_state == PeerState.Disconnected; }
        }

        /// <summary>
        /// Sends an operation that the load-balancing client does not know itself. The stand-in
        /// server records it and answers it with success. False when the peer is not connected.
        /// </summary>
        public bool OpCustom(byte customOpCode, Dictionary<byte, object> customOpParameters, bool sendReliable)
        {
            return Send(customOpCode, customOpParameters, true);
        }

        internal bool SendOperation(byte operationCode, Dictionary<byte, object> parameters)
        {
            return Send(operationCode, parameters, false);
        }

        private bool Send(byte operationCode, Dictionary<byte, object> parameters, bool custom)
        {
            if (m_state != PeerState.Connected)
            {
                m_listener.DebugReturn(DebugLevel.ERROR, "Cannot send op: " + operationCode + " Not connected. PeerState: " + m_state);
                return false;
            }

            lock (m_lock)
            {
                m_outgoing.Enqueue((operationCode, parameters ?? new Dictionary<byte, object>(), custom));
            }
            return true;
        }

        internal bool Connect(string serverAddress, string applicationId)
        {
            if (m_state != PeerState.Disconnected)
            {
                m_listener.DebugReturn(DebugLevel.WARNING, "Connect() can't be called if peer is not Disconnected. Not connecting.");
                return false;
            }
            if (string.IsNullOrEmpty(serverAddress))
            {
                m_listener.DebugReturn(DebugLevel.ERROR, "Connect() failed: no server address.");
                return false;
            }

            m_state = PeerState.Connecting;
            PhotonServerStandIn.Connect(this, serverAddress);
            return true;
        }

        /// <summary>
        /// Operations already queued reach the server first; the server then lets the peer go and
        /// the Disconnect status arrives at the next Service().
        /// </summary>
        public void Disconnect()
        {
            if (m_state == PeerState.Disconnected || m_state == PeerState.Disconnecting)
            {
                return;
            }

            SendOutgoing();
            m_state = PeerState.Disconnecting;
            PhotonServerStandIn.Disconnect(this);
        }

        /// <summary>Closes the connection on the client side at once, without any further callback.</summary>
        public void StopThread()
        {
            if (m_state == PeerState.Connecting || m_state == PeerState.Connected)
            {
                PhotonServerStandIn.Disconnect(this);
            }

            lock (m_lock)
            {
                m_outgoing.Clear();
                m_incoming.Clear();
            }
            m_state = PeerState.Disconnected;
        }

        internal void Service()
        {
            SendOutgoing();
            DispatchIncoming();
        }

        /// <summary>Called by the stand-in server: a response, an event or a status change for this peer.</summary>
        internal void Deliver(object message)
        {
            lock (m_lock)
            {
                m_incoming.Enqueue(message);
            }
        }

        private void SendOutgoing()
        {
            while (true)
            {
                (byte Code, Dictionary<byte, object> Parameters, bool Custom) operation;
                lock (m_lock)
                {
                    if (m_outgoing.Count == 0)
                    {
                        return;
                    }
                    operation = m_outgoing.Dequeue();
                }

                if (TrafficStatsEnabled)
                {
                    m_trafficStatsOutgoing.CountMessage();
                }
                PhotonServerStandIn.Receive(this, operation.Code, operation.Parameters, operation.Custom);
            }
        }

        private void DispatchIncoming()
        {
            while (true)
            {
                object message;
                lock (m_lock)
                {
                    if (m_incoming.Count == 0)
                    {
                        return;
                    }
                    message = m_incoming.Dequeue();
                }

                if (TrafficStatsEnabled)
                {
                    m_trafficStatsIncoming.CountMessage();
                }

                if (message is StatusCode)
                {
                    StatusCode statusCode = (StatusCode)message;
                    if (statusCode == StatusCode.Connect)
                    {
                        if (m_state != PeerState.Connecting)
                        {
                            continue;
                        }
                        m_state = PeerState.Connected;
                    }
                    else if (statusCode == StatusCode.Disconnect)
                    {
                        m_state = PeerState.Disconnected;
                    }
                    m_listener.OnStatusChanged(statusCode);
                }
                else if (message is OperationResponse)
                {
                    m_listener.OnOperationResponse((OperationResponse)message);
                }
                else if (message is EventData)
                {
                    m_listener.OnEvent((EventData)message);
                }
            }
        }
    }
}
