/*
 * Shows the selected battle pass level and its XP bar, and can animate the bar from an old level
 * and XP to new stats. The animated SetProgress draws the old state at once. After a realtime
 * delay, a coroutine then eases the bar toward the new fraction. On a level-up it first fills the
 * bar to full, then redraws the new level at zero and eases again. Both stats-based entry points
 * stop any running animation first, so one coroutine at most drives the bar.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BattlepassPreviewUI : MonoBehaviour
{
	public Image xpBarImage;
	public TextMeshProUGUI selectedBattlePass;
	public TextMeshProUGUI passLevelText;

	/// <summary>
	/// Handle of the running bar animation, kept so the next call can stop it before starting
	/// another.
	/// </summary>
	Coroutine cachedCorutine;


	Landfall.Network.BattlepassInstanceStats debugBR;
	void Start()
	{
		debugBR = new Landfall.Network.BattlepassInstanceStats("TEST BATTLE PASS");
	}

	void Update()
	{
	}

	public void SetProgress(Landfall.Network.BattlepassInstanceStats stats, uint oldLevel, uint oldXP, float delay = 0.0f)
	{
		if (cachedCorutine != null)
		{
			StopCoroutine(cachedCorutine);
			cachedCorutine = null;
		}

		SetProgress(oldLevel, oldXP, stats.passName);

		cachedCorutine = StartCoroutine(Corutine());

		IEnumerator Corutine()
		{
			yield return new WaitForSecondsRealtime(delay);


			bool levelUp = oldLevel < stats.level;

			// Each fraction is XP divided by the rounded-up XP needed for that level. For example,
			// 30 XP with 120 needed gives 0.25.
			float from = (float)oldXP / Mathf.CeilToInt(Landfall.Network.BattlepassInstanceStats.GetXPNeededToLevel(oldLevel, stats.passName));

			float to = (float)stats.xp / Mathf.CeilToInt(Landfall.Network.BattlepassInstanceStats.GetXPNeededToLevel(stats.level, stats.passName));

			float currentProgress = from;

			float velocity = 0.0f;
			float smooth = 15.0f;
			float speed = 20.0f;

			if (levelUp)
			{
				to = 1.0f;
			}

			// Spring-like easing: velocity moves toward 15 times the remaining gap and is
			// integrated with unscaled time, so it also runs while time scale is zero. The loop
			// lasts 0.35 s on a level-up and 1.5 s otherwise.
			for (float t = 0.0f; t < (levelUp ? 0.35f : 1.5f); t += Time.unscaledDeltaTime)
			{
				float d = to - currentProgress;
				velocity = FRILerp.Lerp(velocity, d * smooth, speed);
				currentProgress += velocity * Time.unscaledDeltaTime;
				SetBarProgress(currentProgress);
				yield return null;
			}

			if (levelUp)
			{
				// The label jumps to the new level and the bar resets to zero before easing up to
				// the new XP fraction over 2 s.
				SetProgress(stats.level, 0, stats.passName);

				currentProgress = 0.0f;

				to = (float)stats.xp / Mathf.CeilToInt(Landfall.Network.BattlepassInstanceStats.GetXPNeededToLevel(stats.level, stats.passName));

				for (float t = 0.0f; t < 2.0f; t += Time.unscaledDeltaTime)
				{
					float d = to - currentProgress;
					velocity = FRILerp.Lerp(velocity, d * smooth, speed);
					currentProgress += velocity * Time.unscaledDeltaTime;
					SetBarProgress(currentProgress);
					yield return null;
				}
			}

		}
	}

	public void SetProgress(Landfall.Network.BattlepassInstanceStats stats)
	{
		if (cachedCorutine != null)
		{
			StopCoroutine(cachedCorutine);
			cachedCorutine = null;
		}

		SetProgress(stats.level, stats.xp, stats.passName);
	}

	public void SetProgress(uint level, uint xp, string passName)
	{
		selectedBattlePass.text = "BATTLE PASS";

		// The level is shown plus one, so stored level 0 reads "PASS LVL 1".
		passLevelText.text = string.Format("PASS LVL {0}", level + 1);

		float progress = (float)xp / Mathf.CeilToInt(Landfall.Network.BattlepassInstanceStats.GetXPNeededToLevel(level, passName));

		SetBarProgress(progress);
	}

	public void SetBarProgress(float v)
	{
		xpBarImage.fillAmount = v;
	}
}
