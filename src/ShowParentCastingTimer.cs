/*
 * Drives the CastingTimer under this object's root: ShowTimer(id) forwards the color, duration and
 * stopAttack of timers[id], and StopTimer stops it.
 */
using UnityEngine;

public class ShowParentCastingTimer : MonoBehaviour
{
	public CastingTimerInstance[] timers;
	CastingTimer timer;
    // Start is called before the first frame update
    void Start()
    {
        // Searching from the root finds the timer anywhere in the character hierarchy.
        timer = transform.root.GetComponentInChildren<CastingTimer>();
    }

	public void ShowTimer(int timerID)
	{
		timer.ShowCounter(timers[timerID].color, timers[timerID].duration, timers[timerID].stopAttack);
	}

	public void StopTimer()
	{
		timer.StopTimer();
	}
}

/// <summary>
/// Serializable so each preset can be set up in the Inspector.
/// </summary>
[System.Serializable]
public class CastingTimerInstance
{
	public bool stopAttack;
	public Color color;
	public float duration;
}
