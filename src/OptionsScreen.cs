using UnityEngine;

/// <summary>
/// Maps the options button to a fullscreen flag: index 0 means windowed and any other index means
/// fullscreen.
/// </summary>
public class OptionsScreen : MonoBehaviour
{
	public bool CurrentFullscreen
	{
		get
		{
			return this.m_currentFullscreen;
		}
	}

	private void Start()
	{
		base.GetComponent<OptionsButton>().OnValueChangedE += delegate(int resIndex)
		{
			this.m_currentFullscreen = (resIndex != 0);
		};
	}

	/// <summary>
	/// Stays true until the button first reports a change.
	/// </summary>
	private bool m_currentFullscreen = true;
}
