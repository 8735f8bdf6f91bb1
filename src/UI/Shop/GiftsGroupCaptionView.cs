/*
 * Renders a group heading in the gift scroll. Only caption data is applied; any other data leaves
 * the widget unchanged. The help button is shown only when the data asks for it, and pressing it
 * passes the button's RectTransform to the stored callback so a hint can be placed next to it.
 */
using System;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Shop
{
	public class GiftsGroupCaptionData : IScrollElementData
	{
		public string text;
		public string group;
		public bool isRoleHelp;
		public Action<RectTransform> onHelpBtnPressed;

		public override string type { get { return "GiftsGroupCaption"; } }
	}

	public class GiftsGroupCaptionView : IScrollElementWidget
	{
		[SerializeField] private Text _text;
		[SerializeField] private Button _helpRoleBtn;
		private Action<RectTransform> _onHelpBtnPressed;

		public override void SetupData(IScrollElementData data)
		{
			if (! (data is GiftsGroupCaptionData))
			{
				return;
			}

			var giftsGroupCaptionData = data as GiftsGroupCaptionData;
			_text.text = giftsGroupCaptionData.text;
			_onHelpBtnPressed = giftsGroupCaptionData.onHelpBtnPressed;
			_helpRoleBtn.gameObject.SetActive(giftsGroupCaptionData.isRoleHelp);
		}

		public void OnHelpButtonPressed()
		{
			// Hands over the button's own rect so the callback can anchor its popup to the button.
			_onHelpBtnPressed.Dispatch(_helpRoleBtn.gameObject.GetComponent<RectTransform>());
		}
	}

}
