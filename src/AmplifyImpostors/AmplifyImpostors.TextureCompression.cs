/*
 * Numeric order is None 0, Normal 1, High 2, Low 3. The values therefore do not rank compression
 * strength, so compare by name, not with < or >.
 */
using UnityEditor;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEditor.SceneManagement;
using UnityEngine.SceneManagement;


namespace AmplifyImpostors
{
	public enum TextureCompression
	{
		None,
		Normal,
		High,
		Low
	}
}
