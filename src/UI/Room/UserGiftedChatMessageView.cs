/*
 * Shows a gift chat row: it copies the ChatGiftMessageData text and loads the gift icon from
 * Gift.GetUrl for the message's gift id.
 */
using UnityEngine;
using UnityEngine.UI;
using Kiss.Config;
using Kiss.Room;
using Kiss.UI;

namespace Kiss.UI.Room
{
	public class UserGiftedChatMessageView : IScrollElementWidget
	{
		[SerializeField]
		private TextWithImages _text;

		[SerializeField]
		private RemoteRawImage _icGift;

		public override void SetupData(IScrollElementData data)
		{
			var msgData = data as ChatGiftMessageData;

			_text.textWithImages = msgData.text;
			_icGift.Load(Gift.GetUrl(msgData.giftId), 0.3f, null, null);
		}
	}
}
