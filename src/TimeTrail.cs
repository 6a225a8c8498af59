/*
 * Times how long it takes to destroy every Damagable target and keeps the best time in PlayerPrefs
 * under "Best". Start collects the targets and subscribes KillTarget to each one's outOfLiveEvent;
 * Update advances the timer until Finish marks it done and refreshes both labels.
 */
using TMPro;
using UnityEngine;

public class TimeTrail : MonoBehaviour
{
	public Transform populateArrayFromTransform;

	public Damagable[] targets;

	public TextMeshProUGUI text;

	public TextMeshProUGUI best;

	private int targetsKilled;

	private float counter;

	private bool done;

	private void Start()
	{
		// Replaces any inspector value with the first TextMeshProUGUI on this object or its
		// children.
		text = GetComponentInChildren<TextMeshProUGUI>();
		if (populateArrayFromTransform)
		{
			targets = populateArrayFromTransform.GetComponentsInChildren<Damagable>();
		}
		Damagable[] array = targets;
		foreach (Damagable damagable in array)
		{
			damagable.outOfLiveEvent.AddListener(KillTarget);
		}
	}

	private void Update()
	{
		if (!done)
		{
			counter += Time.deltaTime;
		}
		// Holding P resets the stored best to the 999 default.
		if (Input.GetKey(KeyCode.P))
		{
			PlayerPrefs.SetFloat("Best", 999f);
		}
		best.text = "BEST: " + PlayerPrefs.GetFloat("Best", 999f);
		text.text = counter.ToString("f2");
	}

	public void KillTarget()
	{
		targetsKilled++;
		// Counts events, not distinct targets, so a target firing twice counts twice.
		if (targetsKilled >= targets.Length)
		{
			Finish();
		}
	}

	private void Finish()
	{
		done = true;
		if (counter < PlayerPrefs.GetFloat("Best", 999f))
		{
			PlayerPrefs.SetFloat("Best", counter);
		}
	}

	private void Restart()
	{
	}
}
