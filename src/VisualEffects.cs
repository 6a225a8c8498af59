/*
 * Sends numbered visual effect requests to components on the same object: id 1 stuns with a
 * strength and cap, id 3 plays fade-to-black when present, and other ids do nothing.
 */
using UnityEngine;

public class VisualEffects : MonoBehaviour {

    private StunEffect stunEffect;
    private LockedOutScreen lockedOutScreen;
    private FadeToBlack fadeToBlack;

    // Use this for initialization
    void Start ()
    {
        stunEffect      = GetComponent<StunEffect>();
        fadeToBlack     = GetComponent<FadeToBlack>();
	}

    public void AddVisualEffect(int id, float strength, float maxAmount = 10)
    {
        if (id == 1)
        {
            stunEffect.Stun(strength, maxAmount);
        }
        if(id == 3 && fadeToBlack)
        {
            fadeToBlack.Play();
        }
    }
}
