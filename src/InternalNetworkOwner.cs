/*
 * Records which player owns a networked object: their byte index, an optional root transform and
 * the player client taken from it. Whether the local player is the owner is worked out once when
 * the object is built, by comparing with the Photon server handler's local player index, and is
 * not updated later.
 */
using Landfall.Network;
using UnityEngine;

public class InternalNetworkOwner
{
    private bool isMine;

    public byte OwnerID { get; private set; }

    public Transform OwnerRoot { get; private set; }

    public TABGPlayerClient OwnerPlayer { get; private set; }

    public InternalNetworkOwner()
    {
        // The default owner is byte.MaxValue, and isMine stays false.
        OwnerID = byte.MaxValue;
    }

    public InternalNetworkOwner(InternalNetworkOwner owner)
    {
        OwnerID = owner.OwnerID;
        OwnerRoot = owner.OwnerRoot;
        OwnerPlayer = owner.OwnerPlayer;
        // The copy works out ownership again instead of copying isMine.
        isMine = OwnerID == PhotonServerHandler.instance.LocalPlayer.PlayerIndex;
    }

    public InternalNetworkOwner(byte owner, Transform ownerRoot = null)
    {
        OwnerID = owner;
        OwnerRoot = ownerRoot;
        if (ownerRoot != null)
        {
            // A non-null root must carry a NetworkPlayer, because its m_Player becomes the owner
            // player.
            OwnerPlayer = ownerRoot.GetComponent<NetworkPlayer>().m_Player;
        }
        isMine = OwnerID == PhotonServerHandler.instance.LocalPlayer.PlayerIndex;
    }

    public bool IsMine()
    {
        return isMine;
    }
}
