/*
 * Turns a Stat into display text, picking the value field by valueType. GetFormattedTime reads a
 * float stat as a number of seconds.
 */
using System;

public static class StatFormatter
{
		public static string GetFormattedValue (Stat stat)
		{
				return GetFormattedValue (stat, string.Empty, string.Empty);
		}

		public static string GetFormattedValue (Stat stat, string prefix, string endfix)
		{
				switch (stat.valueType) {
				case StatValueType.FloatValue:
						// Shows two decimals, so 3.14159 gives 3.14. An unknown type returns empty
						// text without prefix or suffix.
						return prefix + string.Format ("{0:0.00}", stat.floatValue) + endfix;
				case StatValueType.IntValue:
						return prefix + stat.intValue.ToString () + endfix;
				case StatValueType.StringValue:
						return prefix + stat.stringValue + endfix;
				default:
						return string.Empty;
				}
		}

		public static string GetFormattedTime (Stat stat)
		{
				string returnValue = string.Empty;

				if (stat.valueType == StatValueType.FloatValue) {
						// 3725 seconds gives " 1h 2m 5s" with a leading space. Zero units are
						// skipped and fractions of a second dropped. A non-float stat, or anything
						// under a second, gives 0s.
						TimeSpan t = TimeSpan.FromSeconds (stat.floatValue);
						if (t.Days > 0) {
								returnValue += " " + t.Days + "d";
						}
						if (t.Hours > 0) {
								returnValue += " " + t.Hours + "h";
						}
						if (t.Minutes > 0) {
								returnValue += " " + t.Minutes + "m";
						}
						if (t.Seconds > 0) {
								returnValue += " " + t.Seconds + "s";
						}
				}

				if (returnValue == string.Empty) {
						returnValue = "0s";
				}

				return returnValue;
		}
}
