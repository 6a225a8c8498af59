/*
 * Spins a pedal crank from the parent rigidbody's forward speed and asks the vehicle sound handler
 * for a pedal sound twice per turn.
 */
using UnityEngine;

public class Pedals : MonoBehaviour
{
    public float speed = 1f;

    private Rigidbody rig;

    private float rotation;

    private bool doneHalf;

    private VehicleSoundHandler sound;

    private void Start()
    {
        rig = GetComponentInParent<Rigidbody>();
        sound = GetComponentInParent<VehicleSoundHandler>();
    }

    private void Update()
    {
        if (rig.isKinematic)
        {
            return;
        }

        // Uses local z velocity, so rolling backward lowers the rotation value, and no sound plays
        // until it climbs past 180 again.
        float num = rig.transform.InverseTransformDirection(rig.velocity).z;
        rotation += num * Time.deltaTime * speed;
        base.transform.localEulerAngles = new Vector3(rotation, 0f, 0f);
        if (rotation > 180f && !doneHalf)
        {
            doneHalf = true;
            MakeSound();
        }

        // Each turn plays one sound on passing 180 and one on passing 360; resetting to 0 also
        // re-arms the half-turn sound.
        if (rotation > 360f)
        {
            rotation = 0f;
            doneHalf = false;
            MakeSound();
        }
    }

    public void MakeSound()
    {
        sound.Pedal();
    }
}
