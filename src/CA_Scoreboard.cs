/*
 * Rebuilds a scoreboard list for one team. It clears the current rows, then instantiates one row
 * per player reported by the server handler. Each row's name, kills and deaths text is filled in,
 * and all cells are painted with the configured background and border colours. The money cell
 * always shows "?". The list is rebuilt at Start and again every time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Landfall.TABG.UI;
using Landfall.Network;

public class CA_Scoreboard : MonoBehaviour
{
    public CA_ScoreboardItem[] shopItems;
    public GameObject playerItem;
    public bool myTeam = true;
    public Color borderColor;
    public Color bgColor;
    void Start()
    {
        Go();
    }
    void OnEnable()
    {
        Go();
    }
    public void Go()
    {
        void ConfigureItem(GameObject spawned, string playerName, int kills, int deaths)
        {
            spawned.transform.parent = transform;
            // Reparenting keeps the world transform, so the scale is reset to one to stop the
            // parent's scale distorting the row.
            spawned.transform.localScale = Vector3.one;
            spawned.transform.Find("Grid/Name/Text").GetComponent<TextMeshProUGUI>().text = playerName;
            spawned.transform.Find("Grid/Name").GetComponent<Image>().color = bgColor;
            spawned.transform.Find("Grid/Name/Border").GetComponent<Image>().color = borderColor;

            spawned.transform.Find("Grid/Kills/Text").GetComponent<TextMeshProUGUI>().text = kills.ToString();
            spawned.transform.Find("Grid/Kills").GetComponent<Image>().color = bgColor;
            spawned.transform.Find("Grid/Kills/Border").GetComponent<Image>().color = borderColor;

            spawned.transform.Find("Grid/Deaths/Text").GetComponent<TextMeshProUGUI>().text = deaths.ToString();
            spawned.transform.Find("Grid/Deaths").GetComponent<Image>().color = bgColor;
            spawned.transform.Find("Grid/Deaths/Border").GetComponent<Image>().color = borderColor;

            spawned.transform.Find("Grid/Money/Text").GetComponent<TextMeshProUGUI>().text ="?";
            spawned.transform.Find("Grid/Money").GetComponent<Image>().color = bgColor;
            spawned.transform.Find("Grid/Money/Border").GetComponent<Image>().color = borderColor;
        }

        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            // The loop runs once per child and always destroys child 0. DestroyImmediate detaches
            // it at once, so the next pass sees the next child.
            DestroyImmediate(transform.GetChild(0).gameObject);
        }

        // myTeam true asks for team 0, false for team 1.
        TeamWrapper players = PhotonServerHandler.instance.GetPlayersInTeam((byte)(myTeam ? 0 : 1));
        for (int i = 0; i < players.PlayersInTeam.Count; i++)
        {
            TABGPlayerClient p = players.PlayersInTeam[i];
            GameObject spawned = Instantiate<GameObject>(playerItem);
            ConfigureItem(spawned, p.PlayerName, p.NumberOfKills, p.NumberOfDeaths);
        }
    }
}
