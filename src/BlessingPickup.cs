using UnityEngine;

/// <summary>
/// Sits on a blessing's loot prefab beside its Pickup and names the blessing it grants.
/// </summary>
public class BlessingPickup : MonoBehaviour
{
    public Curse currentBlessing;
}
