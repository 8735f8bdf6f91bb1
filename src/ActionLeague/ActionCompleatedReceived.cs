/*
 * Payload of the contest_tour.complete event, reading the contest id as a string and the
 * is_prepare flag from snake_case JSON keys.
 */
using Kiss.Network.Events;
using Newtonsoft.Json;
using UnityEngine;

namespace Kiss.ActionLeague
{
	[EventMethodName("contest_tour.complete")]
	public class ActionCompleatedReceived : IEvent
	{
		[JsonProperty("contest_id")]
		public string contestId{get; private set;}
		[JsonProperty("is_prepare")]
		public bool isPrepare{get; private set;}
	}
}
