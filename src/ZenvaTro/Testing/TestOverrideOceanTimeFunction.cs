/*
 * At startup, replaces the ocean manager's time function so that its evaluated time follows sin of
 * game time and swings between -1 and 1.
 */
using UnityEngine;

namespace ZenvaTro.Testing
{
	public class TestOverrideOceanTimeFunction : MonoBehaviour
	{
		private void Start() {
			Singleton<OceanManager>.Instance.OverrideTimeEvaluationFunction(() => {
				return Mathf.Sin(Time.time);
			});
		}
	}
}
