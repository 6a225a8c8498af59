/*
 * Parses one cron field into the sorted list of values it matches, within the inclusive range
 * that the derived field gives. A field is a comma-separated list of parts; each part is "*", a
 * number, or a range "a-b", optionally followed by a step "/n". A stepped single number runs from
 * that number to the maximum, so "5/20" in minutes gives 5, 25 and 45.
 */
using System;
using System.Collections.Generic;

namespace Galvovel.Cron {
	public abstract class CronEntryBase {

		public List<int> Values { get; private set; }

		public int MinValue { get; private set; }

		public int MaxValue { get; private set; }

		protected void Initialize(String expression, int min, int max) {
			MinValue = min;
			MaxValue = max;
			Values = new List<int>();
			foreach (String part in expression.Split(',')) {
				String range = part.Trim();
				int step = 1;
				int slash = range.IndexOf('/');
				if (slash >= 0) {
					step = ParseValue(range.Substring(slash + 1), 1, max);
					range = range.Substring(0, slash);
				}
				int start;
				int end;
				int dash = range.IndexOf('-');
				if (range == "*") {
					start = min;
					end = max;
				} else if (dash >= 0) {
					start = ParseValue(range.Substring(0, dash), min, max);
					end = ParseValue(range.Substring(dash + 1), min, max);
				} else {
					start = ParseValue(range, min, max);
					end = slash >= 0 ? max : start;
				}
				if (start > end) {
					throw new CronEntryException("Invalid range '" + part + "' in cron expression '" + expression + "'");
				}
				for (int value = start; value <= end; value += step) {
					if (!Values.Contains(value)) {
						Values.Add(value);
					}
				}
			}
			Values.Sort();
		}

		private int ParseValue(String text, int min, int max) {
			int value;
			if (!int.TryParse(text, out value) || value < min || value > max) {
				throw new CronEntryException("Invalid value '" + text + "', expected " + min + "-" + max);
			}
			return value;
		}
	}
}
