using System.Collections.Generic;
using Landfall.Network;
using TMPro;
using UnityEngine;

/// <summary>
/// The podium shown at the end of a brawl: one name per spot, in the order given; spots without a
/// player are hidden.
/// </summary>
public class ScorePodiumHandler : MonoBehaviour
{
    [SerializeField]
    private TextMeshPro[] m_PlayerNames = new TextMeshPro[0];

    public void Populate(List<TABGPlayerClient> players)
    {
        for (int i = 0; i < m_PlayerNames.Length; i++)
        {
            bool hasPlayer = i < players.Count;
            m_PlayerNames[i].gameObject.SetActive(hasPlayer);
            if (hasPlayer)
            {
                m_PlayerNames[i].text = players[i].PlayerName;
            }
        }
    }
}
