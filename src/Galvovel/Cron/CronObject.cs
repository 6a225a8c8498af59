/*
 * A job on a cron schedule. Check is given the current time, as often as wanted, and raises
 * OnCronTrigger once in each minute that falls on the schedule.
 */
using System;

namespace Galvovel.Cron {
	public class CronObject {
		public event Action<CronObject> OnCronTrigger;

		private readonly CronSchedule m_schedule;
		private DateTime m_lastTriggerMinute = DateTime.MinValue;

		public CronObject(CronSchedule schedule) {
			m_schedule = schedule;
		}

		public void Check(DateTime now) {
			DateTime minute = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0, now.Kind);
			if (minute == m_lastTriggerMinute || !m_schedule.IsTime(minute)) {
				return;
			}
			m_lastTriggerMinute = minute;
			OnCronTrigger?.Invoke(this);
		}
	}
}
