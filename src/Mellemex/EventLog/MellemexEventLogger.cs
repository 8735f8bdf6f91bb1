/*
 * Sends each event to the Unity console as one line holding the event name and its keys and data,
 * each flattened to name=value pairs; a null dictionary prints as empty braces.
 */
using System.Collections.Generic;
using System.Linq;
using Mellemex.EventLog.Utils;
using UnityEngine;

namespace Mellemex.EventLog
{
	public class MellemexEventLogger : MonoBehaviour
	{
		public void Log(string eventName, Dictionary<string, IntOrString> keys, Dictionary<string, IntOrString> data)
		{
			Debug.Log("EventLog: " + eventName + " keys {" + Join(keys) + "} data {" + Join(data) + "}");
		}

		private static string Join(Dictionary<string, IntOrString> values)
		{
			return values == null ? string.Empty : string.Join(", ", values.Select(x => x.Key + "=" + x.Value.Value));
		}
	}
}
