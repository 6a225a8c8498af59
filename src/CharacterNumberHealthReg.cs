using UnityEngine;

/// <summary>
/// Heals the local player every interval seconds by the CharacterNumber's value.
/// </summary>
public class CharacterNumberHealthReg : MonoBehaviour
{
    CharacterNumber cn;
    Player player;
    PlayerDeath pd;

    public float interval;
    float counter;

    // Start is called before the first frame update
    void Start()
    {
        player = transform.root.GetComponent<Player>();
        cn = GetComponent<CharacterNumber>();
        pd = transform.root.GetComponent<PlayerDeath>();
    }

    // Update is called once per frame
    void Update()
    {
        // Only the local player's copy heals, so healing is not applied once per client.
        if (player != Player.localPlayer)
            return;

        counter += Time.deltaTime;
        if (counter > interval)
        {
            counter = 0;
            pd.Heal(cn.GetNumber());
        }
    }
}
