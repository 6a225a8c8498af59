/*
 * Fills a kill-list cell with a player's name and the icon of the first head gear found in their
 * gear data. If there is no gear data or no head gear, the icon is hidden instead.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Landfall.Network;

namespace Landfall.TABG.UI.MainMenu
{
	public class ResultsScreenKillCell : MonoBehaviour
	{
		public TextMeshProUGUI m_PlayerName;
		public Image m_Icon;

		public void Setup(ResultsStats.KillInformation player)
		{
			this.m_PlayerName.text = player.PlayerName;
			if (player.GearData != null)
			{
				GearDataEntry dataEntry = default(GearDataEntry);
				bool found = false;
				// The loop steps by 2, so only even indices are looked up as gear entries. The
				// first match whose gear type is HEAD wins and stops the search.
				for (int i = 0; i < player.GearData.Length; i += 2)
				{
					GearDataEntry entry = GearDatabase.Instance.GetDataEntry(player.GearData[i]);
					if (!entry.Equals(null) && entry.m_gear && entry.m_gear.GearT == Gear.GearType.HEAD)
					{
						dataEntry = entry;
						found = true;
						break;
					}
				}
				if (found)
				{
					this.m_Icon.sprite = dataEntry.m_icon;
				}
				else
				{
					this.m_Icon.enabled = false;
				}
			}
			else
			{
				this.m_Icon.enabled = false;
			}
		}
    }
}
