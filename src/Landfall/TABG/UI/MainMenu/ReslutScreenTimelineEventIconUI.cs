/*
 * One icon inside a timeline group. Hovering asks the parent group UI to show or hide the hover
 * panel for this icon's event. Clicking opens the report popup for the event's player when a
 * steamID is present. Update eases the icon toward white while hovered and back to its original
 * colour otherwise.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Landfall.TABG.UI.MainMenu
{
	public class ReslutScreenTimelineEventIconUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
	{
		public ResultsScreenReportPopup reportPopup;

		private Image m_image;
		private Color m_originalColor;
		private bool hovered;
		private ReslutsScreenTimeline.TimelineEvent timelineEvent;

		public void Setup(ReslutsScreenTimeline.TimelineEvent timelineEvent)
		{
			this.timelineEvent = timelineEvent;
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			this.GetComponentInParent<ResultsScreenTimelineEventUI>().ShowHoverUI(this.timelineEvent);
			this.hovered = true;
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			this.GetComponentInParent<ResultsScreenTimelineEventUI>().HideHoverUI();
			this.hovered = false;
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			// Events without a steamID are ignored, so clicking them does nothing.
			if(!string.IsNullOrEmpty(timelineEvent.KillInformation.steamID))
            {
				Debug.Log("REPORT PLAYER: " + timelineEvent.KillInformation.PlayerName + " with steamID: " + timelineEvent.KillInformation.steamID);
				reportPopup.Show(timelineEvent.KillInformation.PlayerName, timelineEvent.KillInformation.steamID);
			}
		}
		private void Update()
		{
			// The image and its starting colour are fetched on the first Update, after the group's
			// Setup has tinted the icon. The captured colour is therefore the event colour.
			if (this.m_image == null)
			{
				this.m_image = GetComponent<Image>();
				this.m_originalColor = this.m_image.color;
			}
			Color targetColor = this.hovered ? Color.white : this.m_originalColor;
			// t is 30 × unscaled delta. At 60 fps that is 0.5, so half of the gap to the target
			// colour closes each frame.
			this.m_image.color = Color.Lerp(this.m_image.color, targetColor, Time.unscaledDeltaTime * 30f);
		}
	}

}
