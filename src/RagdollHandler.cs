using FMODUnity;
using UnityEngine;

/// <summary>
/// Knocks the character down: while timeToFall runs the muscles let go. notRagdollMultiplier
/// scales the muscles as a whole (0 when dead).
/// </summary>
public class RagdollHandler : MonoBehaviour
{
    public float notRagdollMultiplier = 1f;

    public float timeToFall = -1f;

    [EventRef]
    public string fallSound;

    private Transform hip;

    private void Start()
    {
        hip = GetComponentInChildren<Hip>().transform;
    }

    private void FixedUpdate()
    {
        if (timeToFall > 0f)
        {
            timeToFall -= Time.fixedDeltaTime;
        }
    }

    public void Fall(float time, bool sound)
    {
        if (sound && timeToFall <= 0f)
        {
            RuntimeManager.PlayOneShot(fallSound, hip.position);
        }
        if (time > timeToFall)
        {
            timeToFall = time;
        }
    }
}
