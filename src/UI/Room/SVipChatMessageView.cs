/*
 * Shows a Diamond-status promo chat row with text from SVipMessageData and a button that opens
 * SuperVipScreen with "fromChat".
 */
using UnityEngine;
using UnityEngine.UI;
using Kiss.Room;
using Kiss.UI.Vip;
using Mellemex.Utils;

namespace Kiss.UI.Room
{
	public class SVipChatMessageView : IScrollElementWidget
	{
		[SerializeField]
		public TextWithImages _text;
		
		[SerializeField] 
		private Button _sVipButton;
	
		public override void SetupData(IScrollElementData data)
		{
			// Clearing listeners first keeps exactly one handler across repeated SetupData calls.
			_sVipButton.onClick.RemoveAllListeners();
			_sVipButton.onClick.AddListener(() =>
			{
				SingletonMonoBehaviour<UIManager>.instance.ShowScreen<SuperVipScreen>("fromChat");
			});
			
			var msgData = data as SVipMessageData;

			if (msgData != null)
			{
				_text.textWithImages = msgData.text;
			}
		}
	}
}
