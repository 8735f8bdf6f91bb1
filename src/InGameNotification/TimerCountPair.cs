/*
 * Per-sender record of two timestamps, each paired with its own count.
 */
using System;

namespace Kiss.InGameNotification
{
	public struct TimerCountPair
	{
		public ulong senderUserId;
		public DateTime firstLineTime;
		public int firstLineCount;
		public DateTime secondLineTime;
		public int secondLineCount;
	}
}
