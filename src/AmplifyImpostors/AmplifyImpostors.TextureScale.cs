/*
 * Values are the divisors named by each fraction, for example Half = 2 and Eighth = 8. No member
 * is 0, so default(TextureScale) has no name.
 */
using System;
using UnityEditor;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEditor.SceneManagement;
using UnityEngine.SceneManagement;


namespace AmplifyImpostors
{
	public enum TextureScale
	{
		Full = 1,
		Half = 2,
		Quarter = 4,
		Eighth = 8
	}
}
