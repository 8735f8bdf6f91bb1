/*
 * Forwards game statistics to every channel in _channels, currently a Kibana and a Grafana
 * channel, and sends tutorial events straight to the backend. Each channel send runs only in
 * release builds, or in debug builds whose GameConfig enables debug statistics. Error and
 * performance sends also need their own static flag. An exception from any channel is logged, not
 * thrown. Because the try wraps the whole loop, a throw from an earlier channel skips the channels
 * after it. SendTutorial uses backendConnection directly, so that field must be assigned before
 * any tutorial event is sent.
 */
using System;
using System.Collections.Generic;
using Kiss.Statistics;
using Mellemex.EventLog.Utils;
using Mellemex.Utils;
using UnityEngine;
using IntOrString = Mellemex.EventLog.Utils.IntOrString;

namespace Kiss
{
	public static class Statistic
	{
		/// <summary>
		/// Off by default, so SendError drops every error until this is set to true.
		/// </summary>
		public static bool enabledErrorsLogging = false;

		/// <summary>
		/// Gates SendPerformance here and is also read by PerformanceStatistics to decide whether
		/// to collect, save and send at all.
		/// </summary>
		public static bool enabledPerformanceLogging = true;

		public static int maxErrorDescriptionLength = 20;

		public static bool trackFBPurchases = false;

		/// <summary>
		/// Order matters: the Kibana channel is called before the Grafana channel in every send
		/// loop.
		/// </summary>
		private static IStatisticsChannel[] _channels = new IStatisticsChannel[2]
		{
			new KibanaChannel(),
			new GrafanaChannel()
		};

		/// <summary>
		/// Used only by SendTutorial and not null-checked there.
		/// </summary>
		public static Kiss.Network.BackendConnection backendConnection;

		public static void Send(string keyName, int keyCount, string val, string plc, string reff, Dictionary<string, IntOrString> keys = null, Dictionary<string, IntOrString> data = null)
		{
			// Debug builds send only when enableDebugBuildStatistics is on; non-debug builds
			// always send.
			if ((SingletonMonoBehaviour<Kiss.Config.GameConfig>.instance.enableDebugBuildStatistics || !Debug.isDebugBuild))
			{
				try
				{
					IStatisticsChannel[] array = _channels;
					foreach (IStatisticsChannel statisticsChannel in array)
					{
						statisticsChannel.Send(keyName, keyCount, val, plc, reff, keys, data);
					}
				}
				catch (Exception exception)
				{
					Debug.LogException(exception);
				}
			}
		}

		/// <summary>
		/// Same gate and error handling as the overload above, but calls the channels'
		/// five-argument Send with no keys or data dictionaries.
		/// </summary>
		public static void Send(string keyName, int keyCount, string val, string plc, string reff)
		{
			if ((SingletonMonoBehaviour<Kiss.Config.GameConfig>.instance.enableDebugBuildStatistics || !Debug.isDebugBuild))
			{
				try
				{
					IStatisticsChannel[] array = _channels;
					foreach (IStatisticsChannel statisticsChannel in array)
					{
						statisticsChannel.Send(keyName, keyCount, val, plc, reff);
					}
				}
				catch (Exception exception)
				{
					Debug.LogException(exception);
				}
			}
		}

		/// <summary>
		/// Short overloads fill a count of 1 and empty strings for any value, placement and
		/// referrer they don't take.
		/// </summary>
		public static void Send(string keyName)
		{
			Send(keyName, 1, string.Empty, string.Empty, string.Empty);
		}

		public static void Send(string keyName, int keyCount)
		{
			Send(keyName, keyCount, string.Empty, string.Empty, string.Empty);
		}

		public static void Send(string keyName, string val, string plc = "")
		{
			Send(keyName, 1, val, plc, string.Empty);
		}

		public static void Send(string keyName, string val, string plc, string reff)
		{
			Send(keyName, 1, val, plc, reff);
		}

		/// <summary>
		/// Needs enabledErrorsLogging as well as the build gate, so with the default flag nothing
		/// is sent.
		/// </summary>
		public static void SendError(string key, string value = "", Dictionary<string, IntOrString> data = null)
		{
			if (enabledErrorsLogging && (SingletonMonoBehaviour<Kiss.Config.GameConfig>.instance.enableDebugBuildStatistics || !Debug.isDebugBuild))
			{
				try
				{
					IStatisticsChannel[] array = _channels;
					foreach (IStatisticsChannel statisticsChannel in array)
					{
						statisticsChannel.SendError(key, value, data);
					}
				}
				catch (Exception exception)
				{
					Debug.LogException(exception);
				}
			}
		}

		public static void SendPerformance(List<PerformanceStatistics.TimeInterval> intervals, List<PerformanceStatistics.AverageFPS> fps)
		{
			if (enabledPerformanceLogging && (SingletonMonoBehaviour<Kiss.Config.GameConfig>.instance.enableDebugBuildStatistics || !Debug.isDebugBuild))
			{
				try
				{
					IStatisticsChannel[] array = _channels;
					foreach (IStatisticsChannel statisticsChannel in array)
					{
						statisticsChannel.SendPerformance(intervals, fps);
					}
				}
				catch (Exception exception)
				{
					Debug.LogException(exception);
				}
			}
		}

		public static void SendTutorial(string action, string giftId, string photo)
		{
			// Tutorial events skip the channels and the build gate; the action plus optional gift
			// id and photo go into one backend request.
			Kiss.Network.SendStatisticksRequest request = new Kiss.Network.SendStatisticksRequest
			{
				action = action,
				options = new Kiss.Network.SendStatisticksRequest.Options
				{
					giftId = giftId,
					photo = photo
				}
			};
			// Fire-and-forget: null is passed for the two trailing arguments, so the response is
			// not observed here.
			backendConnection.SendServerRequestAsync<Kiss.Network.SendStatisticksRequest, Kiss.Network.SendStatisticksResponse>(request, null, null);
		}

		/// <summary>
		/// Helpers fill whichever option they don't take with an empty string.
		/// </summary>
		public static void SendTutorial(string action)
		{
			SendTutorial(action, string.Empty, string.Empty);
		}

		public static void SendTutorialGift(string action, string giftId)
		{
			SendTutorial(action, giftId, string.Empty);
		}

		public static void SendTutorialPhoto(string action, string photo)
		{
			SendTutorial(action, string.Empty, photo);
		}
	}
}
