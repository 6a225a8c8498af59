/*
 * Keeps one target dummy at this spawner. Start resets the kill count and spawns the first dummy.
 * Update watches the dummy's PlayerDeath: when it goes down, Update counts a kill, shows kill
 * feedback and schedules a respawn in 1–3 s. Respawning sends the old dummy away, then
 * instantiates a new one and reports it through spawnDummAction.
 */
using System;
using System.Collections;
using UnityEngine;

public class PlayerDummySpawner : MonoBehaviour
{
	public GameObject player;

	private PlayerDeath currentPlayerDeath;

	private GameObject spawnedPlayer;

	public bool insideSpawn;

	/// <summary>
	/// Static, so every spawner shares it, and each spawner's Start resets it.
	/// </summary>
	public static int CurrentKills;

    public Action<GameObject> spawnDummAction;

    void Start()
	{
		CurrentKills = 0;
		StartCoroutine(RespawnPlayerAfterDelay());
	}

	void Update()
	{
		if (!currentPlayerDeath)
		{
			return;
		}
		if (currentPlayerDeath.isDown && !currentPlayerDeath.dead)
		{
			CurrentKills++;
			InventoryUI.KillFeedback.AddRekt("YOU KILLED A TARGET DUMMY", CurrentKills);
			StartCoroutine(RespawnPlayerAfterDelay(UnityEngine.Random.Range(1f, 3f)));
			// Marking the dummy dead stops this branch from counting the same kill again next
			// frame.
			currentPlayerDeath.dead = true;
		}
	}

	private void AddNewPlayer()
	{
		Vector3 vector = Vector3.zero;
		if (!insideSpawn)
		{
			// Outside the spawn area, a new dummy appears 100 units above the spawner.
			vector = Vector3.up * 100f;
		}
		spawnedPlayer = UnityEngine.Object.Instantiate(player, base.transform.position + vector, base.transform.rotation);
		spawnDummAction?.Invoke(spawnedPlayer);
		currentPlayerDeath = spawnedPlayer.GetComponent<PlayerDeath>();
	}

	private void RemoveOldPlayer()
	{
		if (spawnedPlayer)
		{
			StartCoroutine(RemovePlayerAfterDelay(spawnedPlayer));
		}
	}

	private void RespawnPlayer()
	{
		RemoveOldPlayer();
		AddNewPlayer();
	}

	private IEnumerator RespawnPlayerAfterDelay(float t = 0f)
	{
		yield return new WaitForSeconds(t);
		RespawnPlayer();
	}

	private IEnumerator RemovePlayerAfterDelay(GameObject playerToRemove)
	{
		Transform transform = playerToRemove.GetComponentInChildren<Torso>().transform;
		Rigidbody torsoRig = transform.GetComponent<Rigidbody>();
		// Outside the spawn area, the torso is pushed up until y 1000. Inside, colliders and
		// MakeSureIDontGoThroughThings are turned off so it falls to y 120 or lower. In both cases
		// the dummy is then destroyed.
		if (!insideSpawn)
		{
			while (transform.position.y < 1000f)
			{
                // The acceleration is scaled by deltaTime each frame.
                torsoRig.AddForce(Vector3.up * Time.deltaTime * 10000f, ForceMode.Acceleration);
                yield return null;
			}
		}
		else
		{
			Collider[] componentsInChildren = playerToRemove.GetComponentsInChildren<Collider>();
			foreach (Collider obj in componentsInChildren)
			{
				obj.enabled = false;
			}
			MakeSureIDontGoThroughThings[] componentsInChildren2 = playerToRemove.GetComponentsInChildren<MakeSureIDontGoThroughThings>();
			foreach (MakeSureIDontGoThroughThings obj2 in componentsInChildren2)
			{
				obj2.enabled = false;
			}
			while (transform.position.y > 120f)
			{
				yield return null;
			}
		}
		UnityEngine.Object.Destroy(playerToRemove);
	}
}
