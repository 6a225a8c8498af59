/*
 * Forwards this object's collision enter and stay callbacks to delegates that other code assigns;
 * a null delegate is skipped.
 */
using UnityEngine;

public class CollisionAction : MonoBehaviour
{
    public System.Action<Collision> enterAction;
    public System.Action<Collision> stayAction;

    public void OnCollisionEnter(Collision collision)
    {
        if(enterAction != null)
            enterAction(collision);
    }

    public void OnCollisionStay(Collision collision)
    {
        if(stayAction != null)
            stayAction(collision);
    }
}
