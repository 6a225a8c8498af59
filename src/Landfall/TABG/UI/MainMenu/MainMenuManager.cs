/*
 * Registers callbacks with PlayFabManager for four stored equipment keys; when a key's action is
 * invoked, its value is read back and handed on. Parrot and music go to the equipable menu and
 * drip goes to the drip menu. The catchphrase is set on CatchPhraseBank and then reloaded by the
 * catchphrase UI. If the client is already logged in when Start runs, the drip, parrot and
 * catchphrase actions are invoked immediately so the menus reflect data already held.
 */
using UnityEngine;
using Landfall.TABG.UI.Catchphrase;
using PlayFab;

namespace Landfall.TABG.UI.MainMenu
{
    public class MainMenuManager : MonoBehaviour
    {
        public EquipableMenu equipableMenu;
        public DripMenu dripMenu;
        public CatchPhraseUI catchPhraseUI;

        private void Start()
        {
            PlayFabManager.AddKeyAction(PlayfabKeys.EQUIPED_PARROT_KEY, delegate ()
            {
                string playerTitleData = PlayFabManager.GetPlayerTitleData(PlayfabKeys.EQUIPED_PARROT_KEY);
                Debug.Log("Got Equipped Parrot from Playfab: " + playerTitleData);
                equipableMenu.OnGotGear(EquipableType.Parrot, playerTitleData);
            });
            PlayFabManager.AddKeyAction(PlayfabKeys.EQUIPED_MUSIC_KEY, delegate ()
            {
                string playerTitleData = PlayFabManager.GetPlayerTitleData(PlayfabKeys.EQUIPED_MUSIC_KEY);
                Debug.Log("Got Equipped Music from Playfab: " + playerTitleData);
                equipableMenu.OnGotGear(EquipableType.Music, playerTitleData);
            });
            PlayFabManager.AddKeyAction(PlayfabKeys.EQUIPED_DRIP_KEY, delegate ()
            {
                string playerTitleData = PlayFabManager.GetPlayerTitleData(PlayfabKeys.EQUIPED_DRIP_KEY);
                Debug.Log("Got Equipped Drip from Playfab: " + playerTitleData);
                dripMenu.OnGotGear(playerTitleData);
            });
            PlayFabManager.AddKeyAction(PlayfabKeys.EQUIPED_CATCHPHRASE_KEY, delegate ()
            {
                string playerTitleData = PlayFabManager.GetPlayerTitleData(PlayfabKeys.EQUIPED_CATCHPHRASE_KEY);
                Debug.Log("Got Equipped catchphrase from Playfab: " + playerTitleData);
                // The bank is updated before LoadCurrentCatchphrase is called, so the UI reload
                // runs after the new value is set.
                CatchPhraseBank.SetCatchphrase(playerTitleData);
                catchPhraseUI.LoadCurrentCatchphrase();
            });
            // All four actions are registered before this check. The immediate invocations below
            // therefore find their callbacks in place.
            if (PlayFabClientAPI.IsClientLoggedIn())
            {
                PlayFabManager.InvokeKeyAction(PlayfabKeys.EQUIPED_DRIP_KEY);
                PlayFabManager.InvokeKeyAction(PlayfabKeys.EQUIPED_PARROT_KEY);
                PlayFabManager.InvokeKeyAction(PlayfabKeys.EQUIPED_CATCHPHRASE_KEY);
            }
        }
    }
}
