/*
 * Waits startTime seconds, then invokes spawnEvent toSpawn times with interval seconds between
 * calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Airstrike : MonoBehaviour
{
    public float startTime = 1;
    public int toSpawn = 10;
    public float interval = 0.1f;

    public UnityEngine.Events.UnityEvent spawnEvent;
    
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(DoStrike());
    }

    IEnumerator DoStrike()
    {
        yield return new WaitForSeconds(startTime);

        // toSpawn counts down in place and ends at 0. With the defaults, the ten events fire from
        // 1 to 1.9 seconds after Start.
        while(toSpawn > 0)
        {
            spawnEvent.Invoke();
            toSpawn--;
            yield return new WaitForSeconds(interval);
        }
    }
    
}
