/*
 * Payload of the league.regular_promo event: which points type the promo covers and a finish_time
 * value.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Kiss.Network.Events;

namespace Kiss.Network.Events
{
	[EventMethodName("league.regular_promo")]
	public class SaleX2Activate : IEvent
	{
		/// <summary>
		/// StringEnumConverter reads the EnumMember strings, so a points_type of "event" becomes
		/// Contest and "clan" becomes ClanLeague.
		/// </summary>
		[JsonConverter(typeof(StringEnumConverter))]
		public enum Type
		{
			[EnumMember(Value = "league")]
			League,
			[EnumMember(Value = "clan")]
			ClanLeague,
			[EnumMember(Value = "event")]
			Contest,
		}

		[JsonProperty("points_type")]
		public Type type { get; private set; }
		[JsonProperty("finish_time")]
		public ulong finishTime { get; private set; }
	}
}
