/*
 * Base component whose virtual Stop does nothing here; subclasses override Stop.
 */
using UnityEngine;

public class PDSO : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }

    public virtual void Stop()
    {
    }
}
