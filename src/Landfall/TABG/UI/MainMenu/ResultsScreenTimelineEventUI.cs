/*
 * Marker for one group of timeline events. Setup tints the marker's images in the colour of the
 * group's first event type and spawns one icon per event with that event's sprite and colour.
 * Those icons call ShowHoverUI and HideHoverUI on pointer enter and exit. These toggle the hover
 * panel and dress or reset the DripCamera with the other player's gear data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using Landfall.Network;

namespace Landfall.TABG.UI.MainMenu
{
	public class ResultsScreenTimelineEventUI : SerializedMonoBehaviour
	{
		[Serializable]
		public struct HoverUI
		{
			public TextMeshProUGUI m_PlayerNameText;
			public TextMeshProUGUI m_KilledByText;
			public Image m_KilledByWeapon;

			public void Setup(ReslutsScreenTimeline.TimelineEvent timelineEvent)
			{
				// Death events read "KILLED BY" and every other event type reads "KILLED"; the
				// player name follows as the other party.
				this.m_KilledByText.text = timelineEvent.evenType == ReslutsScreenTimeline.TimelineEvent.EventType.Death ? "KILLED BY" : "KILLED";

				var killInfo = timelineEvent.KillInformation;

				this.m_PlayerNameText.text = killInfo.PlayerName;

				// The weapon image is hidden when there is no weapon entry, so a stale sprite from
				// an earlier hover is not shown.
				this.m_KilledByWeapon.enabled = killInfo.weaponEntry != null;
				
				if (killInfo.weaponEntry != null)
				{
					this.m_KilledByWeapon.sprite = killInfo.weaponEntry.icon;
				}

				DripCamera.Dress(killInfo.GearData);
			}

			public void ResetDripPlayer()
            {
				DripCamera.Reset();
            }
		}

		/// <summary>
		/// These are inspector-filled lookups that SerializedMonoBehaviour can serialise. Every
		/// event type that appears in a group needs an entry here, because the indexer throws
		/// KeyNotFoundException for a missing key.
		/// </summary>
		public Dictionary<ReslutsScreenTimeline.TimelineEvent.EventType, Color> EventColor;

		public Dictionary<ReslutsScreenTimeline.TimelineEvent.EventType, Sprite> EventSprite;

		public GameObject m_hoverUI;

		public GameObject iconPrefab;

		public Transform iconParent;

		public Image[] Images;

		public Image EventIcon;

		public HoverUI hoverUI;

		public void Setup(ReslutsScreenTimeline timeline, List<ReslutsScreenTimeline.TimelineEvent> timelineEvents)
		{
			Color color = this.EventColor[timelineEvents[0].evenType];
			for (int i = 0; i < this.Images.Length; i++)
			{
				this.Images[i].color = color;
			}
			for (int j = 0; j < timelineEvents.Count; j++)
			{
				GameObject iconObject = UnityEngine.Object.Instantiate<GameObject>(iconPrefab, iconParent);
				iconObject.SetActive(true);
				Image iconImage = iconObject.GetComponent<Image>();
				iconImage.sprite = this.EventSprite[timelineEvents[j].evenType];
				iconImage.color = this.EventColor[timelineEvents[j].evenType];
				iconObject.GetComponent<ReslutScreenTimelineEventIconUI>().Setup(timelineEvents[j]);
			}
		}

		public void ShowHoverUI(ReslutsScreenTimeline.TimelineEvent timelineEvent)
		{
			m_hoverUI.SetActive(true);
			hoverUI.Setup(timelineEvent);
		}

		public void HideHoverUI()
		{
			m_hoverUI.SetActive(false);
			hoverUI.ResetDripPlayer();
		}
	}

}
