/*
 * Shows the player's current curses as a grid of buttons and passes a clicked curse to the
 * blessings menu for cleansing. Init must be called before the object is enabled, because enabling
 * rebuilds the grid from the stored player. Disabling empties the grid again.
 */
using System.Collections.Generic;
using Landfall.Network;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manages list of cleansing 
/// </summary>
public class CleansingMenuUI : MonoBehaviour
{

    [SerializeField]
    Transform m_Grid;

    [SerializeField]
    GameObject m_cell;

    BlessingsMenu m_BlessingMenu;
    NetworkPlayer m_NetworkPlayer;

    public void Init(NetworkPlayer player, BlessingsMenu menu)
    {
        m_BlessingMenu = menu;
        m_NetworkPlayer = player;
    }

    void OnEnable()
    {
        Populate();
    }

    void OnDisable()
    {
        Clear();
    }

    void Populate()
    {
        // Clearing first keeps repeated enables from stacking duplicate cells.
        Clear();
        List<Curse> curses = m_NetworkPlayer.GetcurrentCurses();

        int curseCount = curses.Count;
        for (int i = 0; i < curseCount; i++)
        {
            GameObject entry = GameObject.Instantiate(m_cell); // instantiate cell, populate props, add to parent(grid)
            TextMeshProUGUI text = entry.GetComponentInChildren<TextMeshProUGUI>();
            text.text = curses[i].curseName;
            // Copied into a local so each listener captures its own curse. Capturing the shared
            // loop index would make every button see its final value.
            Curse c = curses[i];
            entry.GetComponent<Button>().onClick.AddListener(() => OnCurseClicked(c));
            entry.transform.SetParent(m_Grid);
            entry.SetActive(true);
        }
    }

    void OnCurseClicked(Curse c)
    {
        m_BlessingMenu.ClickedCleanse(c);
    }

    void Clear()
    {
        // Destroy takes effect at the end of the frame, so old cells still count as children until
        // then.
        for (int i = m_Grid.childCount - 1; i >= 0; i--) // removed everything under the Grid Transform
        {
            Destroy(m_Grid.GetChild(i).gameObject);
        }
    }
}
