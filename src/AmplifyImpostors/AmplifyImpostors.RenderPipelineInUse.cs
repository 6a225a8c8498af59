/*
 * Custom is an alias of URP, and both are 3. The two cannot be told apart by value, and ToString
 * may return either name.
 */
using UnityEditor;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEditor.SceneManagement;
using UnityEngine.SceneManagement;


namespace AmplifyImpostors
{
	public enum RenderPipelineInUse
	{
		None,
		LW,
		HD,
		URP,
		Custom = URP
	}
}
