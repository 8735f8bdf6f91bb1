/*
 * Payload of the pack_bonus.rewards event: a coin amount and a list of gift entries, each a count
 * and a gift id.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Kiss.Network.Events;
using Kiss.Player;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Kiss.Network.Events
{
	[EventMethodName("pack_bonus.rewards")]
	public class PackBonusRewards : IEvent
	{
		[JsonProperty]
		public ulong coins { get; private set; }
		[JsonProperty]
		public List<Gift> gifts { get; private set; }

		/// <summary>
		/// Only writes the raw token text to the Unity console and changes no fields.
		/// </summary>
		public override void OnDeserialized(JToken data)
		{
			Debug.Log("pack_bonus.rewards data: " + data.ToString());
		}
	}

	public class Gift
	{
		[JsonProperty]
		public uint count;
		[JsonProperty]
		public uint giftId;
	}
}
