/*
 * Each part registers with GlobalCollisionChecker on Start and unregisters when destroyed.
 * ManagedUpdate counts sinceGrounded upward, and every physics contact with another object, on
 * entering or staying, resets it to zero.
 */
using UnityEngine;

/// <summary>
/// Tracks ground contact of one body part. While active, a contact also grounds the character.
/// </summary>
public class CollisionChecker : MonoBehaviour
{
    public bool active = true;

    public float sinceGrounded;

    private StandingDataHandler standingData;

    private void Start()
    {
        standingData = transform.root.GetComponent<StandingDataHandler>();
        GlobalCollisionChecker.Instance.AddCollisionChecker(this);
    }

    private void OnDestroy()
    {
        if (GlobalCollisionChecker.Instance != null)
        {
            GlobalCollisionChecker.Instance.RemoveCollisionChecker(this);
        }
    }

    public void ManagedUpdate()
    {
        sinceGrounded += Time.deltaTime;
    }

    private void OnCollisionEnter(Collision collision)
    {
        Collide(collision);
    }

    private void OnCollisionStay(Collision collision)
    {
        Collide(collision);
    }

    private void Collide(Collision collision)
    {
        // Contacts with colliders under the same root, such as the character's own limbs, neither
        // reset the timer nor ground it.
        if (collision.transform.root == transform.root)
        {
            return;
        }
        sinceGrounded = 0f;
        // An inactive part still resets its own timer but never calls TouchGround.
        if (active && standingData)
        {
            standingData.TouchGround();
        }
    }
}
