/*
 * Scroll-list widget for one of the player's own messages in a personal dialog, with support for
 * translation. SetupData stores the element data, wires the message button to request a
 * translation, fills in the time and message text, and applies the data's translation state
 * through the state setter. That setter swaps the background sprite and turns the button on or
 * off.
 */
using UnityEngine;
using UnityEngine.UI;
using Kiss.Config;
using Kiss.UI.Common;
using Kiss.Utils;

namespace Kiss.UI.UserDialogs
{
	public class PersonalDialogYourMessageWidget : IScrollElementWidget
	{
		[SerializeField] private Button _msgButton;
		[SerializeField] private TextWithImages _messageTxt;
		[SerializeField] private TextWithImages _dateTxt;
		[SerializeField] private TextWithImages _translatedText;
		[SerializeField] private ImageEx _back;
		[SerializeField] private SpriteRef _unSelectBg;
		[SerializeField] private SpriteRef _selectBg;

		[SerializeField] private string _colorMsg = "#1c1c1c";
		[SerializeField] private string _colorOrigin = "#D9D9D9";

		private IScrollElementData _data;
		private string _lang;
		private ChatTranslatorMessageState _state = ChatTranslatorMessageState.unselected;

		// Properties
		public RectTransform backRect
		{
			get
			{
				return _back.rectTransform;
			}
		}

		public IScrollElementData data
		{
			get
			{
				return _data;
			}
		}

		public string lang
		{
			get
			{
				return _lang;
			}
		}

		public ChatTranslatorMessageState state
		{
			get
			{
				return _state;
			}
			set
			{
				// Setting the current value again returns early and leaves the sprite and the
				// button untouched.
				if(value == _state)
				{
					return;
				}

				// Selected uses the highlighted background. Both selected and translated disable
				// the button, so only unselected messages react to a press.
				switch(value)
				{
					case ChatTranslatorMessageState.unselected:
						_back.sprite = _unSelectBg.sprite;
						_msgButton.interactable = true;
						break;
					case ChatTranslatorMessageState.selected:
						_back.sprite = _selectBg.sprite;
						_msgButton.interactable = false;
						break;
					case ChatTranslatorMessageState.translated:
						_back.sprite = _unSelectBg.sprite;
						_msgButton.interactable = false;
						break;
				}

				_state = value;
			}
		}


		public override void SetupData(IScrollElementData data)
		{
			_data = data;

			// Data of any other type is stored, but the widget is not changed.
			var yourMessageData = data as PersonalDialogYourMessageData;

			if(yourMessageData == null)
			{
				return;
			}

			_lang = yourMessageData.lang;

			_msgButton.onClick.RemoveAllListeners();
			_msgButton.onClick.AddListener(() =>
			{
				// A press is ignored when the translator is disabled, when the message is already
				// in the translator language, or when the message is not unselected.
				if(!GameConfig.instance.translatorEnabled || yourMessageData.lang == GameConfig.instance.translatorLang || state != ChatTranslatorMessageState.unselected)
				{
					return;
				}

				// The state switches to selected before onMsgPressed runs, so the callback already
				// sees the message as selected.
				state = ChatTranslatorMessageState.selected;
				yourMessageData.onMsgPressed(_back.rectTransform, data);
			});

			_dateTxt.textWithImages = yourMessageData.time.ConvertDateToFormat(Utils.Extensions.DateFormats.minutesHours);

			// An untranslated message shows only its text in _colorMsg. A translated message dims
			// the original with _colorOrigin and shows the translation in _colorMsg.
			if(yourMessageData.state != ChatTranslatorMessageState.translated)
			{
				_translatedText.gameObject.SetActive(false);
				_messageTxt.textWithImages = string.Format("<color={1}>{0}</color>", yourMessageData.message, _colorMsg);
			}
			else
			{
				_translatedText.gameObject.SetActive(true);
				_messageTxt.textWithImages = string.Format("<color={1}>{0}</color>", yourMessageData.message, _colorOrigin);
				_translatedText.textWithImages = string.Format("<color={1}>{0}</color>", yourMessageData.translatedText, _colorMsg);
			}

			// The state is applied last, through the setter, so the background and the button
			// match the data's state.
			state = yourMessageData.state;
		}
	}
}
