/*
 * Plays an FMOD event once, at this object or at a given point. effect holds the event that Play
 * uses; Play(string, Vector3) plays another event.
 */
using FMODUnity;
using UnityEngine;

public class OneShotSFX : MonoBehaviour
{
    [EventRef]
    public string effect;

    public void Play()
    {
        Play(effect, transform.position);
    }

    public void Play(Vector3 position)
    {
        Play(effect, position);
    }

    public void Play(string eventPath, Vector3 position)
    {
        RuntimeManager.PlayOneShot(eventPath, position);
    }
}
