using System;
using System.Globalization;

public static class TimeUtils
{
	public static long SecondsToMilliseconds(double seconds)
	{
		return (long)(seconds * 1000.0);
	}

	/// <summary>
	/// "hh:mm:ss", e.g. 3725000 ms gives "01:02:05". Negative times count as zero.
	/// </summary>
	public static string StringifyTime(long milliseconds)
	{
		return StringifyTime(milliseconds, true, true);
	}

	/// <summary>
	/// showZeroHours false drops the hours while they are zero; leadingZero false drops the leading
	/// zero of the first number shown. E.g. 65000 ms gives "00:01:05" with both true and "1:05"
	/// with both false.
	/// </summary>
	public static string StringifyTime(long milliseconds, bool showZeroHours, bool leadingZero)
	{
		long totalSeconds = Math.Max(0, milliseconds) / 1000;
		long hours = totalSeconds / 3600;
		long minutes = totalSeconds / 60 % 60;
		long seconds = totalSeconds % 60;

		string first = leadingZero ? "{0:00}" : "{0}";
		if (hours > 0 || showZeroHours)
		{
			return string.Format(first + ":{1:00}:{2:00}", hours, minutes, seconds);
		}
		return string.Format(first + ":{1:00}", minutes, seconds);
	}

	/// <summary>
	/// A number of seconds given as text (e.g. a chest duration "3600"), as "hh:mm:ss".
	/// </summary>
	public static string StringifyTimeFromSeconds(string seconds)
	{
		return StringifyTime(SecondsToMilliseconds(double.Parse(seconds, CultureInfo.InvariantCulture)));
	}
}
