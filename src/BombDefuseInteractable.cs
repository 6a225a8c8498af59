/*
 * An interactable bomb that shows a prompt with the player's current interact binding. When used,
 * it asks the shared Photon server handler to defuse.
 */
using Landfall.Network;
using UnityEngine;

public class BombDefuseInteractable : Interactable
{
    private PhotonServerHandler m_ServerHandler;

    private void Start()
    {
        // Only looks up the shared handler when none has been set yet.
        if (m_ServerHandler == null)
        {
            m_ServerHandler = PhotonServerHandler.instance;
        }
    }

    public override string GetPrompt()
    {
        return string.Format("PRESS [ {0} ] TO DEFUSE BOMB", TABGInput.PlayerActions.GetCurrentBinds(TABGInput.PlayerActions.Instance.m_Interact));
    }

    public override void Interact()
    {
        base.Interact();
        // The base interaction runs first, and then the defuse request is sent.
        m_ServerHandler.RequestDefuse();
    }
}
