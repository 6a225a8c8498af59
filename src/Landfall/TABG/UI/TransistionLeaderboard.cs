/*
 * Keeps obj active only while the menu state is Leaderboard, checked after every frame's updates.
 */
using UnityEngine;

namespace Landfall.TABG.UI
{
    public class TransistionLeaderboard : MonoBehaviour
    {
        public GameObject obj;
        void LateUpdate()
        {

            if (MenuState.CurrentMenuState == MenuState.TABGMenuState.Leaderboard)
            {
                obj.SetActive(true);
            }
            else
            {
                obj.SetActive(false);
            }
        }
    }
}
