using UnityEngine;

/// <summary>
/// The player colours, indexed by the colour number the server gives each player. Loaded from
/// Resources on first access.
/// </summary>
[CreateAssetMenu]
public class TABGColourDatabase : ScriptableObject
{
    private static TABGColourDatabase instance;

    public static TABGColourDatabase Instance
    {
        get
        {
            if (!instance)
            {
                instance = Resources.Load<TABGColourDatabase>("TABGColourDatabase");
            }
            return instance;
        }
    }

    public Color[] colours =
    {
        new Color(0.9f, 0.2f, 0.2f),
        new Color(0.2f, 0.5f, 0.95f),
        new Color(0.25f, 0.8f, 0.3f),
        new Color(0.95f, 0.8f, 0.2f),
        new Color(0.7f, 0.3f, 0.9f),
        new Color(0.95f, 0.5f, 0.15f),
        new Color(0.2f, 0.85f, 0.85f),
        new Color(0.95f, 0.45f, 0.75f)
    };

    /// <summary>
    /// Indices past the end wrap round the table.
    /// </summary>
    public Color GetColourByIndex(int index)
    {
        return colours[index % colours.Length];
    }
}
