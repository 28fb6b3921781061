/*
 * Static date helpers: a Unix-seconds to local-time converter, plus month length and first weekday
 * from the invariant culture's calendar.
 */
using System;
using System.Globalization;

public class CalendarHelper
{
	public static DateTime GetLocalDateTime(double timestamp)
	{
		DateTime dateTime = new DateTime(1970,1,1,0,0,0,System.DateTimeKind.Utc);

		// Example: 86400 gives 2 Jan 1970 00:00 UTC, expressed in the local zone.
		dateTime = dateTime.AddSeconds(timestamp).ToLocalTime();
		return dateTime;
	}
	public static int GetDaysInMonth(int year, int month)
	{
		System.Globalization.Calendar c = System.Globalization.CultureInfo.InvariantCulture.Calendar;
		return c.GetDaysInMonth(year, month);
	}
	public static DayOfWeek GetFirstDayOfWeek(int year, int month)
	{
		System.Globalization.Calendar c = System.Globalization.CultureInfo.InvariantCulture.Calendar;

		return c.GetDayOfWeek(new DateTime(year, month, 1));
	}
}
