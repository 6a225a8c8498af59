/*
 * Bit flags that select buffers, so several can be combined with |. For example, AlbedoAlpha |
 * NormalDepth is 1 + 4 = 5. No member is 0, so an empty selection has no name.
 */
using System;
using UnityEditor;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEditor.SceneManagement;
using UnityEngine.SceneManagement;


namespace AmplifyImpostors
{
	[Flags]
	public enum DeferredBuffers
	{
		AlbedoAlpha			= 1 << 0,
		SpecularSmoothness	= 1 << 1,
		NormalDepth			= 1 << 2,
		EmissionOcclusion	= 1 << 3
	}

}
