/*
 * Keeps the player's healthAdd stat offset by the current CharacterNumber value. When the value
 * changes, it swaps the old contribution for the new one and calls StatsChanged; on destroy it
 * removes the contribution.
 */
using UnityEngine;

public class CharacterNumberMaxHp : MonoBehaviour
{
    Player player;
    CharacterNumber num;

    float last;

    void Start()
    {
        num = GetComponent<CharacterNumber>();
        player = GetComponentInParent<Player>();
    }

    // Update is called once per frame
    void Update()
    {
        float current = num.GetNumber();
        if (last != current)
        {
            player.stats.healthAdd -= last;
            player.stats.healthAdd += current;
            player.StatsChanged();
        }
        last = current;
    }

    private void OnDestroy()
    {
        if (player)
        {
            player.stats.healthAdd -= last;
            player.StatsChanged();
        }
    }
}
