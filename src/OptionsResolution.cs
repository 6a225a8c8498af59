using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fills an options button with each distinct screen size and records which one is picked.
/// </summary>
public class OptionsResolution : MonoBehaviour
{
	public Resolution CurrentResolution
	{
		get
		{
			return this.m_currentResolution;
		}
	}

	private void Awake()
	{
		this.m_resolutions = this.GetResolutionsWithHighestRefreshRate();
		string[] valueNames = new string[this.m_resolutions.Length];
		for (int i = 0; i < this.m_resolutions.Length; i++)
		{
			Resolution resolution = this.m_resolutions[i];
			valueNames[i] = string.Format("{0}x{1}", resolution.width, resolution.height);
		}
		OptionsButton component = base.GetComponent<OptionsButton>();
		component.valueNames = valueNames;
		// The default is the last entry, which is the last distinct size in Screen.resolutions.
		component.specificDefault = valueNames.Length - 1;
		component.OnValueChangedE += delegate(int resIndex)
		{
			this.m_currentResolution = this.m_resolutions[resIndex];
		};
	}

	/// <summary>
	/// Keeps one entry per width and height, ordered by where that size first appears. A later
	/// duplicate replaces the kept entry only if its refresh rate is higher. For example, 1920x1080
	/// at 60 and then at 144 leaves one 1920x1080 entry at 144. Each resolution is compared with
	/// every kept entry.
	/// </summary>
	private Resolution[] GetResolutionsWithHighestRefreshRate()
	{
		Resolution[] resolutions = Screen.resolutions;
		List<Resolution> list = new List<Resolution>();
		for (int i = 0; i < resolutions.Length; i++)
		{
			bool flag = false;
			for (int j = 0; j < list.Count; j++)
			{
				if (resolutions[i].width == list[j].width && resolutions[i].height == list[j].height)
				{
					if (resolutions[i].refreshRate > list[j].refreshRate)
					{
						list[j] = resolutions[i];
					}
					flag = true;
					break;
				}
			}
			if (!flag)
			{
				list.Add(resolutions[i]);
			}
		}
		return list.ToArray();
	}

	private Resolution[] m_resolutions;

	private Resolution m_currentResolution;
}
