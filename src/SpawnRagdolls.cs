/*
 * Spawns enemy or friend prefabs at spawnPos and sets every rigidbody in them to this object's
 * torso velocity plus a small random spread. In the editor, left click spawns an enemy and right
 * click a friend.
 */
using UnityEngine;

public class SpawnRagdolls : MonoBehaviour
{
	private Rigidbody torso;

	public GameObject enemy;
	public GameObject friend;
	public Transform spawnPos;
    // Start is called before the first frame update
    void Start()
    {
		// The velocity source is the Rigidbody on the Torso under this object.
		torso = GetComponentInChildren<Torso>().GetComponent<Rigidbody>();        
    }

    // Update is called once per frame
    void Update()
    {
		if (Application.isEditor)
		{
			if (Input.GetKeyDown(KeyCode.Mouse0))
			{
				SpawnPlayer(false);
			}
			if (Input.GetKeyDown(KeyCode.Mouse1))
			{
				SpawnPlayer(true);
			}
		}
    }

	public void SpawnPlayer(bool isFriend)
	{
		GameObject body = this.gameObject;
		if (isFriend)
		{
			body = Instantiate(friend, spawnPos.transform.position, spawnPos.transform.rotation);
		}
		else
		{
			body = Instantiate(enemy, spawnPos.transform.position, spawnPos.transform.rotation);
		}

		Rigidbody[] bodyRigidbodies = body.GetComponentsInChildren<Rigidbody>();
		foreach (Rigidbody r in bodyRigidbodies)
		{
			// Each body gets its own spread of up to one unit; e.g. a torso at (10,0,0) gives each
			// body a velocity within one unit of that.
			r.velocity = torso.velocity + Random.insideUnitSphere * 1f;
		}
	}
}
