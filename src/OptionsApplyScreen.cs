using UnityEngine;

/// <summary>
/// Applies the chosen fullscreen mode, monitor and resolution when the player confirms.
/// </summary>
public class OptionsApplyScreen : MonoBehaviour
{
	public void ApplySettings()
	{
		// Fullscreen is written only when it differs from the current state, and SetResolution
		// then passes the same flag again.
		if (Screen.fullScreen != this.m_screen.CurrentFullscreen)
		{
			Screen.fullScreen = this.m_screen.CurrentFullscreen;
		}
		// The monitor choice is only saved to PlayerPrefs here.
		PlayerPrefs.SetInt("UnitySelectMonitor", this.m_display.CurrentDisplayIndex);
		Resolution currentResolution = this.m_resolution.CurrentResolution;
		Screen.SetResolution(currentResolution.width, currentResolution.height, this.m_screen.CurrentFullscreen, currentResolution.refreshRate);
	}

	[SerializeField]
	private OptionsResolution m_resolution;

	[SerializeField]
	private OptionsScreen m_screen;

	[SerializeField]
	private OptionsDisplay m_display;
}
