/*
 * Payload of the clan_chat.new event: the message text, a numeric time, the author's short profile
 * and a language string.
 */
using Kiss.Player;
using Kiss.Network.Events;
using Newtonsoft.Json;

namespace Kiss.Network.Events
{
	[EventMethodName("clan_chat.new")]
	public class ClanChatNewMessageReceived : IEvent
	{
		[JsonProperty]
		public string text { get; private set; }
		[JsonProperty]
		public ulong time { get; private set; }
		[JsonProperty]
		public ShortProfile user { get; private set; }
		[JsonProperty]
		public string lang { get; private set; }

		/// <summary>
		/// Sets all four values, so a message can be built without going through JSON.
		/// </summary>
		public ClanChatNewMessageReceived(string text, ulong time, ShortProfile user, string lang)
		{
			this.text = text;
			this.time = time;
			this.user = user;
			this.lang = lang;
		}
	}
}
