/*
 * Contract for a statistics sink. It takes keyed events with a count and value, place and referrer
 * strings; an overload that adds key and data maps of IntOrString; error reports; and performance
 * samples of time intervals and average FPS.
 */
using System.Collections.Generic;
using Mellemex.EventLog.Utils;

namespace Kiss.Statistics
{
	public interface IStatisticsChannel
	{
		void Send(string keyName, int keyCount, string val, string plc, string reff);
		void Send(string keyName, int keyCount, string val, string plc, string reff, Dictionary<string, IntOrString> keys, Dictionary<string, IntOrString> data);
		void SendError(string key, string value, Dictionary<string, IntOrString> data);
		void SendPerformance(List<PerformanceStatistics.TimeInterval> intervals, List<PerformanceStatistics.AverageFPS> fps);
	}
}
