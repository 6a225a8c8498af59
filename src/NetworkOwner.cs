/*
 * A component that wraps an InternalNetworkOwner and forwards its ownership queries. Awake sets up
 * a default owner, and either Init replaces it, by copying another component's owner or by
 * building one from an owner index and root.
 */
using Landfall.Network;
using UnityEngine;

public class NetworkOwner : MonoBehaviour
{
    public InternalNetworkOwner InternalOwner { get; private set; }

    private void Awake()
    {
        // The default owner means the getters work before Init, with IsMine returning false.
        InternalOwner = new InternalNetworkOwner();
    }

    public void Init(NetworkOwner owner)
    {
        // A new copy is made, so later changes to the source component do not carry over.
        InternalOwner = new InternalNetworkOwner(owner.InternalOwner);
    }

    public void Init(byte owner, Transform ownerRoot = null)
    {
        InternalOwner = new InternalNetworkOwner(owner, ownerRoot);
    }

    public bool IsMine()
    {
        return InternalOwner.IsMine();
    }

    public Transform OwnerRoot()
    {
        return InternalOwner.OwnerRoot;
    }

    public TABGPlayerClient OwnerPlayer()
    {
        return InternalOwner.OwnerPlayer;
    }

    public byte OwnerID()
    {
        return InternalOwner.OwnerID;
    }
}
