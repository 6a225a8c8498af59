/*
 * Shows a teammate's name and, through SetDistance, the distance from worldPos to the local
 * player's head rounded to whole metres, so 12.6 shows as "13m".
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class TeamMateNameUI : MonoBehaviour
{
    public TextMeshProUGUI playerNameUI;
    public TextMeshProUGUI  distanceText;
    public Vector3 worldPos;
    public Image image;
    public void SetPlayerName(string name)
    {
        playerNameUI.text = name;
    }

    public void SetDistance()
    {
        float dist = Vector3.Distance(worldPos, Player.localPlayer.m_head.transform.position);
        distanceText.text = Mathf.RoundToInt(dist) + "m";
    }
}
