/*
 * Fills a grid with one button cell per Steam friend each time the object is enabled. It asks the
 * scene's PhotonServerConnector for friends, rebuilds the grid in the callback, and wires each
 * cell's button to invite that friend through the same connector.
 */
using System.Collections.Generic;

using UnityEngine;



using Steamworks;

using TMPro;

using UnityEngine.Events;

using UnityEngine.UI;



namespace Landfall.Network
{
    public class InviteHandler : MonoBehaviour
    {

        [SerializeField]
        private Transform m_Grid;

        [SerializeField]
        private GameObject m_CellPrefab;

        private void OnEnable()
        {
            FindObjectOfType<PhotonServerConnector>().SearchForFriends(OnFriendsRecieved);
        }
        private void OnFriendsRecieved(List<CSteamID> friendNames)
        {
            ClearGrid();
            for (int i = 0, length = friendNames.Count; i < length; i++)
            {
                Debug.Log(i.ToString() + " : " + friendNames[i].ToString());
                //show list of friends that plays TABG
                GameObject g = Instantiate(m_CellPrefab);


                //name it 
                CSteamID friendID = friendNames[i];


                string friendName = SteamFriends.GetFriendPersonaName(friendID);
                g.GetComponentInChildren<TextMeshProUGUI>(true).text = friendName.ToUpper();

                // friendID is declared inside the loop, so each lambda captures its own ID and not
                // the last one.
                g.GetComponentInChildren<Button>(true).onClick.AddListener(() => { InviteFriend(friendID); });


                g.transform.SetParent(m_Grid, false);
                g.SetActive(true);
            }
        }
        private void ClearGrid()
        {
            for (int i = 0, length = m_Grid.childCount; i < length; i++)
            {
                // Destroy is deferred to the end of the frame, so childCount and the child indices
                // stay stable while this loop runs.
                Destroy(m_Grid.GetChild(i).gameObject);
            }
        }
        void InviteFriend(CSteamID friendID)
        {
            FindObjectOfType<PhotonServerConnector>().InviteFriendToGame(friendID);
        }

    }
}
