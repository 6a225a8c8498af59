using UnityEngine;

/// <summary>
/// A vehicle door that swings on its own pivot between its starting (closed) rotation and that
/// rotation turned by openAngles.
/// </summary>
public class CarDoor : MonoBehaviour
{
	public Vector3 openAngles = new Vector3(0f, 70f, 0f);

	public float speed = 5f;

	private Quaternion closedRotation;

	private bool isOpen;

	private void Awake()
	{
		closedRotation = transform.localRotation;
	}

	private void Update()
	{
		Quaternion target = isOpen ? (closedRotation * Quaternion.Euler(openAngles)) : closedRotation;
		transform.localRotation = Quaternion.Slerp(transform.localRotation, target, Time.deltaTime * speed);
	}

	public void OpenDoor()
	{
		isOpen = true;
	}

	public void CloseDoor()
	{
		isOpen = false;
	}
}
