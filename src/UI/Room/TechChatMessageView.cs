/*
 * Shows a system chat message by copying the ChatSystemMessageData text into its text-with-images
 * component.
 */
using UnityEngine;
using Kiss.Room;

namespace Kiss.UI.Room
{

	public class TechChatMessageView : IScrollElementWidget
	{
		[SerializeField]
		public TextWithImages _text;

		public override void SetupData(IScrollElementData data)
		{
			var msgData = data as ChatSystemMessageData;
			_text.textWithImages = msgData.text;
		}
	}
}
