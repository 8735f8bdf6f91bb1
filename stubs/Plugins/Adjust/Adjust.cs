// Stands in for the Adjust SDK: tracked events are logged.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace com.adjust.sdk
{
	public class AdjustEvent
	{
		internal readonly string eventToken;
		internal readonly Dictionary<string, string> callbackParameters = new Dictionary<string, string>();
		internal double? revenue;
		internal string currency;

		public AdjustEvent(string eventToken)
		{
			this.eventToken = eventToken;
		}

		public void addCallbackParameter(string key, string value)
		{
			callbackParameters[key] = value;
		}

		public void setRevenue(double amount, string currency)
		{
			revenue = amount;
			this.currency = currency;
		}
	}

	public static class Adjust
	{
		public static void trackEvent(AdjustEvent adjustEvent)
		{
			var revenue = adjustEvent.revenue.HasValue ? " revenue " + adjustEvent.revenue + " " + adjustEvent.currency : string.Empty;
			var parameters = string.Join(", ", adjustEvent.callbackParameters.Select(p => p.Key + "=" + p.Value));
			Debug.Log("Adjust: trackEvent " + adjustEvent.eventToken + revenue + " " + parameters);
		}
	}
}
