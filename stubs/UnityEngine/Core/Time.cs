// Stands in for UnityEngine.Time: frame time from the real clock.
using System;
using System.Diagnostics;

namespace UnityEngine
{
	public class Time
	{
		const float MinDelta = 0.001f;
		const float MaxDelta = 1f / 3f;
		static Stopwatch _clock = Stopwatch.StartNew();
		static double _last;

		public static float time { get; private set; }

		public static float deltaTime { get; private set; } = MinDelta;

		public static float unscaledTime
		{
			get { return time; }
		}

		public static float smoothDeltaTime { get; private set; } = MinDelta;

		public static float realtimeSinceStartup
		{
			get { return (float)_clock.Elapsed.TotalSeconds; }
		}

		public static int frameCount { get; private set; }

		internal static void Reset()
		{
			_clock = Stopwatch.StartNew();
			_last = 0;
			time = 0f;
			deltaTime = MinDelta;
			smoothDeltaTime = MinDelta;
			frameCount = 0;
		}

		internal static void Advance()
		{
			double now = _clock.Elapsed.TotalSeconds;
			// Unlike Unity, a frame counts at least 1 ms; the 1/3 s cap matches Unity's default
			// maximumDeltaTime.
			deltaTime = Math.Clamp((float)(now - _last), MinDelta, MaxDelta);
			_last = now;
			time += deltaTime;
			smoothDeltaTime += (deltaTime - smoothDeltaTime) * 0.2f;
			frameCount++;
		}
	}
}
