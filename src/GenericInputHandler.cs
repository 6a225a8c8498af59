using UnityEngine;

/// <summary>
/// Input of a vehicle, rotor or standalone gun. While hasControl is set it is read from the keys
/// each frame: steering in inputDirection.x, throttle in inputDirection.z, space (drift, fire) and
/// H (horn). Otherwise it keeps what was set on it, such as input received from the network.
/// </summary>
public class GenericInputHandler : MonoBehaviour
{
	public Vector3 inputDirection;

	public bool space;

	public bool pressedH;

	public bool hasControl;

	private void Update()
	{
		if (!hasControl)
		{
			return;
		}
		inputDirection = new Vector3(Input.GetAxis("Horizontal"), 0f, Input.GetAxis("Vertical"));
		space = Input.GetKey(KeyCode.Space);
		pressedH = Input.GetKey(KeyCode.H);
	}

	public void ResetInput()
	{
		inputDirection = Vector3.zero;
		space = false;
		pressedH = false;
	}
}
