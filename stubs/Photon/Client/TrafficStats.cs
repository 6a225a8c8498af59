// Stand-in for the Photon client library (ExitGames.Client.Photon): a peer's traffic counters, kept
// while the peer's TrafficStatsEnabled is set. The in-process connection sends no packets, so each
// operation, response, event or status change that passes counts as one packet with one command.
namespace ExitGames.Client.Photon
{
    public class TrafficStats
    {
        private int m_packetCount;
        private int m_commandCount;

        internal TrafficStats()
        {
        }

        internal void CountMessage()
        {
            m_packetCount++;
            m_commandCount++;
        }

        public override string ToString()
        {
            return string.Format("TotalPacketCount: {0} TotalCommandsInPackets: {1}", m_packetCount, m_commandCount);
        }
    }
}
