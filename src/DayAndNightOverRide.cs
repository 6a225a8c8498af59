/*
 * Swaps its own keyframes into the running day–night cycle on Start and restores the previous
 * array when disabled.
 */
using UnityEngine;

public class DayAndNightOverRide : MonoBehaviour
{
	private void Start()
	{
		this.timeFramesBeforew = DayAndNightCycle.instance.timeFrames;
		DayAndNightCycle.instance.timeFrames = this.timeFrames;
	}

	private void OnDisable()
	{
		DayAndNightCycle.instance.timeFrames = this.timeFramesBeforew;
	}

	public DayAndNightCycle.TimeOfDay[] timeFrames;

	private DayAndNightCycle.TimeOfDay[] timeFramesBeforew;
}
