/*
 * Polls OptionsHolder.AO every frame and enables the AmplifyOcclusionEffect on this object only
 * while that value is 0. Any other value turns it off.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class PostProcessingHandler : MonoBehaviour
{
	private AmplifyOcclusionEffect ao;

	private void Start()
	{
		ao = GetComponent<AmplifyOcclusionEffect>();
	}

	private void Update()
	{
		if (OptionsHolder.AO == 0)
		{
			ao.enabled = true;
		}
		else
		{
			ao.enabled = false;
		}
	}
}
