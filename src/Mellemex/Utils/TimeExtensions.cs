/*
 * Converts between Unix-epoch seconds and DateTime values and offsets the current time by seconds.
 * ConvertToDateTime returns local time; ConvertToUnixTimestamp converts to UTC first.
 */
using System;

namespace Mellemex.Utils
{
	public static class TimeExtensions
	{
		private static readonly DateTime _epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static DateTime ConvertToDateTime(this ulong timestamp)
		{
			return _epoch.AddSeconds(timestamp).ToLocalTime();
		}

		public static long ConvertToUnixTimestamp(this DateTime dateTime)
		{
			// The cast truncates toward zero, so 90.9 seconds past the epoch gives 90.
			return (long)(dateTime.ToUniversalTime() - _epoch).TotalSeconds;
		}

		public static DateTime ConvertToRemaringTime(this long seconds)
		{
			return DateTime.Now.AddSeconds(seconds);
		}
	}
}

namespace Mellemex.Utils.Timer
{
	public static class TimerExtensions
	{
		public static DateTime ConvertToDateTime(this long timestamp)
		{
			// Negative timestamps are clamped to 0 before the unsigned cast, so -5 maps to the
			// epoch itself, shown in local time.
			return Mellemex.Utils.TimeExtensions.ConvertToDateTime((ulong)Math.Max(timestamp, 0));
		}
	}
}
