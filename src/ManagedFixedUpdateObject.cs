using UnityEngine;

/// <summary>
/// Base class for objects driven by ManagedFixedUpdateHandler instead of their own FixedUpdate.
/// </summary>
public abstract class ManagedFixedUpdateObject : MonoBehaviour
{
    public abstract void ManagedFixedUpdate();

    protected virtual void Start()
    {
        // Requires the handler to exist already, otherwise Instance is still null.
        ManagedFixedUpdateHandler.Instance.Add(this);
    }

    protected virtual void OnDestroy()
    {
        // The handler may be destroyed first during scene teardown, so removal is skipped when it
        // is gone.
        if (ManagedFixedUpdateHandler.Instance != null)
        {
            ManagedFixedUpdateHandler.Instance.Remove(this);
        }
    }
}
