/*
 * On start, finds the nearest PublicGameObject above this object and, if the object it references
 * has a BulletTrail, adds this color to that trail; otherwise it does nothing.
 */
using UnityEngine;

public class ChangeProjectileTrailColor : MonoBehaviour
{
    public Color color;


    void Start()
    {
        PublicGameObject publicGameObject = this.transform.GetComponentInParent<PublicGameObject>();
        if (!publicGameObject)
            return;
        
        BulletTrail bulletTrail = publicGameObject.publicGameObject.GetComponent<BulletTrail>();
        
        if (bulletTrail)
            bulletTrail.AddColor(color);
    }
}
