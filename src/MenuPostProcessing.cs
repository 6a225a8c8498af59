/*
 * Holds a defaultBlurDistance setting of 3.3; Start and LateUpdate do nothing.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class MenuPostProcessing : MonoBehaviour
{
	private void Start()
	{
	}

	private void LateUpdate()
	{
	}

	public float defaultBlurDistance = 3.3f;
}
