/*
 * Image file formats with explicit values 0 to 2, so their numbers stay fixed even if the members
 * are reordered.
 */
using UnityEditor;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEditor.SceneManagement;
using UnityEngine.SceneManagement;


namespace AmplifyImpostors
{
	public enum ImageFormat
	{
		PNG = 0,
		TGA = 1,
		EXR = 2
	}
}
