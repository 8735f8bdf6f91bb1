/*
 * Estimates the current server time by adding whole seconds of game time since Initialize to the
 * received server timestamp.
 */
using UnityEngine;

namespace Kiss
{
	public static class ServerTime
	{
		private static ulong startServerTime;

		private static ulong loadingDelay;

		public static ulong time => startServerTime + (ulong)Time.time - loadingDelay;

		public static void Initialize(ulong serverTime)
		{
			// Keep the server value as the base for later estimates.
			startServerTime = serverTime;
			// Store game time at initialization so that time subtracts it and counts only seconds
			// elapsed after this call; the cast drops any fraction.
			loadingDelay = (ulong)Time.time;
		}
	}
}
