/*
 * Static helpers that convert between Unix-second timestamps and DateTime values and format
 * durations as clock strings.
 */
using System;

namespace TorriVo.Core
{
	public static class TimeTools
	{
		public static long UtcNow
		{
			get {
				return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			}
		}
		public static DateTime UtcDateTimeFromUtcTimestamp(long timestamp)
		{
			return DateTimeOffset.FromUnixTimeSeconds(timestamp).UtcDateTime;
		}

		public static DateTime LocalDateTimeFromUtcTimestamp(long timestamp)
		{
			return DateTimeOffset.FromUnixTimeSeconds(timestamp).LocalDateTime;
		}

		// Local midnight.
		public static long LocalDayStartTimestamp()
		{
			// DateTime subtraction ignores Kind, so this counts wall-clock seconds from 1970-01-01
			// 00:00 to today's 00:00.
			return (long)(DateTime.Today - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local)).TotalSeconds;
		}

		public static string TimeStringFromSeconds(float totalSeconds, bool showHours)
		{
			// Example: 3725 seconds gives 2 minutes and 5 seconds, so "02:05", or "01:02:05" with
			// hours; without hours the hour part is dropped.
			var minutes = (int)(totalSeconds % 3600 / 60);
			var seconds = (int)(totalSeconds % 60);
			var result = minutes.ToString("D2") + ":" + seconds.ToString("D2");

			if (showHours)
			{
				var hours = (int)(totalSeconds / 3600);
				result = hours.ToString("D2") + ":" + result;
			}

			return result;
		}
	}
}
