/*
 * Defines cron schedule fields that differ only in the inclusive range they hand to the base
 * Initialize along with the expression: days 1–31, hours 0–23, minutes 0–59 and months 1–12, plus
 * an exception carrying only a message.
 */
using System;

namespace Galvovel.Cron {
	public class CronEntryException : Exception {
		public CronEntryException(String message) : base(message) {
			
		}
	}

	public class DaysCronEntry : CronEntryBase {

		public DaysCronEntry(String expression) {
			Initialize(expression, 1, 31);
		}

	}

	class HoursCronEntry : CronEntryBase {

		public HoursCronEntry(String expression) {
			Initialize(expression, 0, 23);
		}

	}

	public class MinutesCronEntry : CronEntryBase {

		public MinutesCronEntry(String expression) {
			Initialize(expression, 0, 59);
		}

	}

	public class MonthsCronEntry : CronEntryBase {

		public MonthsCronEntry(String expression) {
			Initialize(expression, 1, 12);
		}

	}
}
