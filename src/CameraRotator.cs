/*
 * Spins this object around its vertical axis in menus when the player drags with the left mouse
 * button. The spin coasts and slows down after the button is released.
 */
using UnityEngine;

public class CameraRotator : MonoBehaviour
{
    public float sensitivity = 1f;
    private float currentRot = -30f;
    private float rotSpeed = 0f;
    void Update()
    {
        if (!Player.localPlayer)
        {
            return;
        }
        // Spin speed is only added while the interface is open and the left button is held.
        if (Player.IsInterface() && Input.GetKey(KeyCode.Mouse0))
        {
            rotSpeed += sensitivity * Input.GetAxis("Mouse X");
        }

        currentRot += rotSpeed * Time.deltaTime;

        transform.localEulerAngles = new Vector3(0, currentRot, 0);
    }
    private void FixedUpdate()
    {
        // While the button is held, the speed falls to 70% each physics step; once released it
        // keeps 95%, giving the coast.
        if (Input.GetKey(KeyCode.Mouse0))
        {
            rotSpeed *= 0.7f;
            return;
        }
        rotSpeed *= 0.95f;
    }
}
