/*
 * On Awake, caches the root object's CameraMovement and Holding, then disables every script in
 * sctipsToDisable and the root's RemoveMouse component. Instance returns the cached instance, or
 * else the first one found in the scene.
 */
using UnityEngine;

public class ADSDEBUGGER : MonoBehaviour
{
    public UnityEngine.MonoBehaviour[] sctipsToDisable;
    CameraMovement camMove;
    Holding holding;

    private static ADSDEBUGGER instance;
    public static ADSDEBUGGER Instance
    {
        get
        {
            // Awake never assigns instance, so the first Instance call always runs the scene
            // search.
            if (instance == null)
                instance = FindObjectOfType<ADSDEBUGGER>();
            return instance;
        }
    }
    private void Awake()
    {
        this.camMove = base.transform.root.GetComponentInChildren<CameraMovement>();
        this.holding = base.transform.root.GetComponent<Holding>();

        for (int i = 0; i < sctipsToDisable.Length; i++)
        {
            sctipsToDisable[i].enabled = false;
        }

        this.transform.root.GetComponent<RemoveMouse>().enabled = false;
    }
}
