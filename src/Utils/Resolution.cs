/*
 * Picks a density bucket name from the screen's shorter side and derives sizes from a fixed table
 * whose hdpi entry serves as the reference resolution.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Kiss.Utils
{
	public static class Resolution
	{
		private const int _hatSize = 128;

		private static readonly string[] _names = { "ldpi", "mdpi", "hdpi", "xhdpi", "xxhdpi", "xxxhdpi" };

		private static readonly Dictionary<string, Vector2> _sizes = new Dictionary<string, Vector2>
		{
			{ "ldpi", new Vector2(270, 480) },
			{ "mdpi", new Vector2(360, 640) },
			{ "hdpi", new Vector2(540, 960) },
			{ "xhdpi", new Vector2(720, 1280) },
			{ "xxhdpi", new Vector2(1080, 1920) },
			{ "xxxhdpi", new Vector2(1440, 2560) }
		};

		private static string _currentName;

		public static Vector2 standartScreenResolution
		{
			get { return _sizes["hdpi"]; }
		}

		public static string currentName
		{
			get
			{
				if (_currentName == null)
				{
					// The largest bucket whose width fits the shorter side wins, with ldpi as the
					// fallback. A 1080x2340 screen gives xxhdpi and a 200-wide one gives ldpi; the
					// result is computed once and cached.
					int screenSide = Mathf.Min(Screen.width, Screen.height);
					_currentName = _names[0];
					foreach (string name in _names)
					{
						if (_sizes[name].x <= screenSide)
						{
							_currentName = name;
						}
					}
				}
				return _currentName;
			}
		}

		public static string currentLowerName
		{
			get { return currentName.ToLower(); }
		}

		public static string currentBuildInName
		{
			get
			{
				// The six buckets fold onto three built-in ones: ldpi and mdpi map to mdpi, xxhdpi
				// and xxxhdpi to xxhdpi, and the rest to hdpi.
				switch (currentName)
				{
					case "ldpi":
					case "mdpi":
						return "mdpi";
					case "xxhdpi":
					case "xxxhdpi":
						return "xxhdpi";
					default:
						return "hdpi";
				}
			}
		}

		public static Vector2 Size(string name)
		{
			Vector2 size;
			// Unknown names fall back to the hdpi size.
			return _sizes.TryGetValue(name, out size) ? size : standartScreenResolution;
		}

		public static bool IsLessThenXhdpi()
		{
			// True for ldpi, mdpi and hdpi, whose widths are under 720.
			return Size(currentName).x < _sizes["xhdpi"].x;
		}

		public static float CurrentHatResolution()
		{
			// Scales 128 by the built-in width over 540: xxhdpi gives 128 * 1080 / 540 = 256, and
			// mdpi about 85.3.
			return _hatSize * Size(currentBuildInName).x / standartScreenResolution.x;
		}

		public static bool IsModernHat(int height)
		{
			return height == _hatSize;
		}
	}
}
