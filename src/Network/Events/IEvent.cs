/*
 * Base class for event payloads, with an overridable hook that does nothing by default.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Kiss.Network.Events
{
	public class IEvent
	{
		public virtual void OnDeserialized(JToken data)
		{
			
		}
	}
}
