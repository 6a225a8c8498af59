/*
 * Builds the results-screen timeline from ResultsStats. Kills and deaths become events, which are
 * sorted by time and scaled to a fraction of the latest event's time. Events close together are
 * merged into groups, and each group is spawned as one marker positioned by its first event and
 * given the whole group.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Landfall.Network;

namespace Landfall.TABG.UI.MainMenu
{
	public class ReslutsScreenTimeline : MonoBehaviour
	{
		public struct TimelineEvent
		{
			public enum EventType
			{
				Kill,
				Death
			}

			public EventType evenType;
			public float time;
			public ResultsStats.KillInformation KillInformation;
		}

		public RectTransform eventsParent;
		public GameObject eventPrefab;

		public void SpawnEvent(List<TimelineEvent> timelineEvents)
		{
			// The group's first event has the smallest fraction. On a parent with a sizeDelta x of
			// 800, a fraction of 0.5 gives x = 400. The list must not be empty; groups built in
			// SpawnEvents always hold at least one event.
			float x = this.eventsParent.sizeDelta.x * timelineEvents[0].time;
			GameObject eventObject = UnityEngine.Object.Instantiate<GameObject>(this.eventPrefab, this.eventsParent);
			eventObject.SetActive(true);
			eventObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, 0f);
			eventObject.GetComponent<ResultsScreenTimelineEventUI>().Setup(this, timelineEvents);
			Debug.Log("Spawning Event with time: " + timelineEvents[0].time);
		}

		public void SpawnEvents()
		{
			List<TimelineEvent> events = new List<TimelineEvent>();
			for (int i = 0; i < ResultsStats.Kills.Count; i++)
			{
				TimelineEvent killEvent = default(TimelineEvent);
				killEvent.KillInformation = ResultsStats.Kills[i];
				killEvent.evenType = TimelineEvent.EventType.Kill;
				killEvent.time = ResultsStats.Kills[i].Timestamp;
				events.Add(killEvent);
			}
			for (int j = 0; j < ResultsStats.Killers.Count; j++)
			{
				TimelineEvent deathEvent = default(TimelineEvent);
				deathEvent.KillInformation = ResultsStats.Killers[j];
				deathEvent.evenType = TimelineEvent.EventType.Death;
				deathEvent.time = ResultsStats.Killers[j].Timestamp;
				events.Add(deathEvent);
			}
			events.Sort((TimelineEvent e1, TimelineEvent e2) => e1.time.CompareTo(e2.time));
			// The 15 × 60 default is used only when there are no events. In that case nothing is
			// normalised and no groups are built.
			float totalTime = 15f * 60f;
			if(events.Count > 0)
            {
				// After sorting, the last event is the latest, so it lands at 1.0 on the right
				// edge and earlier events fall between 0 and 1.
				totalTime = events[events.Count - 1].time;
			}
			for (int k = 0; k < events.Count; k++)
			{
				TimelineEvent timelineEvent = events[k];
				timelineEvent.time /= totalTime;
				events[k] = timelineEvent;
			}
			// The threshold is 30 time units expressed as a fraction. If the last event is at 600,
			// the threshold is 30 / 600 = 0.05.
			float groupThreshold = 30f / totalTime;
			List<List<TimelineEvent>> groups = new List<List<TimelineEvent>>();
			float groupStartTime = float.MinValue;
			if (events.Count > 0)
			{
				groupStartTime = events[0].time;
				List<TimelineEvent> firstGroup = new List<TimelineEvent>
				{
					events[0]
				};
				groups.Add(firstGroup);
			}
			for (int l = 1; l < events.Count; l++)
			{
				// Each event is compared with the first event of the current group, not with the
				// previous event. With a threshold of 0.05, events at 0.00, 0.04 and 0.08 form two
				// groups: {0.00, 0.04} and {0.08}.
				if (events[l].time - groupStartTime <= groupThreshold)
				{
					groups[groups.Count - 1].Add(events[l]);
				}
				else
				{
					groupStartTime = events[l].time;
					List<TimelineEvent> newGroup = new List<TimelineEvent>
					{
						events[l]
					};
					groups.Add(newGroup);
				}
			}
			foreach(List<TimelineEvent> timelineEvents in groups)
            {
				this.SpawnEvent(timelineEvents);
			}
		}
	}

}
