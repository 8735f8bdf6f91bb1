/*
 * Runs the clan chat panel. It fills a VerticalScroller with MessageBody items, sends typed text
 * through onMessageSendClicked, and anchors two dropdowns to a message: one to retry or delete a
 * failed own message, one to translate a foreign message. The message being acted on stays in
 * _currentErrorData or _currentTranslatorData until a dropdown button answers, and
 * SetTranslateText relies on the translator field still pointing at the requested message. Opening
 * a dropdown pauses auto-scrolling; otherwise each new message eases the content back to the
 * newest message frame by frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections.Generic;
using Kiss.Player;
using Kiss.Clans;
using Kiss.Config;
using Kiss.Utils;

namespace Kiss.UI.Common
{
    public class ClanChatView : Utils.ValidateMonoBehaviour
    {
        [Header("Controls")]
        [SerializeField] private InputField _textInput;
        [SerializeField] private VerticalScroller _messagesScroll;
        [SerializeField] private Button _sendButton;
        [SerializeField] private GameObject _noMessageMock;
        [SerializeField] private RectTransform _errorDropdown;
        [SerializeField] private RectTransform _translatorDropdown;
        [SerializeField] private TranslatorTutorial _tutorialPrefab;
        [SerializeField] private ScrollRect _messagesScrollRect;
        [Header("Options")]
        [SerializeField] private float _scrollToLastMessageCoef = 10f;//default speed when scrolling to message
        public Action<ShortProfileReadOnly> onElementClicked;
        public Action<string> onMessageSendClicked;
        public Action<string,string,string> onForeignMsgClicked;

        /// <summary>
        /// A content y above -20 counts as already being at the newest messages, so an incoming
        /// message triggers auto-scroll.
        /// </summary>
        private const float _scrollLastMessageThreshold = 20f;
        /// <summary>
        /// Cleared while a dropdown is open so that new messages don't start auto-scroll.
        /// </summary>
        private bool _scrollingEnable = true;
        private bool _scrollingToLastMessage = false;

        private IScrollElementData _currentErrorData;
        private IScrollElementData _currentTranslatorData;
        private Animator _errorDropdownAnimator;
        private Animator _translatorDropdownAnimator;
        private const float _dropdownShift = 10f;
        private TranslatorTutorial _tutorial;
        /// <summary>
        /// Normalized vertical position recorded when a dropdown opened; OnScrolling compares the
        /// current position against it using _scrollPosThreshold.
        /// </summary>
        private float _scrollPos;
        private const float _scrollPosThreshold = 0.2f;
        /// <summary>
        /// Upward viewport shift applied during the tutorial when the dropdown got the positive
        /// offset; the saved position is restored when the tutorial closes.
        /// </summary>
        private const float _tutorialDelta = 160f;
        private bool _isChatTutorial = false;
        /// <summary>
        /// Set by SetDropdownLocation: true when the target's relative y was below half the
        /// viewport height and the dropdown got the positive offset.
        /// </summary>
        private bool _lowSide = false;
        private const string _statisticPlace = "clan";

        public void Initialize(List<MessageBody> messages)
        {
            _textInput.text = string.Empty;
            gameObject.SetActive(true);
            _messagesScroll.Clear();
            // Null or empty input shows the placeholder instead of a list; the scroller was
            // cleared above in both cases.
            if (messages == null || messages.Count == 0)
            {
                _noMessageMock.SetActive(true);
            }
            else
            {
                _noMessageMock.SetActive(false);
                foreach (MessageBody item in messages)
                {
                    // Each message gets the translator callback, so tapping its widget opens the
                    // dropdown here.
                    item.onMsgPressed = OnForeignMsgPressed;
                }
                _messagesScroll.SetData(messages.Select(x => (IScrollElementData)x).ToList());
            }

            // Listeners are removed first so that calling Initialize again doesn't send each
            // message twice; ending an edit in the field sends, just as the button does.
            _textInput.onEndEdit.RemoveAllListeners();
            _sendButton.onClick.RemoveAllListeners();
            _textInput.onEndEdit.AddListener((string x) => MessageSendClicked());
            _sendButton.onClick.AddListener(MessageSendClicked);
        }

        public void Initialize()
        {
            gameObject.SetActive(false);
        }

        public void AddNewChatMessages(MessageBody message)
        {
            _noMessageMock.SetActive(false);

            // Checked before the message is added, while the content position still reflects where
            // the user was.
            CheckScrollingToNewMessage();
            message.onMsgPressed = OnForeignMsgPressed;
            _messagesScroll.AddDataToBottom(message);
        }

        public void CheckTutorial(Transform placeholder)
        {
            if (!GameConfig.instance.translatorEnabled || PlayerPrefs.GetInt(PlayerPrefsKeys.chatTutorialClansShown, 0) == 1)
                return;
            // Finds a visible foreign-language message that is unselected; the topmost visible
            // widget is skipped unless it holds the first data item.
            var widget = _messagesScroll.visibleWidgets.Find(x => x.type == "ClanChatMessage" && (x as ClanChatMessageView).lang != GameConfig.instance.translatorLang && (x as ClanChatMessageView).state == ChatTranslatorMessageState.unselected &&
                (!x.Equals(_messagesScroll.visibleWidgets[0]) || (x as ClanChatMessageView).data.Equals(_messagesScroll.data[0]))) as ClanChatMessageView;
            if (widget != null)
            {
                widget.state = ChatTranslatorMessageState.selected;
                OnForeignMsgPressed(widget.backRect, widget.data);
                // Saved so that the tutorial's close callback can undo the shift applied below.
                var pos = new Vector2(_messagesScrollRect.viewport.anchoredPosition.x,_messagesScrollRect.viewport.anchoredPosition.y);
                _tutorial = Instantiate(_tutorialPrefab, placeholder);
                _isChatTutorial = true;
                _tutorial.Show(widget.backRect.gameObject, delegate ()
                {
                    _isChatTutorial = false;
                    _messagesScrollRect.viewport.anchoredPosition = pos;
                });
                if (_lowSide)
                    _messagesScrollRect.viewport.anchoredPosition = new Vector2(pos.x, pos.y + _tutorialDelta);
                // Marked as shown right after opening, so the tutorial appears only once per
                // PlayerPrefs store.
                PlayerPrefs.SetInt(PlayerPrefsKeys.chatTutorialClansShown, 1);
                Statistic.Send(Kiss.Statistics.LogKeys.translatorTutorialOpen, widget.lang, _statisticPlace, GameConfig.instance.translatorLang);
            }
        }

        public void MarkIncorrectMessage(MessageBody message)
        {
            var list = new List<IScrollElementData>(_messagesScroll.data);
            // The message is matched by reference, so it must be the instance the scroller holds;
            // the error flag and callback are set on it, and SetDataInWidget redraws that row.
            var newData = list.Find(x => x == message);
            var index = list.FindIndex(x => x == message);
            var newMessageBody = newData as MessageBody;
            if (newMessageBody != null)
            {
                newMessageBody.isError = true;
                newMessageBody.onErrorPressed = OnErrorPressed;
                newData = newMessageBody;
            }
            _messagesScroll.SetDataInWidget(index, newData);
        }

        public void OnRetryButtonPressed()
        {
            // Removes the failed message first, passing true so that the empty placeholder isn't
            // shown before the resend; the text is then read from the removed data and sent again.
            OnDeleteButtonPressed(true);
            var messageData = _currentErrorData as MessageBody;
            if (messageData != null && onMessageSendClicked != null)
                onMessageSendClicked(messageData.text);
        }

        public void OnDeleteButtonPressed(bool toRetry = false)
        {
            HideErrorDropdown();
            // The list is rebuilt from a copy without the failed message and fed back through
            // SetData.
            var list = new List<IScrollElementData>(_messagesScroll.data);
            list.Remove(_currentErrorData);
            if (_messagesScroll.data.Count == 0 && !toRetry)
            {
                _noMessageMock.SetActive(true);
            }
            else
            {
                _noMessageMock.SetActive(false);
                _messagesScroll.SetData(list);
            }

        }

        public void OnTranslateButtonPressed()
        {
            HideTranslatorDropdown();
            var messageData = _currentTranslatorData as MessageBody;
            // The request carries the text, its language and the place tag; the answer comes back
            // through SetTranslateText, which looks up _currentTranslatorData.
            if (onForeignMsgClicked != null && messageData != null)
                onForeignMsgClicked(messageData.text, messageData.lang, _statisticPlace);
            if (_tutorial != null)
                _tutorial.Hide();
        }

        public void OnCancelButtonPressed()
        {
            HideTranslatorDropdown();
            var list = new List<IScrollElementData>(_messagesScroll.data);
            var newData = list.Find(x => x == _currentTranslatorData);
            var index = list.FindIndex(x => x == _currentTranslatorData);
            var newMessageBody = newData as MessageBody;
            if (newMessageBody != null)
            {
                // Returning the message to unselected restores its widget background and makes it
                // tappable again.
                newMessageBody.state = ChatTranslatorMessageState.unselected;
                newData = newMessageBody;
            }
            _messagesScroll.SetDataInWidget(index, newData);
            if (_tutorial != null)
                _tutorial.Hide();
        }
        public void HideErrorDropdown()
        {
            _errorDropdownAnimator.SetBool("visible", false);
            EnableScrolling();
        }

        public void AddReciverToMessage(Profile profile)
        {
            string curText = _textInput.text;
            string playerN = profile.GetNameWithAge() + ", ";
            // The name-with-age prefix is added only once; if it already appears anywhere in the
            // text, nothing changes.
            if (curText.Contains(playerN)) return;
           
            _textInput.text = playerN + curText;
        }

        public void SetTranslateText(string translate)
        {
            var list = new List<IScrollElementData>(_messagesScroll.data);
            var newData = list.Find(x => x == _currentTranslatorData);
            var index = list.FindIndex(x => x == _currentTranslatorData);
            var newMessageBody = newData as MessageBody;
            if (newMessageBody != null)
            {
                newMessageBody.state = ChatTranslatorMessageState.translated;
                newMessageBody.translatedText = translate;
                newData = newMessageBody;
            }
            _messagesScroll.SetDataInWidget(index, newData);
            // Rows at or past one before the bottom visible index are scrolled to after
            // translation; with bottomVisibleIdx 10, that means index 9 and up.
            if (index >= _messagesScroll.bottomVisibleIdx - 1)
                _messagesScroll.ScrollToVisibleWidget(newData);
        }

        private void HideTranslatorDropdown()
        {
            _translatorDropdownAnimator.SetBool("visible", false);
            EnableScrolling();
        }

        private void Awake()
        {
            _errorDropdownAnimator = _errorDropdown.GetComponent<Animator>();
            _translatorDropdownAnimator = _translatorDropdown.GetComponent<Animator>();
            _messagesScrollRect.onValueChanged.AddListener(OnScrolling);
        }

        private void Start()
        {
            // Subscribed in Start and removed in OnDestroy so the handler doesn't outlive the
            // view.
            _messagesScroll.onElementClicked += OnElementClicked;
        }

        private void OnDestroy()
        {
            _messagesScroll.onElementClicked -= OnElementClicked;
        }

        private void Update()
        {
            // A click outside the translator dropdown counts as Cancel, except while the tutorial
            // is running.
            if (!_isChatTutorial && _translatorDropdownAnimator.GetBool("visible") && Input.GetMouseButtonDown(0) && Extensions.MouseOutsideRect(_translatorDropdown))
            {
                OnCancelButtonPressed();
            }
            UpdateScrollLastMessage();
        }
        private void OnScrolling(Vector2 pos)
        {
            // Dropdowns close only while the normalized position stays within 0.2 of the position
            // recorded when they opened; during the tutorial nothing closes.
            if (Mathf.Abs(_scrollPos - pos.y) > _scrollPosThreshold || _isChatTutorial)
                return;
            if (_errorDropdownAnimator.GetBool("visible"))
                HideErrorDropdown();
            if (_translatorDropdownAnimator.GetBool("visible"))
                OnCancelButtonPressed();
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

        private void OnForeignMsgPressed(RectTransform rect, IScrollElementData translatorData)
        {
            if (_currentTranslatorData != translatorData)
            {
                // Before switching to another message, the previously selected visible widget goes
                // back to unselected; widgets already out of view are not found here.
                var widget = _messagesScroll.visibleWidgets.Find(x => x.type == "ClanChatMessage" && (x as ClanChatMessageView).data == _currentTranslatorData && (x as ClanChatMessageView).state == ChatTranslatorMessageState.selected) as ClanChatMessageView;
                if (widget != null)
                    widget.state = ChatTranslatorMessageState.unselected;
            }
            _currentTranslatorData = translatorData;
            SetDropdownLocation(rect, _translatorDropdown);
            _translatorDropdownAnimator.SetBool("visible", true);
            var messageData = _currentTranslatorData as MessageBody;
            // Opens triggered by the tutorial are not logged as regular translator opens.
            if (messageData != null && !_isChatTutorial)
                Statistic.Send(Kiss.Statistics.LogKeys.translatorOpen, messageData.lang, _statisticPlace, GameConfig.instance.translatorLang);
        }

        private void SetDropdownLocation(RectTransform rectTarget, RectTransform rectDropdown)
        {
            // Reparenting to the message makes the dropdown follow that row as the list scrolls.
            rectDropdown.SetParent(rectTarget);
            float newPosY;
            if (rectTarget.GetRelativeRect(_messagesScrollRect.viewport).y < (_messagesScrollRect.viewport.rect.height / 2))
            {
                newPosY = _dropdownShift;
                _lowSide = true;
            }
            else
            {
                // Otherwise the dropdown goes below the message, offset by the message height, the
                // error dropdown's height and the shift: a 60-high message with a 120-high error
                // dropdown gives -190.
                newPosY = -rectTarget.sizeDelta.y - _errorDropdown.sizeDelta.y - _dropdownShift;
                _lowSide = false;
            }
            rectDropdown.localPosition = new Vector2(0, newPosY);
            // Records the scroll position and pauses auto-scroll for as long as the dropdown is
            // open.
            DisableScrolling();
        }

        private void MessageSendClicked()
        {
            // Only spaces are trimmed; text that is empty after trimming is not sent, and the
            // field is cleared only after a send.
            string text = _textInput.text.Trim(' ');
            if (string.IsNullOrEmpty(text))
                return;
            onMessageSendClicked(text);
            _textInput.text = string.Empty;
        }

        private void OnElementClicked(IScrollElementData data)
        {
            var messageBody = data as MessageBody;
            if (messageBody != null)
                onElementClicked(messageBody.user.readOnly);
        }

        private void CheckScrollingToNewMessage()
        {
            if (!_scrollingEnable)
                return;
            // Auto-scroll starts only when content y is within 20 units of the rest position 0 and
            // no dropdown is open.
            if (_messagesScroll.scrollRect.content.anchoredPosition.y > -_scrollLastMessageThreshold)
            {
                _scrollingToLastMessage = true;
            }
        }

        private void UpdateScrollLastMessage()
        {
            if (!_scrollingToLastMessage)
                return;
            var content = _messagesScroll.scrollRect.content;
            float delta = 0;
            // Each frame moves the content toward (0, 0) by deltaTime times the coefficient; at 60
            // fps with 10, that is about a sixth of the remaining distance, and it stops once y is
            // within 1 unit.
            content.anchoredPosition = Vector2.Lerp(content.anchoredPosition, Vector2.up * delta, Time.deltaTime * _scrollToLastMessageCoef);
            if (Mathf.Abs(content.anchoredPosition.y - delta) < 1)
                _scrollingToLastMessage = false;
        }
    }
}
