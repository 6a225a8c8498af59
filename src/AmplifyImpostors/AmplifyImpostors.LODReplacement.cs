/*
 * Ways to put an impostor into LOD levels. DoNothing is 0, and values follow declaration order, so
 * adding a member shifts the ones after it.
 */
using UnityEditor;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEditor.SceneManagement;
using UnityEngine.SceneManagement;


namespace AmplifyImpostors
{
	public enum LODReplacement
	{
		DoNothing,
		ReplaceCulled,
		ReplaceLast,
		ReplaceAllExceptFirst,
		ReplaceSpecific,
		ReplaceAfterSpecific,
		InsertAfter
	}
}
