/*
 * Builds a one-element JSON array describing an event and posts it as ASCII bytes to a fixed URL,
 * logging the payload first when verbose. JsonProperty shortens the property names, so
 * Send("auth_success", 1, "a", "b", "c") yields
 * [{"n":"kiss_auth_success","c":1,"u":"","x":{"app":…,"val":"a","plc":"b","ref":"c"}}]. Only the
 * five-argument Send does work: the dictionary overload drops its dictionaries, and SendError and
 * SendPerformance have empty bodies.
 */
using System.Collections.Generic;
using Kiss.Utils;
using Kiss.Utils.Network;
using BestHTTP.Extensions;
using Newtonsoft.Json;
using Mellemex.EventLog.Utils;
using UnityEngine;

namespace Kiss.Statistics
{
	public class AnalyticsData
	{
		[JsonProperty("n")]
		public string keyName;			// Id события
		[JsonProperty("c")]
		public int keyCount;			// Количество таких событий в группе (обычно 1)
		[JsonProperty("u")]
		public string uniqness;			// Проверяемая величина на уникальность
		[JsonProperty("x")]
		public AdditionalData aData;		// Данные обогащения

		public AnalyticsData()
		{
		}
	}

	public class AdditionalData
	{
		[JsonProperty("app")]
		public int devicePlatform;		// Платформа
		[JsonProperty("cvn")]
		public string version;			// String: Версия игры
		[JsonProperty("plt")]
		public string social;			// Id: Социалка
		[JsonProperty("sex")]
		public int gender;			// 0, если муж, 1 если женщ (есть еще 2, nu по старым данным можно будет глянуть)
		[JsonProperty("age")]
		public int ageCategory;			// Возрастная категория
		[JsonProperty("val")]
		public string valueString;		// Это вроде как значение события
		[JsonProperty("plc")]
		public string placeString;		// Где было событие
		[JsonProperty("ref")]
		public string referenceString;		// Источник события

		public AdditionalData ()
		{
		}
	}

	public class KibanaChannel : IStatisticsChannel
	{
		private const string _kibanaUrl = "http://stats.example/stats/";
		private const string _prefixKiss = "kiss_";

		/// <summary>
		/// new bool() is false, so Send returns at once for as long as this field stays false.
		/// </summary>
		private bool _enabled = new bool();
		private bool _isVerbose = true;

		public KibanaChannel()
		{
			
		}

		public void Send(string keyName, int keyCount, string val, string plc, string reff)
		{
			if (!_enabled) 
			{
				return;
			}
			string stringEvent = $"{_prefixKiss}{keyName}";
			// The uniqueness field is always sent empty, as "u":"".
			string uniquenessString = string.Empty;
			var additionalData = new AdditionalData
			{
				devicePlatform = ChannelUtils.devicePlatform,
				version = Application.version,
				social = ChannelUtils.socnetCode,
				gender = ChannelUtils.gender,
				ageCategory = ChannelUtils.ageCategory,
				valueString = val,
				placeString = plc,
				referenceString = reff
			};

			AnalyticsData[] analyticDataArray = new[]
			{
				new AnalyticsData
				{
					keyName = stringEvent,
					keyCount = keyCount,
					uniqness = uniquenessString,
					aData = additionalData
				},
			};

			string jsonStringStats = JsonConvert.SerializeObject(analyticDataArray);
			// While this flag is true, every payload is written to the Unity console as a warning.
			if (_isVerbose)
			{
				Debug.LogWarning($"[Statistic] sent: {jsonStringStats}");
			}

			var request = new UrlPostRequest<Newtonsoft.Json.Linq.JToken>
			{
				url = _kibanaUrl,
				rawData = jsonStringStats.GetASCIIBytes(),			// best http
			};

			request.Start();
		}

		/// <summary>
		/// keys and data are ignored here, so extra fields given to this channel are not sent.
		/// </summary>
		public void Send(string keyName, int keyCount, string val, string plc, string reff, Dictionary<string, IntOrString> keys = null, Dictionary<string, IntOrString> data = null)
		{
			Send(keyName, keyCount, val, plc, reff);
		}

		public void SendError(string key, string value = "", Dictionary<string, IntOrString> data = null)
		{
		}

		public void SendPerformance(List<PerformanceStatistics.TimeInterval> intervals, List<PerformanceStatistics.AverageFPS> fps)
		{
		}
	}
}
