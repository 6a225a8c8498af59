/*
 * Each frame zeroes the world roll angle, keeping the X and Y Euler angles as read.
 */
using UnityEngine;

public class KillZRotation : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, 0);
    }
}
