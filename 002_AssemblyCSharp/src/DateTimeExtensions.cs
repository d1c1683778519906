/*
 * Week-of-year under the current culture's calendar, with a Monday start and the first-full-week
 * rule, and the date of the latest given weekday.
 */
using System;
using System.Globalization;

public static class DateTimeExtensions {
  public static int WeekNumber( this DateTime value ) {
    return CultureInfo.CurrentCulture.Calendar.GetWeekOfYear( value, CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday );
  }

  public static DateTime StartOfWeek( this DateTime dt, DayOfWeek startOfWeek ) {
    // Sunday minus Monday is -1, wrapped to 6, so a Sunday goes back six days; Date drops the time
    // of day.
    int diff = dt.DayOfWeek - startOfWeek;
    if ( diff < 0 ) {
      diff += 7;
    }

    return dt.AddDays( -1 * diff ).Date;
  }
}
