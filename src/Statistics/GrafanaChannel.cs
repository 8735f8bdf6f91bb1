/*
 * Forwards statistics events to the MellemexEventLogger found in the scene. Before logging, it
 * adds user, device and build fields to two dictionaries: keys, whose added names are short, and
 * data, whose added names end in an underscore. The short Send overload, SendError and
 * SendPerformance all pass through the full Send. That method finds the logger, fills both
 * dictionaries, shortens string values, and then logs.
 */
using System;
using System.Collections.Generic;
using Kiss.Utils;
using Mellemex.EventLog;
using Mellemex.EventLog.Utils;
using UnityEngine;

namespace Kiss.Statistics
{
	public class GrafanaChannel : IStatisticsChannel
	{
		/// <summary>
		/// Shared by all instances and looked up on first use; while no logger exists in the scene,
		/// each Send searches again and only logs an error.
		/// </summary>
		static MellemexEventLogger _logger = null;

		public GrafanaChannel()
		{
			
		}

		public void Send(string keyName, int keyCount, string val, string plc, string reff)
		{
			Send(keyName, keyCount, val, plc, reff, null, null);
		}

		public void Send(string keyName, int keyCount, string val, string plc, string reff, Dictionary<string, IntOrString> keys, Dictionary<string, IntOrString> data)
		{
			if (_logger == null)
			{
				_logger = GameObject.FindObjectOfType<MellemexEventLogger>();
			}

			if (_logger == null)
			{
				Debug.LogError("Cant find mellemex event logger");
				return;
			}

			// Dictionaries passed in are filled in place. Add throws if a key such as "count" or
			// "reg_" is already present, so one dictionary cannot go to two Send calls.
			if (keys == null)
			{
				keys = new Dictionary<string, IntOrString>();
			}

			if (data == null)
			{
				data = new Dictionary<string, IntOrString>();
			}

			keys.Add("count", keyCount);
			keys.Add("app", ChannelUtils.devicePlatform);
			keys.Add("dev", ChannelUtils.isDeveloper);
			keys.Add("cvn", Application.version);
			keys.Add("plt", ChannelUtils.socnetCode);
			keys.Add("sex", ChannelUtils.gender);
			keys.Add("age", ChannelUtils.ageCategory);
			keys.Add("val", val);
			keys.Add("plc", plc);
			keys.Add("ref", reff);

			data.Add("reg_", ChannelUtils.registered);
			data.Add("user_id_", ChannelUtils.userId);
			data.Add("bundle_", Application.identifier);
			data.Add("region_", PreciseLocale.GetRegion());
			data.Add("device_", SystemInfo.deviceModel);
			data.Add("device_uid_", String.Empty);
			data.Add("screen_", Kiss.Utils.Resolution.currentName);
			data.Add("memory_", SystemInfo.systemMemorySize);

			// Only string values are cut to Statistic.maxErrorDescriptionLength, while ints and
			// keyName pass unchanged. The keys are copied first so entries can be reassigned
			// during the loop.
			var keysCopy = new List<string>(keys.Keys);
			foreach (var key in keysCopy)
			{
				if (keys[key].Value is string ) keys[key] = (keys[key].Value as string).Truncate(Statistic.maxErrorDescriptionLength);
			}

			keysCopy = new List<string>(data.Keys);
			foreach (var key in keysCopy)
			{
				if (data[key].Value is string) data[key] = (data[key].Value as string).Truncate(Statistic.maxErrorDescriptionLength);
			}

			_logger.Log(keyName, keys, data);
		}

		public void SendError(string key, string value = "", Dictionary<string, IntOrString> keys = null)
		{
			Send("3error_" + key, 1, value.Truncate(Statistic.maxErrorDescriptionLength), string.Empty, string.Empty, keys, null);
		}

		public void SendPerformance(List<PerformanceStatistics.TimeInterval> intervals, List<PerformanceStatistics.AverageFPS> fps)
		{
			// посылаем просто по одному.
			foreach (var interval in intervals)
			{
				var dataAddons = new Dictionary<string, IntOrString>();
				// Scaled by 1000 and truncated toward zero, so 1.2345 becomes 1234. Each event
				// gets a fresh dictionary to avoid the duplicate-key throw in Send.
				dataAddons.Add("time", (int)(interval.time * 1000));
				Send("time_perf", 1, interval.id, string.Empty, string.Empty, null, dataAddons);
			}

			foreach (var averageFPS in fps)
			{
				var dataAddons = new Dictionary<string, IntOrString>();
				dataAddons.Add("fps", (int)averageFPS.FPS);
				Send("fps_perf", 1, averageFPS.id, string.Empty, string.Empty, null, dataAddons);
			}
		}
	}
}
