/*
 * A cron schedule of four fields separated by spaces: minutes, hours, days of the month and
 * months, for example "0 12 * *" for every day at noon. IsTime tells whether a time falls on it.
 */
using System;

namespace Galvovel.Cron {
	public class CronSchedule {
		private readonly MinutesCronEntry m_minutes;
		private readonly HoursCronEntry m_hours;
		private readonly DaysCronEntry m_days;
		private readonly MonthsCronEntry m_months;

		public CronSchedule(String expression) {
			String[] fields = expression.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (fields.Length != 4) {
				throw new CronEntryException("A cron schedule needs 4 fields, got " + fields.Length + ": " + expression);
			}
			m_minutes = new MinutesCronEntry(fields[0]);
			m_hours = new HoursCronEntry(fields[1]);
			m_days = new DaysCronEntry(fields[2]);
			m_months = new MonthsCronEntry(fields[3]);
		}

		public bool IsTime(DateTime time) {
			return m_minutes.Matches(time.Minute) && m_hours.Matches(time.Hour) && m_days.Matches(time.Day) && m_months.Matches(time.Month);
		}
	}
}
