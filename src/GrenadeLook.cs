using UnityEngine;

public class GrenadeLook : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        // Eases toward facing world left, covering about deltaTime of the gap each frame.
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(Vector3.left), Time.deltaTime * 1);
    }
}
