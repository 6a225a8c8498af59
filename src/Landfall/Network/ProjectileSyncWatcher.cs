using System;
using System.IO;
using UnityEngine;

namespace Landfall.Network
{
    /// <summary>
    /// Relays small values for one networked object (a projectile, a pickup, a prop) to its copies
    /// on the other clients. A Call method sends a value through the server under WatcherIndex;
    /// PhotonServerHandler hands what arrives to the matching DoStuff method, which raises its
    /// action. Outside a network match a call with includeSelf runs its receiver directly.
    /// </summary>
    public class ProjectileSyncWatcher : MonoBehaviour
    {
        public int WatcherIndex { get; private set; }

        public bool m_HasControl;

        public Action<int> DoStuffWithIntAction;
        public Action<byte> DoStuffWithByteAction;
        public Action<byte, bool> DoStuffWithByteBoolAction;
        public Action<Vector3> DoStuffWithVector3Action;
        public Action<Vector3, Vector3> DoStuffWithTwoVector3Action;
        public Action<float> DoStuffWithFloatAction;
        public Action<bool> DoStuffWithBoolAction;
        public Action<Rigidbody> DoStuffWithRigAction;
        public Action<Rigidbody, Vector3> DoStuffWithRigAndVector3Action;
        public Action<bool, bool, bool, bool> DoStuffAction;

        private bool m_StartedLocally;

        /// <summary>
        /// Takes the server's index and registers with the server handler so packages for that
        /// index reach this watcher. A watcher started with LocalInit was registered by its
        /// shooter, and the handler moves it to the server index itself.
        /// </summary>
        public void Init(int syncIndex, bool hasControl)
        {
            WatcherIndex = syncIndex;
            m_HasControl = hasControl;
            if (!m_StartedLocally)
            {
                PhotonServerHandler.instance.AddSyncWatcher(this);
            }
        }

        /// <summary>
        /// Gives a locally fired projectile its temporary index until the server answers with its
        /// own.
        /// </summary>
        public void LocalInit(int syncIndex)
        {
            WatcherIndex = syncIndex;
            m_HasControl = true;
            m_StartedLocally = true;
        }

        public void CallDoStuffWithInt(int value)
        {
            CallDoStuffWithInt(value, true, true, false);
        }

        public void CallDoStuffWithInt(int value, bool everyone, bool includeSelf, bool isStatic)
        {
            byte[] data = new byte[1 + sizeof(int)];
            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write((byte)SyncProjectileDataType.Int);
                writer.Write(value);
            }

            if (Send(data, everyone, includeSelf, isStatic))
            {
                DoStuffWithInt(value);
            }
        }

        public void CallDoStuffWithFloat(float value, bool everyone, bool includeSelf, bool isStatic)
        {
            byte[] data = new byte[1 + sizeof(float)];
            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write((byte)SyncProjectileDataType.Float);
                writer.Write(value);
            }

            if (Send(data, everyone, includeSelf, isStatic))
            {
                DoStuffWithFloat(value);
            }
        }

        public void CallDoStuffWithTwoVector3(Vector3 first, Vector3 second, bool everyone, bool includeSelf, bool isStatic)
        {
            byte[] data = new byte[1 + 6 * sizeof(float)];
            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write((byte)SyncProjectileDataType.Vector3Vector3);
                writer.Write(first.x);
                writer.Write(first.y);
                writer.Write(first.z);
                writer.Write(second.x);
                writer.Write(second.y);
                writer.Write(second.z);
            }

            if (Send(data, everyone, includeSelf, isStatic))
            {
                DoStuffWithTwoVector3(first, second);
            }
        }

        /// <summary>
        /// The rigidbody must belong to a networked player: it goes out as that player's index and
        /// the rigidbody's index among the player's rigidbodies.
        /// </summary>
        public void CallDoStuffWithRigAndVector3(Rigidbody rig, Vector3 vector, bool everyone, bool includeSelf, bool isStatic)
        {
            RigidBodyIndex rigIndex = rig.GetComponent<RigidBodyIndex>();
            byte[] data = new byte[1 + 2 + 3 * sizeof(float)];
            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write((byte)SyncProjectileDataType.RigidBodyVector3);
                writer.Write(rigIndex.Player);
                writer.Write(rigIndex.Index);
                writer.Write(vector.x);
                writer.Write(vector.y);
                writer.Write(vector.z);
            }

            if (Send(data, everyone, includeSelf, isStatic))
            {
                DoStuffWithRigAndVector3(rig, vector);
            }
        }

        /// <summary>
        /// Sends the package in a network match. Returns true when the caller should run the
        /// receiver itself: outside a network match, when includeSelf is set.
        /// </summary>
        private bool Send(byte[] data, bool everyone, bool includeSelf, bool isStatic)
        {
            if (PhotonServerConnector.IsNetworkMatch)
            {
                PhotonServerHandler.instance.ClientRequestProjectileSyncEvent(WatcherIndex, false, data, everyone, includeSelf, isStatic);
                return false;
            }
            return includeSelf;
        }

        public void DoStuffWithInt(int value)
        {
            DoStuffWithIntAction?.Invoke(value);
        }

        public void DoStuffWithByte(byte value)
        {
            DoStuffWithByteAction?.Invoke(value);
        }

        public void DoStuffWithByteBool(byte value, bool flag)
        {
            DoStuffWithByteBoolAction?.Invoke(value, flag);
        }

        public void DoStuffWithVector3(Vector3 vector)
        {
            DoStuffWithVector3Action?.Invoke(vector);
        }

        public void DoStuffWithTwoVector3(Vector3 first, Vector3 second)
        {
            DoStuffWithTwoVector3Action?.Invoke(first, second);
        }

        public void DoStuffWithFloat(float value)
        {
            DoStuffWithFloatAction?.Invoke(value);
        }

        public void DoStuffWithBool(bool value)
        {
            DoStuffWithBoolAction?.Invoke(value);
        }

        public void DoStuffWithRig(Rigidbody rig)
        {
            DoStuffWithRigAction?.Invoke(rig);
        }

        public void DoStuffWithRigAndVector3(Rigidbody rig, Vector3 vector)
        {
            DoStuffWithRigAndVector3Action?.Invoke(rig, vector);
        }

        public void DoStuff(bool first, bool second, bool third, bool fourth)
        {
            DoStuffAction?.Invoke(first, second, third, fourth);
        }
    }
}
