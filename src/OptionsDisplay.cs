using UnityEngine;

/// <summary>
/// Offers a monitor choice, and only when more than one display is connected.
/// </summary>
public class OptionsDisplay : MonoBehaviour
{
	public int CurrentDisplayIndex
	{
		get
		{
			return this.m_currentDisplayIndex;
		}
	}

	private void Awake()
	{
		// With one display the option hides itself and the index stays 0.
		if (Display.displays.Length < 2)
		{
			base.gameObject.SetActive(false);
			return;
		}
		OptionsButton component = base.GetComponent<OptionsButton>();
		string[] valueNames = new string[Display.displays.Length];
		for (int i = 0; i < valueNames.Length; i++)
		{
			// Labels count from 1, so index 0 shows as "Display 1".
			valueNames[i] = "Display " + (i + 1).ToString();
		}
		component.valueNames = valueNames;
		component.OnValueChangedE += delegate(int index)
		{
			this.m_currentDisplayIndex = index;
		};
	}

	private int m_currentDisplayIndex;
}
