/*
 * Bit flags marking which settings are overridden. Each member is its own bit, so NameSuffix |
 * FileFormat is 2 + 32 = 34. Having no overrides is an unnamed 0.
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
	public enum OverrideMask
	{
		OutputToggle	= 1 << 0,
		NameSuffix		= 1 << 1,
		RelativeScale	= 1 << 2,
		ColorSpace		= 1 << 3,
		QualityCompression = 1 << 4,
		FileFormat		= 1 << 5
	}
}
