/*
 * Runs the start event of border effect i, then its end event after duration seconds.
 */
using UnityEngine;
using UnityEngine.Events;

public class ScreenBorderEffect : MonoBehaviour
{
	public void PlayEffect(int i, float duration)
	{
		base.StartCoroutine(this.borderEffects[i].DoEvents(duration));
	}

	public ScreenBorderEffectInstance[] borderEffects;
}
