/*
 * Altar interactable that builds its prompts from the current interact binding on Start. It picks
 * a prompt by whether the local player holds souls and whether the server reports dead teammates,
 * and opens the blessing menu when used.
 */
using Landfall.Network;
using TABGInput;
using UnityEngine;

public class Altar : Interactable
{
    private string HAS_SOUL_PROMPT;
    private string NO_SOULS_PROMPT;
    private string BLESSING_PROMPT;
    PhotonServerHandler m_ServerHandler;
    // Start is called before the first frame update
    void Start()
    {
        m_ServerHandler = PhotonServerHandler.instance;
        // The binding is formatted into the text once here, so the prompts keep showing the key
        // that was bound at Start.
        HAS_SOUL_PROMPT = string.Format("PRESS [ {0} ] TO SUMMON BACK YOUR FRIENDS", PlayerActions.GetCurrentBinds(PlayerActions.Instance.m_Interact));
        BLESSING_PROMPT = string.Format("PRESS [ {0} ] TO CLEANSE OR REVIVE", PlayerActions.GetCurrentBinds(PlayerActions.Instance.m_Interact));
        NO_SOULS_PROMPT = string.Format("YOU NEED SOULS TO USE THIS ALTAR!");
    }

    public override string GetPrompt()
    {
        // With souls and dead teammates the summon prompt shows; with souls but no dead teammates,
        // the cleanse-or-revive prompt; without souls, the no-souls prompt.
        if(Player.localPlayer.m_inventory.GetCountOfSoulsInInventory() > 0)
        {
            if(!m_ServerHandler.HasDeadTeamMates())
            {
                return BLESSING_PROMPT;
            }
            else
            {
                return HAS_SOUL_PROMPT;
            }
        }
        return NO_SOULS_PROMPT;
    }

    public override void Interact()
    {
        // Interact checks no souls itself; it always opens the blessing menu with the player's
        // altar summon.
        Player.localPlayer.BlessingMenu.Open(Player.localPlayer.m_altarSummon);
    }
}
