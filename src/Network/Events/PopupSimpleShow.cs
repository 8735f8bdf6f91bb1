/*
 * Payload of the popup.simple-show event: image templates, header, body and button texts, plus a
 * popup type and a button action. The type and action arrive as plain ints in private fields, and
 * the public enum fields are filled from them only in OnDeserialized.
 */
using System.Runtime.Serialization;
using Kiss.Network.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Kiss.Network.Events
{
	[EventMethodName("popup.simple-show")]
	public class PopupSimpleShow : IEvent
	{
		[JsonProperty("header_image_template")]
		public string headerImageTemplate{get; private set;}
		[JsonProperty("body_image_template")]
		public string bodyImageTemplate{get; private set;}
		[JsonProperty("header_text")]
		public string headerText{get; private set;}
		[JsonProperty("body_text")]
		public string bodyText{get; private set;}
		[JsonProperty("button_text")]
		public string buttonText{get; private set;}

		[JsonIgnore]
		public Types type;
		[JsonProperty("type")]
		private int _type;
		public enum Types
		{
			closed = 1, //Закрывается после обработки
			notClosed = 2, //Не закрывается после обработки
		}


		[JsonIgnore]
		public Actions action;
		[JsonProperty("action")]
		private int _action;
		public enum Actions
		{
			nothing = 0,
			store = 1,
			purchasesCoins = 2,
			purchasesVIP = 3,
			leagueRules = 4,
			editProfile = 5,
			play = 6,
			rating = 7,
			guests = 8,
			vk = 9,
			league = 10,
			signOut = 11,
		}

		/// <summary>
		/// Casts without range checks, so a JSON action of 9 gives Actions.vk, while an unlisted
		/// value such as 42 yields an enum value with no name.
		/// </summary>
		public override void OnDeserialized(JToken data)
		{
			type = (Types)_type;
			action = (Actions)_action;
		}
	}
}
