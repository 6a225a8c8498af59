/// <summary>
/// Applies a misc effect to the player who owns the hit transform, through its playerEffects,
/// passing effectType, amount, duration and the networked flag.
/// </summary>
public class AddPlayerEffect : PlayerEffect
{
    public bool canHitSelf;
    public PlayerEffectType effectType;
    public float duration;
    public bool networked = true;
    public float amount = 1;

    public override void DoEffect(UnityEngine.Transform target, float multiplier)
    {
        Player componentInParent = target.transform.root.GetComponent<Player>();
        if (!componentInParent)
            return;
        
        // In a network match with canHitSelf off, only the local player is affected; outside a
        // network match every hit player is.
        if (!this.canHitSelf 
            && componentInParent != Player.localPlayer 
            && Landfall.Network.PhotonServerConnector.IsNetworkMatch)
            return;
        
        if (componentInParent.playerEffects)
            componentInParent.playerEffects.CallNetworkedMiscEffect(this.effectType, this.amount, this.duration, this.networked);
    }
}
