using UnityEngine;

namespace Landfall.Network
{
    /// <summary>
    /// Base of a component on a networked player that sends its own small packages. NetworkPlayer
    /// gives each one an index, and packages arriving for that index go to OnDataRecieved on the
    /// same component of the sender's copy on every other client.
    /// </summary>
    public class NetworkPackageTransmitter : MonoBehaviour
    {
        private byte m_TransmitterIndex;

        public void Init(byte index)
        {
            m_TransmitterIndex = index;
        }

        protected void SendData(byte[] data)
        {
            PhotonServerHandler.instance.SendNetworkPlayerTransmitterPackage(m_TransmitterIndex, data);
        }

        public virtual void OnDataRecieved(byte[] data)
        {
        }
    }
}
