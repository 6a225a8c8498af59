/*
 * Stop flips the object half a turn with Rotate, then, one frame later, moves it so that its
 * collider's bounds center returns to where it was before the flip.
 */
using UnityEngine;

public class PDSOReverse : PDSO
{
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
        Vector3 centerPos = GetComponent<Collider>().bounds.center;
        base.transform.Rotate(base.transform.right, 180f, Space.World);
        // Waits a frame so the collider bounds reflect the rotation before the correction is
        // measured.
        yield return null;
        Vector3 translate = centerPos - GetComponent<Collider>().bounds.center;
        base.transform.position += translate;
    }
}
