/*
 * The render pipeline a preset targets. Legacy is 0, followed by Lightweight and then
 * HighDefinition.
 */
using UnityEditor;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEditor.SceneManagement;
using UnityEngine.SceneManagement;


namespace AmplifyImpostors
{
	public enum PresetPipeline
	{
		Legacy,
		Lightweight,
		HighDefinition
	}
}
