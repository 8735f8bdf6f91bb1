/*
 * Platform checks that read the screen size and Unity's operating-system string. It detects a tall
 * iPhone by aspect ratio, and rejects Android below API 19 or iOS below major version 9.
 */
using System.Text.RegularExpressions;
using UnityEngine;

namespace Kiss.Utils
{
	public static class SystemInfoEx
	{
		private const int minAndroidApi = 19;
		private const int minIosVersion = 9;
		private const float iPhoneXAspect = 2.1f;

		public static bool IsIPhoneX()
		{
			if (Application.platform != RuntimePlatform.IPhonePlayer)
			{
				return false;
			}
			float longSide = Mathf.Max(Screen.width, Screen.height);
			float shortSide = Mathf.Min(Screen.width, Screen.height);
			// Dividing the longer side by the shorter makes orientation irrelevant: 2436x1125
			// gives about 2.17, which is above 2.1. A zero side gives false.
			return shortSide > 0 && longSide / shortSide > iPhoneXAspect;
		}

		public static bool isAllowedOperatingSystem()
		{
			string os = SystemInfo.operatingSystem;
			if (Application.platform == RuntimePlatform.Android)
			{
				Match api = Regex.Match(os, @"API-(\d+)");
				// A string without an API number is allowed.
				return !api.Success || int.Parse(api.Groups[1].Value) >= minAndroidApi;
			}
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				// The first number before a dot counts as the major version: "iPhone OS 8.4" gives
				// 8, which is rejected.
				Match version = Regex.Match(os, @"(\d+)\.\d+");
				return !version.Success || int.Parse(version.Groups[1].Value) >= minIosVersion;
			}
			return true;
		}
	}
}
