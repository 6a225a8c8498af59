/*
 * The marker event calls CallGo, which passes pos and rot through ProjectileSyncWatcher, whose
 * action then runs Go. Go aims the child SpawnObject from the owning player's torso toward pos and
 * spawns it.
 */
using UnityEngine;
using Landfall.Network;

public class SpawnAirStrike : MonoBehaviour
{
    SpawnObject spawn;
    Player player;
	
    void Start()
    {
        player = GetComponentInParent<Player>();
        spawn = GetComponentInChildren<SpawnObject>();
		GetComponent<PlayerPlaceMarkerEvent>().placeMarkerAction += CallGo;
		GetComponent<ProjectileSyncWatcher>().DoStuffWithTwoVector3Action += Go;
	}

	public void CallGo(Vector3 pos, Vector3 rot)
    {
		GetComponent<ProjectileSyncWatcher>().CallDoStuffWithTwoVector3(pos, rot, false, true, false);	
	}

    public void Go(Vector3 pos, Vector3 rot)
    {
        Vector3 direction = pos - player.Torso.transform.position;
        // Zeroing y keeps the strike's heading horizontal regardless of height difference.
        direction.y = 0;
        spawn.transform.position = pos;
        spawn.transform.rotation = Quaternion.LookRotation(direction);
        spawn.Spawn();
    }
}
