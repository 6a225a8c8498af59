/*
 * One boss phase runs its child actions in order, each until its isActive turns false, and repeats
 * the whole list until its conditions are met. The conditions are passes completed, boss health at
 * or below a fraction, and time spent in the phase. And needs all of them, Or needs any. They are
 * checked every frame while an action runs and after each pass. Completing a phase ends any active
 * action and stops the coroutines on this component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PhaseCondition
{
	public enum ConditionType
	{
		TimesCompleted,
		HealthAtOrBelow,
		Time
	}

	public ConditionType conditionType;

	public float time;

	[Range(0f, 1f)]
	public float healthPercentage = 0.2f;

	public int numberOfTimes = 1;
}
public class BossControllerActionPhase : MonoBehaviour
{
	public PhaseCondition[] conditions;
	public MultipleConditionInteraction groupInteraction;
	public SequenceType sequenceType;
	public enum MultipleConditionInteraction
	{
		And,
		Or
	}

	public enum SequenceType
	{
		Sequence,
		Shuffle,
		Random
	}

	private BossControllerAction[] actions;

	private BossController bossController;

	private int timesCompleted;

	private float timeCounter;

	private void Start()
	{
	}

	private void StartPhase()
	{
		timeCounter = 0f;
		timesCompleted = 0;
	}

	public IEnumerator DoActions()
	{
		actions = GetComponentsInChildren<BossControllerAction>();
		bossController = GetComponentInParent<BossController>();
		for (int i = 0; i < actions.Length; i++)
		{
			actions[i].StartAction();
			while (actions[i].isActive)
			{
				// The time counter keeps adding up across repeated passes.
				timeCounter += Time.deltaTime;
				CheckIfPhaseComplete();
				yield return null;
			}
		}
		timesCompleted++;
		if (!CheckIfPhaseComplete())
		{
			// The next pass runs on this component, so StopAllCoroutines in CompletePhase can end
			// it.
			StartCoroutine(DoActions());
		}
	}

	private bool CheckIfPhaseComplete()
	{
		bool flag = true;
		// The first flag records that every condition holds, the second that at least one does.
		// With no conditions, And completes at once and Or never completes.
		bool flag2 = false;
		for (int i = 0; i < conditions.Length; i++)
		{
			if (conditions[i].conditionType == PhaseCondition.ConditionType.TimesCompleted)
			{
				if (timesCompleted >= conditions[i].numberOfTimes)
				{
					flag2 = true;
				}
				else
				{
					flag = false;
				}
			}
			if (conditions[i].conditionType == PhaseCondition.ConditionType.Time)
			{
				if (timeCounter >= conditions[i].time)
				{
					flag2 = true;
				}
				else
				{
					flag = false;
				}
			}
			if (conditions[i].conditionType == PhaseCondition.ConditionType.HealthAtOrBelow)
			{
				// Health is divided by 100: a health of 20 gives 0.2, which meets the default 0.2
				// threshold.
				if (bossController.bossUnit.m_playerDeath.health / 100f <= conditions[i].healthPercentage)
				{
					flag2 = true;
				}
				else
				{
					flag = false;
				}
			}
		}
		if (groupInteraction == MultipleConditionInteraction.And && flag)
		{
			CompletePhase();
			return true;
		}
		if (groupInteraction == MultipleConditionInteraction.Or && flag2)
		{
			CompletePhase();
			return true;
		}
		return false;
	}

	private void CompletePhase()
	{
		// The action still running is ended too, so it does not carry into the next phase.
		for (int i = 0; i < actions.Length; i++)
		{
			if (actions[i].isActive)
			{
				actions[i].EndAction();
			}
		}
		StopAllCoroutines();
	}
}
