/*
 * Three impostor layouts. Spherical is 0, so it is the default for an unset field.
 */
using UnityEditor;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEditor.SceneManagement;
using UnityEngine.SceneManagement;


namespace AmplifyImpostors
{
	public enum ImpostorType
	{
		Spherical,
		Octahedron,
		HemiOctahedron
	}
}
