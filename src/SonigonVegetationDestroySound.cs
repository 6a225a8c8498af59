/*
 * Plays treeShrinkEvent once at this object's position on the first ShrinkTreeStart call. The
 * shrinkStarted flag makes later calls do nothing.
 */
using UnityEngine;
using FMODUnity;

public class SonigonVegetationDestroySound : MonoBehaviour
{
    [SerializeField] [EventRef] private string treeShrinkEvent;

    private bool shrinkStarted = false;

    public void ShrinkTreeStart()
    {
        if (shrinkStarted == false)
        {
            FMOD.Studio.EventInstance shrinkInstance = FMODUnity.RuntimeManager.CreateInstance(treeShrinkEvent);
            shrinkInstance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject.transform.position));
            shrinkInstance.start(); shrinkInstance.release();
            shrinkStarted = true;
        }
    }

    public void RemoveTree()
    {
    }
}
