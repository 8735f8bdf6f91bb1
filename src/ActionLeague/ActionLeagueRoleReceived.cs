/*
 * Payload of the actions.got_role event: a numeric role, a list of gift ids from gift_ids and the
 * target user's id from user_id.
 */
using System.Collections.Generic;
using Kiss.Network.Events;
using Newtonsoft.Json;

namespace Kiss.ActionLeague
{
	[EventMethodName("actions.got_role")]
	public class ActionLeagueRoleReceived : IEvent
	{
		[JsonProperty]
		public int role { get; private set; }
		[JsonProperty("gift_ids")]
		public List<int> giftIds { get; private set; }
		[JsonProperty("user_id")]
		public ulong userId { get; private set; }

		/// <summary>
		/// Stores the giftIds list reference exactly as passed in.
		/// </summary>
		public ActionLeagueRoleReceived(int role, List<int> giftIds,ulong userId)
		{
			this.userId = userId;
			this.role = role;
			this.giftIds = giftIds;
		}
	}
}
