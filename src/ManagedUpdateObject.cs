using UnityEngine;

/// <summary>
/// Base class for objects driven by ManagedUpdateHandler instead of their own Update.
/// </summary>
public abstract class ManagedUpdateObject : MonoBehaviour
{
    public abstract void ManagedUpdate();

    protected virtual void Start()
    {
        // Requires the handler to exist already, otherwise Instance is null.
        ManagedUpdateHandler.Instance.Add(this);
    }

    protected virtual void OnDestroy()
    {
        // Skips removal if the handler was destroyed first.
        if (ManagedUpdateHandler.Instance != null)
        {
            ManagedUpdateHandler.Instance.Remove(this);
        }
    }
}
