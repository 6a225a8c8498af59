/*
 * Makes a bomb site interactable that shows a plant prompt only while the local player carries a
 * bomb. On interaction it asks the shared server handler to plant the bomb.
 */
using UnityEngine;
namespace Landfall.Network
{
    public class BombSiteInteractable : Interactable
    {
        //Interactable text
        private string BOMB_PLANT_PROMPT;

        PhotonServerHandler m_ServerHandler;
        public override void Awake()
        {
            // The key binding is read once here, so the prompt keeps whatever bind was current at
            // Awake.
            BOMB_PLANT_PROMPT = $"PRESS [ {TABGInput.PlayerActions.GetCurrentBinds(TABGInput.PlayerActions.Instance.m_Interact)} ] TO PLANT BOMB";
        }

        private void Start()
        {
            if (m_ServerHandler == null)
            {
                m_ServerHandler = PhotonServerHandler.instance;
            }
        }

        public override string GetPrompt()
        {
            if (Player.localPlayer)
            {
                if (!Player.localPlayer.m_inventory.HasBombInInventory())
                {
                    return "Where is the bomb?";
                }
                return BOMB_PLANT_PROMPT;
            }

            //Else
            return "Where is the bomb?";
        }


        public override void Interact()
        {
            if (Player.localPlayer)
            {
                if (Player.localPlayer.m_inventory.HasBombInInventory())
                {
                    Debug.Log("Planting bomb: ");
                    m_ServerHandler.RequestPlantBomb();
                }

                // Fires for any local player interaction, whether or not a bomb was carried.
                onInteract.Invoke();
            }
        }

        
    }

}
