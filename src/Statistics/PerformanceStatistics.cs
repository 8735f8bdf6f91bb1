/*
 * Measures named time intervals and average FPS spans, keeps completed samples, and periodically
 * sends per-id averages through Statistic.SendPerformance. Awake schedules a one-off pair of sends
 * on the first run, loads cached samples from performance.json in persistentDataPath, starts a
 * session-wide FPS counter and a save loop. LoadData also schedules a send once the configured
 * hours have passed since the last one. SendStatistics closes the session counter, averages
 * samples on a worker thread while the coroutine waits frame by frame, sends, clears, saves and
 * restarts the counter. TrackLoadingTime is a separate logging trace of loading checkpoints.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Mellemex.Utils;
using Mellemex.Utils.UI;
using UnityEngine;

namespace Kiss.Statistics
{
	public class PerformanceStatistics : SingletonMonoBehaviour<PerformanceStatistics>
	{
		/// <summary>
		/// beginTime is realtimeSinceStartup at start and time is the duration in seconds; averaged
		/// copies fill only id and time.
		/// </summary>
		[Serializable]
		public class TimeInterval
		{
			public string id;

			public float beginTime;

			public float time;
		}

		/// <summary>
		/// beginFrames and beginTime snapshot the frame count and clock at start; FPS is filled on
		/// completion.
		/// </summary>
		[Serializable]
		public class AverageFPS
		{
			public string id;

			public float FPS;

			public int beginFrames;

			public float beginTime;
		}

		[Serializable]
		public class LoadingTimePoint
		{
			public string name;

			public float time;

			public float delta;
		}

		public bool logLoadingPerformance;

		public List<LoadingTimePoint> loadingTimePoints = new List<LoadingTimePoint>();

		/// <summary>
		/// Starts at 0, so the first tracked point's delta is the time since startup.
		/// </summary>
		private float _lastLoadingTime;

		private string _lastLoadingTimePoint;

		/// <summary>
		/// Started entries wait here until completed or cancelled; completed ones move to
		/// _timeIntervals and _FPSCounters, which are saved and sent.
		/// </summary>
		private List<TimeInterval> _startedTimeIntervals = new List<TimeInterval>();

		private List<AverageFPS> _startedFPSCounters = new List<AverageFPS>();

		private List<TimeInterval> _timeIntervals = new List<TimeInterval>();

		private List<AverageFPS> _FPSCounters = new List<AverageFPS>();

		private Mellemex.EventLog.MellemexEventLogger _logger;

		private const string _cacheFileName = "performance.json";

		/// <summary>
		/// Replaced by the cached value in LoadData when a cache exists; it is saved with each
		/// SaveData.
		/// </summary>
		private DateTime _lastStatisticsSendDate = DateTime.Now;

		private const int _cacheFileSaveInterval = 60;

		private const int _maxSaveEntries = 100;

		/// <summary>
		/// Seconds to wait before the first and then the second send on the first run.
		/// </summary>
		public int firstPerformanceTestSendDelay = 120;

		public int secondPerformanceTestSendDelay = 60;

		public int sendPerformanceDelayInHours = 12;

		public bool verboseLogging = true;

		/// <summary>
		/// No duplicate check: starting the same id twice creates two entries, and each Complete or
		/// Cancel removes the earliest one.
		/// </summary>
		public void StartInterval(string id)
		{
			_startedTimeIntervals.Add(new TimeInterval
			{
				id = id,
				beginTime = Time.realtimeSinceStartup
			});
			if (verboseLogging)
			{
				Debug.Log("[Performance] Start interval " + id + " at " + Time.realtimeSinceStartup);
			}
		}

		public void CompleteInterval(string id)
		{
			// Find returns the first match, so with duplicate ids the oldest start is the one
			// completed.
			TimeInterval timeInterval = _startedTimeIntervals.Find((TimeInterval x) => x.id == id);
			if (timeInterval != null)
			{
				timeInterval.time = Time.realtimeSinceStartup - timeInterval.beginTime;
				_timeIntervals.Add(timeInterval);
				_startedTimeIntervals.Remove(timeInterval);
				if (verboseLogging)
				{
					Debug.Log("[Performance] Complete interval " + id + ": " + timeInterval.time);
				}
			}
			else
			{
				if (verboseLogging)
				{
					Debug.Log("[Performance] Cant complete interval " + id + ": not started");
				}
			}
		}

		public void CancelInterval(string id)
		{
			TimeInterval timeInterval = _startedTimeIntervals.Find((TimeInterval x) => x.id == id);
			if (timeInterval != null)
			{
				// An unknown id is ignored; the log below is still written either way.
				_startedTimeIntervals.Remove(timeInterval);
			}
			if (verboseLogging)
			{
				Debug.Log("[Performance] Cancelled interval " + id);
			}
		}

		public void StartFPSCounting(string id)
		{
			_startedFPSCounters.Add(new AverageFPS
			{
				id = id,
				beginTime = Time.realtimeSinceStartup,
				beginFrames = Time.frameCount
			});
			if (verboseLogging)
			{
				Debug.Log("[Performance] Started FPS " + id);
			}
		}

		public void CompleteFPSCounting(string id)
		{
			AverageFPS averageFPS = _startedFPSCounters.Find((AverageFPS x) => x.id == id);
			if (averageFPS != null)
			{
				// Frames rendered divided by seconds elapsed, e.g. 600 frames over 10 s gives 60
				// FPS.
				averageFPS.FPS = ((float)Time.frameCount - (float)averageFPS.beginFrames) / (Time.realtimeSinceStartup - averageFPS.beginTime);
				_FPSCounters.Add(averageFPS);
				_startedFPSCounters.Remove(averageFPS);
				if (verboseLogging)
				{
					Debug.Log("[Performance] Completed FPS " + id + ": " + averageFPS.FPS + " - " + (Time.realtimeSinceStartup - averageFPS.beginTime));
				}
			}
			else
			{
				if (verboseLogging)
				{
					Debug.Log("[Performance] Cant complete FPS " + id + ": not found");
				}
			}
		}

		public void CancelFPSCounting(string id)
		{
			AverageFPS averageFPS = _startedFPSCounters.Find((AverageFPS x) => x.id == id);
			if (averageFPS != null)
			{
				_startedFPSCounters.Remove(averageFPS);
			}
			if (verboseLogging)
			{
				Debug.Log("[Performance] Cancelled FPS " + id);
			}
		}

		public void TrackLoadingTime(string point)
		{
			if (logLoadingPerformance)
			{
				// Delta since the previous tracked point.
				float num = Time.realtimeSinceStartup - _lastLoadingTime;
				loadingTimePoints.Add(new LoadingTimePoint
				{
					name = point + " " + num,
					delta = num,
					time = Time.realtimeSinceStartup
				});
				// Logs the current and previous point names with the gap between them.
				Debug.Log("==== [" + point + "] -> [" + _lastLoadingTimePoint + "] " + num + "sec at " + Time.realtimeSinceStartup);
				_lastLoadingTime = Time.realtimeSinceStartup;
				_lastLoadingTimePoint = point;
			}
		}

		private void Awake()
		{
			base.Awake();
			if (Statistic.enabledPerformanceLogging)
			{
				// The flag is written right after the coroutine starts, so if the app quits before
				// the delay ends, the first-run sends never happen.
				if (!PlayerPrefs.HasKey(PlayerPrefsKeys.firstPerformanceTestPassed))
				{
					CoroutinesHost.StartCoroutine(CollectFirstPerformanceTestAndSend());
					PlayerPrefs.SetString(PlayerPrefsKeys.firstPerformanceTestPassed, "true");
				}
				// LoadData replaces the completed-sample lists, so it runs before any new sample
				// is added.
				LoadData();
				StartFPSCounting(PerformanceKeys.averageFPS);
				CoroutinesHost.StartCoroutine(SaveDataCycle());
			}
		}

		private IEnumerator SendStatistics()
		{
			if (!Statistic.enabledPerformanceLogging)
			{
				yield break;
			}
			if (verboseLogging)
			{
				Debug.Log("[Performance] Sending statistics");
			}
			// Stamp the send time first so the later SaveData persists it.
			_lastStatisticsSendDate = DateTime.Now;
			// Close the session counter so this session's FPS is included in the averages.
			CompleteFPSCounting(PerformanceKeys.averageFPS);
			List<TimeInterval> avgIntervals = new List<TimeInterval>();
			List<AverageFPS> avgFPSs = new List<AverageFPS>();
			// Averaging runs off the main thread; the coroutine then polls once per frame until
			// the thread ends.
			Thread thread = new Thread((ThreadStart)delegate
			{
				CalculateAverageIntervals(avgIntervals);
				CalculateAverageFPS(avgFPSs);
			});
			thread.Start();
			while (thread.IsAlive)
			{
				yield return new WaitForEndOfFrame();
			}
			Statistic.SendPerformance(avgIntervals, avgFPSs);
			// Clear only after sending, then save so the cache holds the emptied lists and the new
			// send date.
			_timeIntervals.Clear();
			_FPSCounters.Clear();
			SaveData();
			// Restart the session-wide counter for the next reporting period.
			StartFPSCounting(PerformanceKeys.averageFPS);
		}

		private IEnumerator CollectFirstPerformanceTestAndSend()
		{
			float timer = 0f;
			// Counts whole seconds with one-second waits.
			while (timer < (float)firstPerformanceTestSendDelay)
			{
				yield return new WaitForSeconds(1f);
				timer += 1f;
			}
			if (verboseLogging)
			{
				Debug.Log("[Performance] Sending FIRST statistics");
			}
			// Yielding the nested enumerator makes Unity run the whole send before the second
			// countdown starts.
			yield return SendStatistics();
			timer = 0f;
			while (timer < (float)secondPerformanceTestSendDelay)
			{
				yield return new WaitForSeconds(1f);
				timer += 1f;
			}
			if (verboseLogging)
			{
				Debug.Log("[Performance] Sending SECOND statistics");
			}
			yield return SendStatistics();
		}

		private void SaveData()
		{
			if (!Statistic.enabledPerformanceLogging)
			{
				return;
			}
			if (verboseLogging)
			{
				Debug.Log("[Performance] Saving data");
			}
			// Keeps the first 100 entries and drops the newest, e.g. 130 entries lose the 30 from
			// index 100.
			if (_timeIntervals.Count > 100)
			{
				_timeIntervals.RemoveRange(100, _timeIntervals.Count - 100);
			}
			if (_FPSCounters.Count > 100)
			{
				_FPSCounters.RemoveRange(100, _FPSCounters.Count - 100);
			}
			// The cache holds three keys: intervals, fps and lastSendDate.
			JObject content = new JObject
			{
				["intervals"] = JToken.FromObject(_timeIntervals),
				["fps"] = JToken.FromObject(_FPSCounters),
				["lastSendDate"] = JToken.FromObject(_lastStatisticsSendDate)
			};
			try
			{
				File.WriteAllText(Path.Combine(Application.persistentDataPath, "performance.json"), content.ToString());
			}
			catch (Exception exception)
			{
				Debug.LogException(exception);
			}
		}

		private void LoadData()
		{
			try
			{
				string path = Path.Combine(Application.persistentDataPath, "performance.json");
				if (File.Exists(path))
				{
					// A missing key leaves the current in-memory value untouched.
					JObject jObject = JObject.Parse(File.ReadAllText(path));
					if (jObject["intervals"] != null)
					{
						_timeIntervals = jObject["intervals"].ToObject<List<TimeInterval>>();
					}
					if (jObject["fps"] != null)
					{
						_FPSCounters = jObject["fps"].ToObject<List<AverageFPS>>();
					}
					if (jObject["lastSendDate"] != null)
					{
						_lastStatisticsSendDate = jObject["lastSendDate"].ToObject<DateTime>();
					}
					// The delayed send check is scheduled only when a cache file existed.
					CoroutinesHost.StartCoroutine(CheckDelayAndSendStats());
					if (verboseLogging)
					{
						Debug.Log("[Performance] Loaded date");
					}
				}
				else if (verboseLogging)
				{
					Debug.Log("[Performance] Nothing to load");
				}
			}
			catch (Exception exception)
			{
				Debug.LogException(exception);
			}
		}

		/// <summary>
		/// Sums durations and counts samples per id, then divides, e.g. "a" with 2 s and 4 s
		/// becomes one 3 s entry.
		/// </summary>
		private void CalculateAverageIntervals(List<TimeInterval> avgIntervals)
		{
			Dictionary<string, int> dictionary = new Dictionary<string, int>();
			foreach (TimeInterval item in _timeIntervals)
			{
				TimeInterval timeInterval = avgIntervals.Find((TimeInterval x) => x.id == item.id);
				if (timeInterval != null)
				{
					dictionary[item.id]++;
					timeInterval.time += item.time;
					continue;
				}
				avgIntervals.Add(new TimeInterval
				{
					id = item.id,
					time = item.time
				});
				dictionary.Add(item.id, 1);
			}
			foreach (TimeInterval avgInterval in avgIntervals)
			{
				avgInterval.time /= dictionary[avgInterval.id];
			}
		}

		/// <summary>
		/// Same per-id sum-and-divide as intervals, e.g. 50 and 70 FPS for one id average to 60.
		/// </summary>
		private void CalculateAverageFPS(List<AverageFPS> avgFPSs)
		{
			Dictionary<string, int> dictionary = new Dictionary<string, int>();
			foreach (AverageFPS item in _FPSCounters)
			{
				AverageFPS averageFPS = avgFPSs.Find((AverageFPS x) => x.id == item.id);
				if (averageFPS != null)
				{
					dictionary[item.id]++;
					averageFPS.FPS += item.FPS;
					continue;
				}
				avgFPSs.Add(new AverageFPS
				{
					id = item.id,
					FPS = item.FPS
				});
				dictionary.Add(item.id, 1);
			}
			foreach (AverageFPS avgFPS in avgFPSs)
			{
				avgFPS.FPS /= dictionary[avgFPS.id];
			}
		}

		private IEnumerator CheckDelayAndSendStats()
		{
			// Waits 15 seconds after loading before checking.
			yield return new WaitForSeconds(15f);
			// Skips when the deadline is still ahead, e.g. last send at 08:00 with 12 hours means
			// nothing is sent before 20:00.
			if (DateTime.Compare(DateTime.Now, _lastStatisticsSendDate + TimeSpan.FromHours(sendPerformanceDelayInHours)) < 0)
			{
				yield break;
			}
			if (verboseLogging)
			{
				Debug.Log("[Performance] Sending statistics after delay:" + sendPerformanceDelayInHours + " hours");
			}
			yield return SendStatistics();
		}

		private IEnumerator SaveDataCycle()
		{
			// The flag is checked once per 60-second cycle, so the loop stops after the next save
			// once logging is turned off.
			while (Statistic.enabledPerformanceLogging)
			{
				yield return new WaitForSeconds(60f);
				SaveData();
			}
		}
	}
}
