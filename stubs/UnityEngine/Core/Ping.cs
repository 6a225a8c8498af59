// Stand-in for the Unity engine (UnityEngine): Ping, an ICMP echo to an address, sent for real
// through the platform's ping; time is the round trip in milliseconds, -1 when it failed.
namespace UnityEngine
{
    public sealed class Ping
    {
        private System.Net.NetworkInformation.Ping m_ping = new System.Net.NetworkInformation.Ping();
        private volatile bool m_isDone;
        private int m_time = -1;

        public Ping(string address)
        {
            m_ping.SendPingAsync(address, 4000).ContinueWith(task =>
            {
                if (task.Status == System.Threading.Tasks.TaskStatus.RanToCompletion && task.Result.Status == System.Net.NetworkInformation.IPStatus.Success)
                {
                    m_time = (int)task.Result.RoundtripTime;
                }
                m_isDone = true;
            });
        }

        public bool isDone
        {
            get { return m_isDone; }
        }

        public int time
        {
            get { return m_time; }
        }

        public void DestroyPing()
        {
            m_ping.Dispose();
        }
    }
}
