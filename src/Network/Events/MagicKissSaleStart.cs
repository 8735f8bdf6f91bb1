/*
 * Payload of the magic_kiss_sale.start event, mapped through DataContract instead of JsonProperty,
 * so Json.NET reads only members marked DataMember and uses each Name as the JSON key, for example
 * body_text into description.
 */
using System.Runtime.Serialization;
using static Kiss.Config.Sales.MagicKiss;
using Kiss.Network.Events;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace Kiss.Network.Events
{
	[EventMethodName("magic_kiss_sale.start")]
	[DataContract]
	public class MagicKissSaleStart : IEvent
	{
		[DataMember(Name = "time_disable")]
		public long timeDisable { get; private set; }
		[DataMember]
		public string title { get; private set; }
		[DataMember(Name = "body_text")]
		public string description { get; private set; }
		[DataMember(Name = "image")]
		public string imageTemplate { get; private set; }
		[DataMember]
		public List<MagicKissPackData> packs { get; private set; }
	}
}
