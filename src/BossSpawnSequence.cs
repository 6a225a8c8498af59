/*
 * Spawns objectToSpawn a set number of times at random horizontal points around this object, one
 * spawn every timeBetween seconds once Go is called. Each chosen point stays occupied for two
 * seconds, and during that time later spawns must keep occupationDistance away from it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossSpawnSequence : MonoBehaviour
{
    public enum SpawnTrigger { Sequence }
    public enum SpawnType { RandomPointOnCircle, RandomPointInBox }

    public GameObject objectToSpawn;
    public int numberOfSpawns = 1;
    public float timeBetween = .1f;

    public SpawnTrigger spawnTrigger;

    public SpawnType spawnType;
    public float circleRadius = 10;

    public Vector2 spawnBox;

    float holdNumberFor = 2f;

    public float occupationDistance = 8;

    List<Vector3> occupiedPoints = new List<Vector3>();

    public void Go() {
        StartCoroutine(IGo());
    }

    IEnumerator IGo() {
        for (int i = 0; i < numberOfSpawns; i++)
        {
            Spawn();
            yield return new WaitForSeconds(timeBetween);
        }
    }

    void Spawn() {
        Vector3 spawnPoint = GetSpawnPos();
        // The held point is stored relative to this object, matching the offsets GetSpawnPos
        // compares before it adds transform.position.
        StartCoroutine(HoldPoint(spawnPoint - transform.position));
        Instantiate(objectToSpawn, spawnPoint, Quaternion.identity);
    }

    Vector3 GetSpawnPos() {
        Vector3 toReturn = Vector3.zero;
        if (spawnType == SpawnType.RandomPointOnCircle)
        {
            // insideUnitCircle fills the whole disc, not only its edge; its y moves to z so the
            // point lies flat.
            toReturn = Random.insideUnitCircle * circleRadius;
            toReturn.z = toReturn.y;
            toReturn.y = 0;
        }
        else if (spawnType == SpawnType.RandomPointInBox)
        {
            toReturn = new Vector3(spawnBox.x * Random.Range(-1f, 1f), 0, spawnBox.y * Random.Range(-1f, 1f));
        }

        for (int i = 0; i < occupiedPoints.Count; i++)
        {
            // A point too close to a held one is rejected, and a fresh point is drawn recursively.
            if (Vector3.Distance(toReturn, occupiedPoints[i]) < occupationDistance) {
                return GetSpawnPos();
            }
        }

        return transform.position + toReturn;
    }

    IEnumerator HoldPoint(Vector3 p) {
        occupiedPoints.Add(p);
        yield return new WaitForSeconds(holdNumberFor);
        occupiedPoints.Remove(p);
    }

}
