using UnityEngine;

public class SpawnObject : MonoBehaviour
{
	public GameObject objectToSpawn;

	/// <summary>
	/// Spawns the object at this transform's current position and rotation.
	/// </summary>
	public void Spawn()
	{
		Instantiate(this.objectToSpawn, base.transform.position, base.transform.rotation);
	}
}
