using TMPro;
using UnityEngine;

/// <summary>
/// Shows the player's level and XP. PlayFabManager hands over the values as it reads the player's
/// statistics and calls ReadStatsDone once it has read them all.
/// </summary>
public class LevelProgressionUI : MonoBehaviour
{
    public TextMeshProUGUI levelText;

    public TextMeshProUGUI xpText;

    private static LevelProgressionUI s_Instance;

    private static int s_PlayerXP;

    private static int s_PlayerLevel;

    private void Awake()
    {
        s_Instance = this;
    }

    private void OnEnable()
    {
        Redraw();
    }

    public static void SetPlayerXP(int xp)
    {
        s_PlayerXP = xp;
    }

    public static void SetPlayerLevel(int level)
    {
        s_PlayerLevel = level;
    }

    /// <summary>
    /// Redraws the shown values; with no level display in the scene there is nothing to redraw.
    /// </summary>
    public static void ReadStatsDone()
    {
        if (s_Instance)
        {
            s_Instance.Redraw();
        }
    }

    private void Redraw()
    {
        levelText.text = "LEVEL " + s_PlayerLevel;
        xpText.text = s_PlayerXP + " XP";
    }
}
