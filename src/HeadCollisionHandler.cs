/*
 * Builds a collisionValue from hits by anything outside this object's own hierarchy and lets it
 * decay toward zero each frame.
 */
using UnityEngine;

public class HeadCollisionHandler : MonoBehaviour
{
    public float collisionValue;

    void Start()
    {
        
    }

    void Update()
    {
        // Lerp by dt*6 removes that fraction each frame: at 60 fps about 10% is lost per frame.
        collisionValue = Mathf.Lerp(collisionValue, 0, Time.deltaTime * 6);
    }

    private void OnCollisionEnter(Collision collision)
    {
        if(collision.transform.root == transform.root)
        {
            return;
        }
        // Entry adds half the relative speed, so a 4 m/s hit adds 2; lasting contact adds a tenth
        // every physics step.
        collisionValue += collision.relativeVelocity.magnitude * 0.5f;
    }

    private void OnCollisionStay(Collision collision)
    {
        if (collision.transform.root == transform.root)
        {
            return;
        }
        collisionValue += collision.relativeVelocity.magnitude * 0.1f;
    }
}
