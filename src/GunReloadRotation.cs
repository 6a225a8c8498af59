using UnityEngine;

public class GunReloadRotation : MonoBehaviour
{
    Gun gun;
    // Start is called before the first frame update
    void Start()
    {
        gun = GetComponentInParent<Gun>();
    }

    // Update is called once per frame
    void Update()
    {
        // Spins about its own forward axis at 3000 degrees per second while reloading, and snaps
        // back when done.
        if (gun.reloading)
            transform.Rotate(Vector3.forward * 3000 * Time.deltaTime, Space.Self);
        else
            transform.localRotation = Quaternion.identity;
    }
}
