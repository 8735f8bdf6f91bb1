/*
 * Runs the room chat panel. It puts chat, gift, system, promotional and role messages into a
 * vertical scroller, and it sends typed text with the chosen receivers through onSendMessage. Each
 * message can open a dropdown: one for a failed send (retry or delete) and one for a
 * foreign-language message (translate or cancel). Every add-method first calls
 * CheckScrollingToNewMessage, so when the list sits near its newest end, Update then eases the
 * content to that end. The panel expands on a tap or a vertical swipe: drag handlers set offsetMax
 * directly, and between drags Update eases it toward 0 or toward the collapsed value recorded in
 * Start. The game-field clip rect, head panel fade and message padding follow that value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Linq;
using Kiss.Config;
using Kiss.Player;
using Kiss.Room;
using Kiss.Statistics;
using Kiss.UI.Room;
using Kiss.UI.Vip;
using Kiss.Utils;
using Mellemex.Utils;


namespace Kiss.UI.Room
{
	public class RoomChatView : ValidateMonoBehaviour
	{
		/// <summary>
		/// Its offsetMin.y is always set to the same value as this panel's offsetMax.y, so the
		/// clipped game field follows the chat's top edge.
		/// </summary>
		[SerializeField] private RectTransform _gameFieldClipRect;

		[Header("Controls")]

		[SerializeField] private CanvasGroup _headPanel;

		[SerializeField] private InputField _textInput;

		[SerializeField] private VerticalScroller _messagesScroll;

		[SerializeField] private ScrollRect _messagesScrollRect;

		[SerializeField] private RectTransform _errorDropdown;

		[SerializeField] private RectTransform _translatorDropdown;

		[SerializeField] private TranslatorTutorial _tutorialPrefab;

		[SerializeField] private FakeChatView _fakeChatView;
		
		[Header("Expanding settings")]

		[SerializeField] private DragEventsHandler _expandDragEventsDelegate;

		/// <summary>
		/// Multiplied by Time.deltaTime to form the Lerp factor in UpdateExpanding; at 10 and 60
		/// fps each frame covers about a sixth of the remaining distance.
		/// </summary>
		[SerializeField] private float _expandingSpeedCoef = 10.0f;

		/// <summary>
		/// A release within this many seconds of the drag start counts as fast; with
		/// _expandSwipeMinOffset (in parent-rect units) both must hold for a swipe to expand.
		/// </summary>
		[SerializeField] private float _expandSwipeMaxTime = 0.6f;

		[SerializeField] private float _expandSwipeMinOffset = 20.0f;

		[SerializeField] private float _scrollToLastMessageCoef = 10.0f;

		/// <summary>
		/// UpdateMessagesScrollPadding blends from the collapsed padding captured in Start to this
		/// value as the panel opens.
		/// </summary>
		[SerializeField] private float _messagesViewExpandedTopPadding = 100.0f;

		public event Action<string, List<ulong>> onSendMessage;

		public event Action onChatExpanded;

		/// <summary>
		/// Receives the message text, its language and the statistics place when the translate
		/// button is pressed.
		/// </summary>
		public Action<string, string, string> onForeignMsgClicked;

		private RectTransform _rectTransform;
		
		private Canvas _canvas;

		private bool _expanded;
		
		/// <summary>
		/// Collapsed offsetMax.y captured in Start; 0 is the fully expanded value, and all expand
		/// math clamps between the two.
		/// </summary>
		private float _collapsedOffsetMaxValue;

		private float _messagesViewCollapsedTopPadding;

		/// <summary>
		/// While true, UpdateExpanding leaves offsetMax alone so the pointer position wins.
		/// </summary>
		private bool _expandDragging;

		private float _expandDragBeginTime;

		private float _expandDragBeginPos;

		/// <summary>
		/// Set by CheckScrollingToNewMessage; cleared by UpdateScrollLastMessage once content is
		/// within 1 unit of its zero position.
		/// </summary>
		private bool _scrollingToLastMessage;

		/// <summary>
		/// The message whose error dropdown was last opened; retry and delete act on it.
		/// </summary>
		private IScrollElementData _currentErrorData;
		
		/// <summary>
		/// The message whose translator dropdown was last opened; translate, cancel and
		/// SetTranslateText act on it.
		/// </summary>
		private IScrollElementData _currentTranslatorData;

		private Animator _errorDropdownAnimator;

		private Animator _translatorDropdownAnimator;

		private TranslatorTutorial _tutorial;

		/// <summary>
		/// Normalized vertical scroll position saved when a dropdown opens; OnScrolling compares
		/// new positions against it.
		/// </summary>
		private float _scrollPos;

		/// <summary>
		/// True while the translator tutorial is showing; it blocks dropdown closing by scroll or
		/// outside click and skips the translator-open statistic.
		/// </summary>
		private bool _isChatTutorial;

		/// <summary>
		/// Set by SetDropdownLocation for targets in the lower half of the viewport; CheckTutorial
		/// then shifts the viewport by _tutorialDelta.
		/// </summary>
		private bool _lowSide;

		/// <summary>
		/// Profiles chosen with AddTargetPlayerText; their user ids go with the next send, after
		/// which the list is replaced.
		/// </summary>
		private List<ProfileReadOnly> _receiversList = new List<ProfileReadOnly>();

		private List<IScrollElementData> _incorrectMessages = new List<IScrollElementData>();

		/// <summary>
		/// The receiver-name prefix written into the input; OnSendPressed does not send text equal
		/// to it, so names alone are never sent.
		/// </summary>
		private string _senderPreMessage;

		/// <summary>
		/// False while a dropdown is open, which stops auto-scrolling to new messages so the
		/// dropdown stays beside its message.
		/// </summary>
		private bool _scrollingEnable = true;
		
		private const float _dropdownShift = 10f;

		private const float _translatorTutorialDelay = 0.7f;

		private const float _scrollPosThreshold = 0.2f;

		private const float _tutorialDelta = 160f;

		private const string _statisticPlace = "room";
		
		/// <summary>
		/// Replaces the scroller content with the given messages and wires each one's press to the
		/// translator dropdown; the fake chat view is initialized and shown only in the offline
		/// room.
		/// </summary>
		public void Initialize(List<ChatMessageData> messages)
		{
			_messagesScroll.Clear();

			if (SingletonMonoBehaviour<OfflineRoomController>.instance.offlineRoomEnabled) _fakeChatView.Initialized();
			_fakeChatView.SetActive(SingletonMonoBehaviour<OfflineRoomController>.instance.offlineRoomEnabled);
			
			foreach (var message in messages)
			{
				message.onMsgPressed = OnForeignMsgPressed;
			}

			_messagesScroll.SetData(messages.Select(x => (IScrollElementData) x).ToList());
		}

		public void RefreshChat()
		{
			_messagesScroll.UpdateClipping();
		}

		public void OnNewChatMessage(ChatMessageData message)
		{
			// Если была возможность скроллинга и скрол в нижней позиции перескакиваем на новое сообщение
			CheckScrollingToNewMessage();

			message.onMsgPressed = OnForeignMsgPressed;

			// Добавляем сообщение вниз тем самым если скрол был в нижней позиции автоматом перескочим на него
			_messagesScroll.AddDataToBottom(message);
		}

		/// <summary>
		/// Flags the message as failed, routes its error press to the error dropdown, then redraws
		/// its widget at the index found by reference in a copy of the scroller data.
		/// </summary>
		public void MarkIncorrectMessage(ChatMessageData messageData)
		{
			_incorrectMessages.Add(messageData);
			var messages = new List<IScrollElementData>(_messagesScroll.data);
			var value = messages.Find(x => x == messageData);
			var index = messages.FindIndex(x => x == messageData);
			
			var data = value as ChatMessageData;
			if (data != null)
			{
				data.isError = true;
				data.onErrorPressed = OnErrorPressed;
				value = data;
			}

			_messagesScroll.SetDataInWidget(index, value);
		}

		/// <summary>
		/// Deletes the failed entry first, then resends its text to the same receivers, so the new
		/// attempt arrives as a fresh message.
		/// </summary>
		public void OnRetryButtonPressed()
		{
			OnDeleteButtonPressed();
			
			var currentMessage = _currentErrorData as ChatMessageData;
			if (currentMessage != null && onSendMessage != null)
			{
				onSendMessage(currentMessage.text, currentMessage.receivers);
			}
		}

		public void OnDeleteButtonPressed()
		{
			HideErrorDropdown();

			// Removing from a copy and calling SetData rebuilds the whole list instead of patching
			// one widget.
			var messages = new List<IScrollElementData>(_messagesScroll.data);
			messages.Remove(_currentErrorData);
			_messagesScroll.SetData(messages);
		}

		public void OnTranslateButtonPressed()
		{
			HideTranslatorDropdown();

			var data = _currentTranslatorData as ChatMessageData;
			if (onForeignMsgClicked != null && data != null)
			{
				onForeignMsgClicked(data.text, data.lang, _statisticPlace);
			}

			if (_tutorial != null) _tutorial.Hide();
		}

		/// <summary>
		/// Resets the current foreign message to unselected and redraws it; OnScrolling and clicks
		/// outside the dropdown also end up here.
		/// </summary>
		public void OnCancelButtonPressed()
		{
			HideTranslatorDropdown();

			var messages = new List<IScrollElementData>(_messagesScroll.data);
			var value = messages.Find(x => x == _currentTranslatorData);
			var index = messages.FindIndex(x => x == _currentTranslatorData);

			var data = value as ChatMessageData;
			if (data != null)
			{
				data.state = ChatTranslatorMessageState.unselected;
				value = data;
			}

			_messagesScroll.SetDataInWidget(index, value);
			
			if (_tutorial != null) _tutorial.Hide();
		}

		public void HideErrorDropdown()
		{
			_errorDropdownAnimator.SetBool("visible", false);
			EnableScrolling();
		}

		private void HideTranslatorDropdown()
		{
			_translatorDropdownAnimator.SetBool("visible", false);
			EnableScrolling();
		}

		public void OnUserGifted(List<ChatGiftMessageData> adminMessages)
		{
			// Если была возможность скроллинга и скрол в нижней позиции перескакиваем на новое сообщение
			CheckScrollingToNewMessage();
			
			// Добавляем сообщение вниз тем самым для того чтобы автоматом перескочить на него, если был скролинг в нижней позиции
			_messagesScroll.AddDataToBottom( adminMessages.Select(x => (IScrollElementData) x).ToList());
		}

		public void OnUserChanceIncreased(ProfileReadOnly user)
		{
			// Если была возможность скроллинга и скрол в нижней позиции перескакиваем на новое сообщение
			CheckScrollingToNewMessage();
			
			// The gender-specific template has {name} replaced by the first name, e.g. the
			// fallback gives "Anna increased chance".
			var str = user.gender == Gender.Male
				? LocalizationData.instance.GetString("increased_chance_male", "{name} increased chance")
				: LocalizationData.instance.GetString("increased_chance_female", "{name} increased chance");

			_messagesScroll.AddDataToBottom(new ChatSystemMessageData
			{
				text = str.Replace("{name}", user.firstName)
			});
		}

		public void OnKOTRCompetitionStarted()
		{
			// Если была возможность скроллинга и скрол в нижней позиции перескакиваем на новое сообщение
			CheckScrollingToNewMessage();
			
			var str = LocalizationData.instance.GetString("unity_kotr_competition_start", "The competition has begun");

			_messagesScroll.AddDataToBottom(new KOTRChatSystemMessageData
			{
				text = str
			});
		}

		public void OnKOTRRoundFinished(Profile profile, int points)
		{
			// Если была возможность скроллинга и скрол в нижней позиции перескакиваем на новое сообщение
			CheckScrollingToNewMessage();

			string str = profile.gender == Gender.Female ? LocalizationData.instance.GetString("unity_kotr_female", "became the queen of the room") 
				: LocalizationData.instance.GetString("unity_kotr_male", "became the king of the room");
			string rewardStr = LocalizationData.instance.GetString("unity_kotr_reward", "reward");
			
			// With fallback strings, a female profile "Anna" and 50 points this yields "Anna
			// became the queen of the room. REWARD 50:heart:".
			_messagesScroll.AddDataToBottom(new KOTRChatSystemMessageData
			{
				text = profile.firstName + " " + str + ". " + rewardStr.ToUpper() + " " + points + ":heart:"
			});
		}

		public void ShowAdsChatMessage()
		{
			// Если была возможность скроллинга и скрол в нижней позиции перескакиваем на новое сообщение
			CheckScrollingToNewMessage();

			_messagesScroll.AddDataToBottom(new AdsMessageData
			{
				text = LocalizationData.instance.GetString("ads_chat", "Get coins for free!")
			});
		}

		public void ShowSVipChatMessage()
		{
			// Если была возможность скроллинга и скрол в нижней позиции перескакиваем на новое сообщение
			CheckScrollingToNewMessage();

			var str = LocalizationData.instance.GetString("unity_super_vip_success", "Players with Diamond status win the league by <b>{percent}% more </b>");
			
			// The configured success percent replaces {percent}, e.g. 30 gives "...by <b>30% more
			// </b>".
			_messagesScroll.AddDataToBottom(new SVipMessageData
			{
				text = str.Replace("{percent}", SingletonMonoBehaviour<GameConfig>.instance.superVipConfig.successPercent.ToString())
			});
		}

		public void ShowActionMessage(string message)
		{
			// Если была возможность скроллинга и скрол в нижней позиции перескакиваем на новое сообщение
			CheckScrollingToNewMessage();
			
			_messagesScroll.AddDataToBottom(new ActionMessageData
			{
				text = message
			});
		}

		public void ShowRoleActionMessage(SpriteRef roleIc, int roleId)
		{
			// Если была возможность скроллинга и скрол в нижней позиции перескакиваем на новое сообщение
			CheckScrollingToNewMessage();

			_messagesScroll.AddDataToBottom(new RoleMessageData
			{
				roleIc = roleIc,
				roleId = roleId
			});
		}

		/// <summary>
		/// Also fires from the input's onEndEdit, so the field is cleared and the receivers reset
		/// at every end of editing, whether or not anything was sent.
		/// </summary>
		public void OnSendPressed()
		{
			// если был введен какой-то текст в поле ввода
			if (onSendMessage != null 
			    && !string.IsNullOrEmpty(_textInput.text)
			    && _textInput.text != _senderPreMessage)
			{
				onSendMessage(_textInput.text, _receiversList.Select(x => x.userId).ToList());
			}

			// очищаем поле ввода текста
			ClearTextInput();
			_receiversList = new List<ProfileReadOnly>();
		}

		public void ClearTextInput()
		{
			_textInput.text = string.Empty;
		}

		/// <summary>
		/// Stores the translation on the current foreign message, marks it translated and redraws
		/// it; if its index is at or past one above bottomVisibleIdx, the scroller brings that
		/// widget into view.
		/// </summary>
		public void SetTranslateText(string translate)
		{
			var messages = new List<IScrollElementData>(_messagesScroll.data);
			var value = messages.Find(x => x == _currentTranslatorData);
			var index = messages.FindIndex(x => x == _currentTranslatorData);

			var data = value as ChatMessageData;
			if (data != null)
			{
				data.state = ChatTranslatorMessageState.translated;
				data.translatedText = translate;
				value = data;
			}

			_messagesScroll.SetDataInWidget(index, value);

			if (index >= _messagesScroll.bottomVisibleIdx - 1)
			{
				_messagesScroll.ScrollToVisibleWidget(value);
			}
		}

		/// <summary>
		/// After 0.7 s, if the translator is enabled and the tutorial flag is unset, it selects the
		/// first visible unselected chat widget whose language differs from the translator
		/// language. The first visible widget qualifies only if it holds the first data item. It
		/// then opens the dropdown on that widget and shows the tutorial there.
		/// </summary>
		public IEnumerator CheckTutorial(Transform placeholder)
		{
			yield return new WaitForSeconds(_translatorTutorialDelay);
			
			if (!SingletonMonoBehaviour<GameConfig>.instance.translatorEnabled 
			    || PlayerPrefs.GetInt(PlayerPrefsKeys.chatTutorialRoomShown, 0) == 1) yield break;

			var msgWidget = _messagesScroll.visibleWidgets.Find(
				x => x.type == "ChatMessage"
			    && ((ChatMessageView) x).lang != SingletonMonoBehaviour<GameConfig>.instance.translatorLang
			    && ((ChatMessageView) x).state == ChatTranslatorMessageState.unselected
			    && (!x.Equals(_messagesScroll.visibleWidgets[0]) || ((ChatMessageView) x).data.Equals(_messagesScroll.data[0]))) as ChatMessageView;
			
			if (msgWidget != null)
			{
				msgWidget.state = ChatTranslatorMessageState.selected;
				OnForeignMsgPressed(msgWidget.backRect, msgWidget.data);
				
				// The tutorial's close callback restores this saved viewport position and clears
				// _isChatTutorial, undoing any _lowSide shift.
				var pos = new Vector2(_messagesScrollRect.viewport.anchoredPosition.x, _messagesScrollRect.viewport.anchoredPosition.y);
				
				_tutorial = Instantiate(_tutorialPrefab, placeholder);
				_isChatTutorial = true;
				_tutorial.Show(msgWidget.backRect.gameObject, () =>
				{
					_isChatTutorial = false;
					_messagesScrollRect.viewport.anchoredPosition = pos;
				});

				if (_lowSide)
				{
					_messagesScrollRect.viewport.anchoredPosition = new Vector2(pos.x, pos.y + _tutorialDelta);
				}
				
				// The flag is written only after a tutorial was actually shown, so a run with no
				// eligible message tries again later.
				PlayerPrefs.SetInt(PlayerPrefsKeys.chatTutorialRoomShown, 1);
				Statistic.Send(LogKeys.translatorTutorialOpen, msgWidget.lang, _statisticPlace, SingletonMonoBehaviour<GameConfig>.instance.translatorLang);
			}
		}

		private void Awake()
		{
			_rectTransform = transform as RectTransform;

			// InputField raises onEndEdit on submit and on losing focus, and both paths send.
			_textInput.onEndEdit.AddListener((x) => OnSendPressed());
			_messagesScrollRect.onValueChanged.AddListener(OnScrolling);
			_canvas = GetComponent<Canvas>();

			_errorDropdownAnimator = _errorDropdown.GetComponent<Animator>();
			_translatorDropdownAnimator = _translatorDropdown.GetComponent<Animator>();
		}

		/// <summary>
		/// The scene layout's offsets are taken as the collapsed baseline for all later expand and
		/// padding interpolation.
		/// </summary>
		private void Start()
		{
			_collapsedOffsetMaxValue = _rectTransform.offsetMax.y;
			_messagesViewCollapsedTopPadding = (_messagesScrollRect.transform as RectTransform).offsetMax.y;
		}

		private void OnScrolling(Vector2 pos)
		{
			// Closes open dropdowns unless the tutorial is showing or the normalized position is
			// more than 0.2 away from the one saved when the dropdown opened.
			if(Mathf.Abs(_scrollPos - pos.y) > _scrollPosThreshold || _isChatTutorial) return;
			
			if (_errorDropdownAnimator.GetBool("visible"))
			{
				HideErrorDropdown();
			}

			if (_translatorDropdownAnimator.GetBool("visible"))
			{
				OnCancelButtonPressed();
			}
		}

		private void Update()
		{
			// A mouse press outside the open translator dropdown cancels it, except during the
			// tutorial.
			if (!_isChatTutorial && _translatorDropdownAnimator.GetBool("visible") && Input.GetMouseButtonDown(0) && _translatorDropdown.MouseOutsideRect())
			{
				OnCancelButtonPressed();
			}
			
			UpdateExpanding();
			UpdateScrollLastMessage();
		}

		private void EnableScrolling()
		{
			_scrollingEnable = true;
		}

		private void DisableScrolling()
		{
			_scrollingEnable = false;
			_scrollPos = _messagesScrollRect.verticalNormalizedPosition;
		}

		private void OnErrorPressed(RectTransform rect, IScrollElementData errorData)
		{
			_currentErrorData = errorData;
			
			SetDropdownLocation(rect, _errorDropdown);
			
			_errorDropdownAnimator.SetBool("visible", true);
		}

		/// <summary>
		/// When a different message is pressed, the previously selected visible widget goes back to
		/// unselected so only one looks selected; then the dropdown moves to the new target.
		/// </summary>
		private void OnForeignMsgPressed(RectTransform rect, IScrollElementData translatorData)
		{
			if (_currentTranslatorData != translatorData)
			{
				var widgetLast = _messagesScroll.visibleWidgets.Find(
					x => x.type == "ChatMessage"
				    && ((ChatMessageView) x).data == _currentTranslatorData
				    && ((ChatMessageView) x).state == ChatTranslatorMessageState.selected) as ChatMessageView;
				
				if (widgetLast != null)
				{
					widgetLast.state = ChatTranslatorMessageState.unselected;
				}
			}
			
			_currentTranslatorData = translatorData;
			
			SetDropdownLocation(rect, _translatorDropdown);
			
			_translatorDropdownAnimator.SetBool("visible", true);
			
			var data = _currentTranslatorData as ChatMessageData;
			if (data != null && !_isChatTutorial)
			{
				Statistic.Send(LogKeys.translatorOpen, data.lang, _statisticPlace, SingletonMonoBehaviour<GameConfig>.instance.translatorLang);
			}
		}
		
		/// <summary>
		/// The dropdown is reparented to the message rect. If the target's y relative to the
		/// viewport is under half the viewport height, the dropdown sits 10 units up and _lowSide
		/// is set. Otherwise it sits below by target height plus the height of _errorDropdown plus
		/// 10, e.g. 60 + 80 + 10 gives -150.
		/// </summary>
		private void SetDropdownLocation(RectTransform rectTarget, RectTransform rectDropdown)
		{
			rectDropdown.SetParent(rectTarget);
			
			float y;
			if (rectTarget.GetRelativeRect(_messagesScrollRect.viewport).y < _messagesScrollRect.viewport.rect.height / 2)
			{
				y = _dropdownShift;
				_lowSide = true;
			}
			else
			{
				y = -rectTarget.sizeDelta.y - _errorDropdown.sizeDelta.y - _dropdownShift;
				_lowSide = false;
			}

			rectDropdown.localPosition = new Vector2(0, y);
			
			// Saves the scroll position and blocks auto-scroll for as long as the dropdown is
			// open.
			DisableScrolling();
		}

		private void CheckScrollingToNewMessage()
		{
			if (!_scrollingEnable)
			{
				return;
			}

			// Content within 20 units of its zero position counts as at the newest end: y = -5
			// starts the scroll, while y = -50 means the user scrolled away and is left alone.
			if (_messagesScrollRect.content.anchoredPosition.y > -20)
			{
				_scrollingToLastMessage = true;
			}
		}
		
		/// <summary>
		/// Eases offsetMax.y each frame toward 0 or the collapsed value, clamped to that range,
		/// until within 0.01. With collapsed -400, coef 10 and deltaTime 0.016 the factor is 0.16,
		/// so -400 becomes -336 on the first frame.
		/// </summary>
		private void UpdateExpanding()
		{
			if (_expandDragging)
			{
				return;
			}
			
			var finalPosition = _expanded ? 0.0f : _collapsedOffsetMaxValue;

			if (Mathf.Abs(_rectTransform.offsetMax.y - finalPosition) > 0.01f)
			{
				var step = Time.deltaTime * _expandingSpeedCoef;
				
				var value = Mathf.Clamp(Mathf.Lerp(_rectTransform.offsetMax.y, finalPosition, step), _collapsedOffsetMaxValue, 0.0f);
				
				_rectTransform.offsetMax = new Vector2(_rectTransform.offsetMax.x, value);
				_gameFieldClipRect.offsetMin = new Vector2(_gameFieldClipRect.offsetMin.x, value);

				UpdateCloseButton();
				UpdateMessagesScrollPadding();
			}
		}

		private void UpdateScrollLastMessage()
		{
			if (!_scrollingToLastMessage)
			{
				return;
			}

			var content = _messagesScrollRect.content;
			var finalPosition = 0f;
			
			// Same framerate-scaled easing, e.g. y = -18 with factor 0.16 becomes about -15.1.
			content.anchoredPosition = Vector2.Lerp(content.anchoredPosition, Vector2.up * finalPosition, Time.deltaTime * _scrollToLastMessageCoef);

			if (Mathf.Abs(content.anchoredPosition.y - finalPosition) < 1f)
			{
				_scrollingToLastMessage = false;
			}
		}
		
		private void UpdateCloseButton()
		{
			// Fraction of the way open: with collapsed -400, offset -200 gives 200/401 ≈ 0.5 and 0
			// gives ≈ 0.998. The panel only takes input above 0.9, i.e. offset above about -39.
			_headPanel.alpha = Mathf.Clamp01((_rectTransform.offsetMax.y - _collapsedOffsetMaxValue) / (1f - _collapsedOffsetMaxValue));
			_headPanel.interactable = _headPanel.alpha > 0.9f;
			_headPanel.blocksRaycasts = _headPanel.alpha > 0.9f;
		}

		private void UpdateMessagesScrollPadding()
		{
			var rectTransform = _messagesScrollRect.transform as RectTransform;
			// Same open fraction as UpdateCloseButton, used to blend between collapsed and
			// expanded top padding.
			var a = Mathf.Clamp01((_rectTransform.offsetMax.y - _collapsedOffsetMaxValue) / (1f - _collapsedOffsetMaxValue));
			var y = Mathf.Lerp(_messagesViewCollapsedTopPadding, _messagesViewExpandedTopPadding, a);
			rectTransform.offsetMax = new Vector2(rectTransform.offsetMax.x, y);
		}

		/// <summary>
		/// Switches the canvas between sorting layer "Popups" order 10 when expanded and "Chat"
		/// order 0 when collapsed.
		/// </summary>
		private void CheckExpandedLayer()
		{
			if (_expanded)
			{
				_canvas.sortingLayerName = "Popups";
				_canvas.sortingOrder = 10;
			}
			else
			{
				_canvas.sortingLayerName = "Chat";
				_canvas.sortingOrder = 0;
			}
		}

		// Pointer Down
		public void OnExpandButtonPressed()
		{
			// In the offline room the chat never expands, either by tap or by drag.
			if (SingletonMonoBehaviour<OfflineRoomController>.instance.offlineRoomEnabled) return;
			
			if(onChatExpanded != null) onChatExpanded();
			_expanded = true;
			CheckExpandedLayer();
		}

		// Button Click
		public void OnCollapseButtonPressed()
		{
			Statistic.Send(LogKeys.roomHideChatClick);
			_expanded = false;
			CheckExpandedLayer();
		}

		// Drag Begin
		public void OnExpandBeginDrag(PointerEventData eventData)
		{
			if (SingletonMonoBehaviour<OfflineRoomController>.instance.offlineRoomEnabled) return;
			
			// Здесь не ошибка, вместо ширины используем высоту, так как Screen и UI rectTransform развернуты
			var parentRect = transform.parent as RectTransform;
			var parentHeight = parentRect.rect.height;
			// Converts pointer y from screen pixels to parent-rect units: y 540 on a 1080-pixel
			// screen with parent height 1600 gives 800.
			var movedPosition = (eventData.position.y / Screen.height) * parentHeight;
			
			_expandDragging = true;
			_expandDragBeginTime = Time.time;
			_expandDragBeginPos = movedPosition;
		}
		
		// Drag Change
		public void OnExpandDrag(PointerEventData eventData)
		{
			if (SingletonMonoBehaviour<OfflineRoomController>.instance.offlineRoomEnabled) return;
			
			// Здесь не ошибка, вместо ширины используем высоту, так как Screen и UI rectTransform развернуты
			var parentRect = transform.parent as RectTransform;
			var parentHeight = parentRect.rect.height;
			var movedPosition = (eventData.position.y / Screen.height) * parentHeight;
			
			// The finger's distance below the parent's top becomes the offset, floored at the
			// collapsed value: 800 - 1600 = -800 becomes -400 when collapsed is -400.
			var y = Mathf.Max(movedPosition - parentHeight, _collapsedOffsetMaxValue);
			
			_rectTransform.offsetMax = new Vector2(_rectTransform.offsetMax.x, y);
			_gameFieldClipRect.offsetMin = new Vector2(_gameFieldClipRect.offsetMin.x, y);

			UpdateCloseButton();
			UpdateMessagesScrollPadding();
		}

		// Drag End / Drag Drop
		public void OnExpandEndDrag(PointerEventData eventData)
		{
			if (SingletonMonoBehaviour<OfflineRoomController>.instance.offlineRoomEnabled) return;
			
			// Здесь не ошибка, вместо ширины используем высоту, так как Screen и UI rectTransform развернуты
			var parentRect = transform.parent as RectTransform;
			var parentHeight = parentRect.rect.height;
			var movedPosition = (eventData.position.y / Screen.height) * parentHeight;

			// Expands on a fast swipe (under 0.6 s and more than 20 units up) or when released
			// past half the collapsed offset: with collapsed -400, a release at -150 is above -200
			// and expands.
			var swipeFastEnough = (Time.time - _expandDragBeginTime) < _expandSwipeMaxTime;
			var swipeDistanceEnough = (movedPosition - _expandDragBeginPos) > _expandSwipeMinOffset;
			
			var hasReachChatCenter = _rectTransform.offsetMax.y > _collapsedOffsetMaxValue * 0.5f;

			_expanded = (swipeFastEnough && swipeDistanceEnough) || hasReachChatCenter;
			CheckExpandedLayer();
			
			// Clearing the flag hands control back to UpdateExpanding, which finishes the motion
			// toward the chosen state.
			_expandDragging = false;

			if (onChatExpanded != null && _expanded)
			{
				onChatExpanded();
			}
		}

		/// <summary>
		/// Appends the receiver and rewrites the input with all names, e.g. "Anna, Ivan, "; adding
		/// the same profile twice lists it twice. The text is kept as the prefix that alone is
		/// never sent, and the input is focused.
		/// </summary>
		public void AddTargetPlayerText(ProfileReadOnly receiver)
		{
			_receiversList.Add(receiver);
			
			var str = string.Empty;
			foreach (var player in _receiversList)
			{
				str += player.firstName + ", ";
			}

			_textInput.text = str;
			_senderPreMessage = str;
			
			_textInput.ForceLabelUpdate();
			_textInput.ActivateInputField();
		}
	}
}
