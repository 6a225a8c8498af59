/*
 * On Stop, waits three frames, removes any Rigidbody, then sinks the object by its first child
 * collider's height multiplied by a random factor between half of rootHeight and all of it. For
 * example, a collider 2 tall with rootHeight 0.4 sinks between 0.4 and 0.8.
 */
using UnityEngine;

public class PDSORoot : PDSO
{
    public float rootHeight;

    private void Start()
    {
    }

    private void Update()
    {
    }

    public override void Stop()
    {
        StartCoroutine(DelayStop());
    }

    private System.Collections.IEnumerator DelayStop()
    {
        yield return null;
        yield return null;
        yield return null;
        Rigidbody component = GetComponent<Rigidbody>();
        if (component)
        {
            Destroy(component);
        }

        Bounds bounds = GetComponentInChildren<Collider>().bounds;
        float num = bounds.max.y - bounds.min.y;
        base.transform.position += num * Random.Range(rootHeight * 0.5f, rootHeight) * Vector3.down;
    }
}
