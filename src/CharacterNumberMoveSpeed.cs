using UnityEngine;

/// <summary>
/// Keeps the player's movementSpeedAdd holding this component's current number, replacing last
/// frame's value each Update.
/// </summary>
public class CharacterNumberMoveSpeed : MonoBehaviour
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
        if (!player)
            return;
        
        player.stats.movementSpeedAdd -= last;
        // GetNumber is called once here, so sources like DistanceTravelled or stacking mode give
        // the same value for last and the amount added.
        last = num.GetNumber();
        player.stats.movementSpeedAdd += last;
    }

    private void OnDestroy()
    {
        // Removes the last contribution so the speed bonus ends with the component.
        if (player)
            player.stats.movementSpeedAdd -= last;
    }
}
