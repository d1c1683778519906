/*
 * Formats a duration as two-digit minutes and seconds. Only ts.Minutes and ts.Seconds are used, so
 * hours are dropped: 3725 seconds gives "02:05".
 */
using System;

public static class TimeHelper {
	public static string GetFormattedTimeFromTimeSpan(TimeSpan ts) {
		string result = String.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
		return result;
	}
	
	public static string GetFormattedTimeFromFloat(float time) {
		TimeSpan ts = TimeSpan.FromSeconds(time);
		return GetFormattedTimeFromTimeSpan(ts);
	}
}
