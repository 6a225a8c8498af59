/*
 * Parses one field of a cron expression into the values it allows between an inclusive minimum
 * and maximum: "*" for all, a value "5", a range "1-5", a list "1,3,5", and a step: "*" or a range
 * followed by "/10" takes every 10th value of it.
 */
using System;
using System.Collections.Generic;

namespace Galvovel.Cron {
	public abstract class CronEntryBase {
		public List<int> Values { get; private set; }

		protected void Initialize(String expression, int min, int max) {
			Values = new List<int>();
			foreach (String part in expression.Split(new char[] { ',' })) {
				int step = 1;
				String range = part;
				int slash = part.IndexOf('/');
				if (slash >= 0) {
					step = ParseNumber(part.Substring(slash + 1), 1, max);
					range = part.Substring(0, slash);
				}
				int first = min;
				int last = max;
				if (range != "*") {
					int dash = range.IndexOf('-');
					first = ParseNumber(dash >= 0 ? range.Substring(0, dash) : range, min, max);
					last = dash >= 0 ? ParseNumber(range.Substring(dash + 1), first, max) : (slash >= 0 ? max : first);
				}
				for (int value = first; value <= last; value += step) {
					if (!Values.Contains(value)) {
						Values.Add(value);
					}
				}
			}
			Values.Sort();
		}

		public bool Matches(int value) {
			return Values.Contains(value);
		}

		private static int ParseNumber(String text, int min, int max) {
			int number;
			if (!int.TryParse(text, out number) || number < min || number > max) {
				throw new CronEntryException("Invalid cron value \"" + text + "\", expected " + min + " to " + max);
			}
			return number;
		}
	}
}
