/*
 * Places folders either relative to the prefab or globally. RelativeToPrefab is 0, so it is the
 * default.
 */
using UnityEditor;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEditor.SceneManagement;
using UnityEngine.SceneManagement;


namespace AmplifyImpostors
{
	public enum FolderMode
	{
		RelativeToPrefab,
		Global
	}
}
