/*
 * After the attached Damagable has died, fires collisionEvent when the object hits something
 * outside its own hierarchy hard enough.
 */
using UnityEngine;
using UnityEngine.Events;

public class CarPostDeathExplosion : MonoBehaviour
{
    /// <summary>
    /// Starts at 1 so the first qualifying hit in repeat mode passes the 0.1 second cooldown.
    /// </summary>
    private float counter = 1f;
    public UnityEvent collisionEvent;
    private Damagable damagable;
    public bool onlyOnce = true;
    private bool done;
    public void Disable()
    {
        done = true;
    }

    public Transform transformToMoveToCollisionPoint;
    void Start()
    {
        damagable = GetComponent<Damagable>();
    }

    void Update()
    {
        if (!onlyOnce)
        {
            counter += Time.deltaTime;
        }
    }
    void OnCollisionEnter(Collision collision)
    {
        if(collision.transform.root == transform.root)
        {
            return;
        }
        // Collisions with a relative speed under 5 are ignored.
        if(collision.relativeVelocity.magnitude < 5f)
        {
            return;
        }
        if(!damagable.dead)
        {
            return;
        }
        if (done)
        {
            return;
        }
        if (onlyOnce)
        {
            done = true;
        }
        else
        {
            // In repeat mode, hits less than 0.1 seconds after the previous event are skipped.
            if (counter < 0.1f)
            {
                return;
            }
        }
        counter = 0;
        if (transformToMoveToCollisionPoint)
        {
            // Only the height changes, set to the first contact point's y.
            transformToMoveToCollisionPoint.position = new Vector3(transformToMoveToCollisionPoint.position.x, collision.contacts[0].point.y, transformToMoveToCollisionPoint.position.z);
        }
        collisionEvent.Invoke();
    }
}
