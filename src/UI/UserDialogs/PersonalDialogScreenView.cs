/*
 * Renders the one-to-one chat and forwards user actions to its PersonalDialogScreen view model.
 * Message lists from the model become scroller entries, with a date header inserted wherever the
 * day changes, and are set, prepended or appended on the vertical scroller. Tapping an incoming
 * message opens a translator dropdown, and tapping a failed outgoing message opens an error
 * dropdown. Both dropdowns are parented to the tapped bubble and closed by their buttons or by
 * scrolling; the translator dropdown also closes on a click outside it. Update drives a smooth
 * scroll to the newest message, and CheckTutorial shows a one-time translator hint.
 */
using System;
using System.Collections.Generic;
using Kiss.Config;
using Kiss.Dialogs;
using Kiss.Stats;
using Kiss.Statistics;
using Kiss.Utils;
using UnityEngine.UI;
using Kiss.Player;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.UserDialogs
{
    public class PersonalDialogScreenView : SpinnerLoadingScreen<PersonalDialogScreen>
    {
        [SerializeField] private VerticalScroller _verticalScroller;
        [SerializeField] private InputFieldEx _inputFieldMessage;
        [SerializeField] private ColorChanger _sendIcon;
        [Header("Header objects")]
        [SerializeField] private PlayerAvatar _avatar;
        [SerializeField] private Text _name;
        [SerializeField] private Text _status;
        [SerializeField] private Animator _dialogDropdownAnimator;
        [SerializeField] private GameObject _blockUserBtnObj;
        [SerializeField] private GameObject _unblockUserBtnObj;
        [SerializeField] private GameObject _dialogStub;
        [SerializeField] private ColorChanger _moreButtonImage;
        [SerializeField] private VerticalScrollbar _scrollbar;

        [SerializeField] private RectTransform _errorDropdown;
        [SerializeField] private RectTransform _translatorDropdown;

        [SerializeField] private TranslatorTutorial _tutorialPrefab;
        [SerializeField] private ScrollRect _messagesScrollRect;
        /// <summary>
        /// Rate factor for the autoscroll lerp in UpdateScrollLastMessage; larger values reach
        /// position 0 faster.
        /// </summary>
        [SerializeField] private float _scrollToLastMessageCoef = 10f;

        private Coroutine swapColorCoroutine;
        /// <summary>
        /// Day-month string of the last converted message. ConvertMessagesWithDate compares against
        /// it, so a header is added only when the day changes, also across separate calls.
        /// </summary>
        private string crossdate = string.Empty;
        private List<IScrollElementData> _incorrectMessages = new List<IScrollElementData>();

        ShortProfileReadOnly _baseProfile;
        /// <summary>
        /// Set when a new message arrives while the content is near position 0; Update then lerps
        /// toward 0 until within 1 unit.
        /// </summary>
        bool _scrollingToLastMessage;

        /// <summary>
        /// ScrollRect taken from the vertical scroller in Awake, used for content and viewport
        /// positions.
        /// </summary>
        private ScrollRect _scrollRect;
        /// <summary>
        /// Entry whose error dropdown was last opened; Retry and Delete act on it.
        /// </summary>
        private IScrollElementData _currentErrorData;
        /// <summary>
        /// Entry whose translator dropdown was last opened; Translate, Cancel and SetTranslateText
        /// act on it.
        /// </summary>
        private IScrollElementData _currentTranslatorData;

        private Animator _errorDropdownAnimator;
        private Animator _translatorDropdownAnimator;
        /// <summary>
        /// Gap between a bubble and its dropdown.
        /// </summary>
        private const float _dropdownShift = 10f;

        private RectTransform _rectTransform;
        private TranslatorTutorial _tutorial;
        /// <summary>
        /// Normalized scroll position recorded when a dropdown opens, compared in OnScrolling.
        /// </summary>
        private float _scrollPos;
        private const float _scrollPosThreshold = 0.2f;
        /// <summary>
        /// Upward viewport shift applied during the hint when the dropdown was placed on the low
        /// side.
        /// </summary>
        private const float _tutorialDelta = 160f;
        /// <summary>
        /// True while the translator hint is open. It stops outside-click and scroll closing, and
        /// the translatorOpen statistic for taps made during the hint.
        /// </summary>
        private bool _isChatTutorial;
        /// <summary>
        /// Set by SetDropdownLocation when the dropdown got the positive offset from its bubble.
        /// </summary>
        private bool _lowSide;

        private const string _statisticPlace = "private";

        public void SetMessages(List<Message> messages)
        {
            var data = ConvertMessagesWithDate(messages);
            _verticalScroller.SetData(data);
        }

        /// <summary>
        /// Older messages go on top. crossdate is cleared so the batch starts with its own header,
        /// then restored to the bottom date so later appended messages still compare against the
        /// newest day. Example: the view ends on day B and the older batch spans days A, A, B;
        /// headers A and B are inserted, and crossdate is B again afterwards.
        /// </summary>
        public void AddUploadedMessages(List<Message> messages)
        {
            string bottomDate = crossdate;
            crossdate = string.Empty;
            var data = ConvertMessagesWithDate(messages);
            crossdate = bottomDate;
            _verticalScroller.AddDataToTop(data);
        }

        public List<IScrollElementData> AddNewMessage(List<Message> messages)
        {
            // Checked before the entries are added, so the decision reflects where the user was
            // scrolled.
            CheckScrollingToNewMessage();

            var data = ConvertMessagesWithDate(messages);
            _verticalScroller.AddDataToBottom(data);
            // Returned so the caller can later flag the sent entry as failed.
            return data;
        }

        public void OnProfileInitialize(object profile)
        {
            if (profile is ShortProfileReadOnly)
            {
                var baseProfile = profile as ShortProfileReadOnly;
                _baseProfile = baseProfile;

                // Blacklisted users get a reset avatar instead of their photo.
                if (PlayerStats.readOnly.blackList != null
                && PlayerStats.readOnly.blackList.IsPlayerInBlackList(baseProfile.userId))
                {
                    _avatar.Reset();
                }
                else
                {
                    _avatar.LoadAvatar(baseProfile.photo);
                }

                int age = baseProfile.age;

                // Age is appended only when positive: age 25 gives the first name followed by ",
                // 25", and age 0 shows the first name alone.
                _name.text = (baseProfile.firstName + (age > 0 ? ", " + age: string.Empty));
                _status.text = baseProfile.isOnline
                    ? LocalizationData.instance.GetString("online", "Online")
                    : LocalizationData.instance.GetString("offline", "Offline");
            }
        }

        public void OnBackButtonPressed()
        {
            _viewModel.Back();
        }

        public void OnMoreButtonPressed()
        {
            // The animator's visible bool is what decides whether the settings dropdown counts as
            // open.
            if (_dialogDropdownAnimator.GetBool("visible"))
            {
                HideSettingsDrodown();
            }
            else
            {
                ShowSettingsDropdown();
            }
        }

        public void OnProfileButtonPressed()
        {
            _viewModel.OpenProfile(_baseProfile);
        }

        public void HideSettingsDrodown()
        {
            _dialogDropdownAnimator.SetBool("visible", false);
            _moreButtonImage.ShowStartColor();
        }

        public void ShowSettingsDropdown()
        {
            _dialogDropdownAnimator.SetBool("visible", true);
            _moreButtonImage.ShowEndColor();
        }

        public void OnSendMessageButtonPressed()
        {
            // Empty input sends nothing, and the field is cleared in both cases. This is also
            // reached from onEndEdit, wired in Awake.
            if (_inputFieldMessage.text != string.Empty)
            {
                StartCoroutine(_viewModel.SendMessageInDialog(_inputFieldMessage.text));
            }
            _inputFieldMessage.text = string.Empty;
        }

        public void OnClearStoryButtonPressed()
        {
            StartCoroutine(_viewModel.ClearStory());
        }

        public void OnBlacklistAddButtonPressed()
        {
            _viewModel.AddInBlacklist();
        }

        public void OnBlacklistRemoveButtonPressed()
        {
            _viewModel.RemoveFromBlacklist();
        }

        public void ShowBlockUserBtn()
        {
            _blockUserBtnObj.SetActive(true);
            _unblockUserBtnObj.SetActive(false);
        }

        public void ShowUnblockUserBtn()
        {
            _blockUserBtnObj.SetActive(false);
            _unblockUserBtnObj.SetActive(true);
        }

        public void OnComplainButtonPressed()
        {
            _viewModel.OpenComplainForm(_baseProfile);
        }

        public void ClearScroller()
        {
            _verticalScroller.Clear();
        }

        public void ResetBar()
        {
            _scrollbar.ResetBar();
        }

        public void ShowDialogsStub()
        {
            _dialogStub.SetActive(true);
        }

        public void HideDialogsStub()
        {
            _dialogStub.SetActive(false);
        }

        /// <summary>
        /// Flags a sent entry as failed. The entry is found by reference in a copy of the scroller
        /// data, and only a PersonalDialogMyMessageData gets isError plus the tap callback that
        /// opens the error dropdown. SetDataInWidget then redraws that index.
        /// </summary>
        public void MarkIncorrectMessage(IScrollElementData messageData)
        {
            _incorrectMessages.Add(messageData);

            List<IScrollElementData> data = new List<IScrollElementData>(_verticalScroller.data);
            IScrollElementData markedData = data.Find(x => x == messageData);
            int dataIndex = data.FindIndex(x => x == messageData);

            var dataWithError = markedData as PersonalDialogMyMessageData;
            if (dataWithError != null)
            {
                dataWithError.isError = true;
                dataWithError.onErrorPressed = OnErrorPressed;
                markedData = dataWithError;
            }

            _verticalScroller.SetDataInWidget(dataIndex, markedData);
        }

        /// <summary>
        /// Removes the failed entry first, then resends its text; SendMessageInDialog adds a fresh
        /// entry, so the message is not shown twice.
        /// </summary>
        public void OnRetryButtonPressed()
        {
            OnDeleteButtonPressed();
            var errorData = _currentErrorData as PersonalDialogMyMessageData;
            if (errorData != null)
            {
                StartCoroutine(_viewModel.SendMessageInDialog(errorData.message));
            }
        }

        /// <summary>
        /// The failed entry is removed from a copy of the data, which is then set back as a whole.
        /// </summary>
        public void OnDeleteButtonPressed()
        {
            HideErrorDropdown();
            List<IScrollElementData> data = new List<IScrollElementData>(_verticalScroller.data);
            data.Remove(_currentErrorData);
            _verticalScroller.SetData(data);
        }

        public void HideErrorDropdown()
        {
            _errorDropdownAnimator.SetBool("visible", false);
        }

        /// <summary>
        /// Skipped when the translator is disabled or PlayerPrefs already records the hint as
        /// shown.
        /// </summary>
        public void CheckTutorial()
        {
            if (!SingletonMonoBehaviour<GameConfig>.instance.translatorEnabled
                || PlayerPrefs.GetInt(PlayerPrefsKeys.chatTutorialPersonalShown, 0) == 1)
            {
                return;
            }

            //старт подсказки по переводчику
            var msgWidget = _verticalScroller.visibleWidgets.Find(x => x.type == "YourPersonalDialogMessage"
            && (x as PersonalDialogYourMessageWidget).lang != SingletonMonoBehaviour<GameConfig>.instance.translatorLang
            && (x as PersonalDialogYourMessageWidget).state == ChatTranslatorMessageState.unselected
            && (!x.Equals(_verticalScroller.visibleWidgets[0]) || (x as PersonalDialogYourMessageWidget).data.Equals(_verticalScroller.data[0]))) as PersonalDialogYourMessageWidget;

            // The hint targets the first visible incoming widget whose language differs from the
            // player's translator language and which is unselected. The first visible widget
            // qualifies only when it holds the first data entry. The message is then selected and
            // its translator dropdown opened as if tapped.
            if (msgWidget != null)
            {
                msgWidget.state = ChatTranslatorMessageState.selected;
                OnForeignMsgPressed(msgWidget.backRect, msgWidget.data);
                // Saved before any shift, so closing the hint restores this viewport position.
                var pos = new Vector2(_scrollRect.viewport.anchoredPosition.x, _scrollRect.viewport.anchoredPosition.y);
                _tutorial = Instantiate(_tutorialPrefab, transform);
                // Set after the dropdown opened, so the translatorOpen statistic is still sent for
                // this message; the close callback clears the flag and puts the viewport back.
                _isChatTutorial = true;
                _tutorial.Show(msgWidget.backRect.gameObject, () =>
                {
                    _isChatTutorial = false;
                    _scrollRect.viewport.anchoredPosition = pos;
                });
                // On the low side the viewport is moved up by _tutorialDelta, 160 units.
                if (_lowSide)
                {
                    _scrollRect.viewport.anchoredPosition = new Vector2(pos.x, pos.y + _tutorialDelta);
                }
                // Recorded only when a suitable message was found; otherwise the check runs again
                // on the next showing.
                PlayerPrefs.SetInt(PlayerPrefsKeys.chatTutorialPersonalShown, 1);
                Statistic.Send(LogKeys.translatorTutorialOpen, msgWidget.lang, _statisticPlace, SingletonMonoBehaviour<GameConfig>.instance.translatorLang);
            }
        }

        /// <summary>
        /// Sends the selected incoming message for translation. The result returns through the view
        /// model into SetTranslateText, or into OnCancelButtonPressed on error. Any open hint is
        /// closed.
        /// </summary>
        public void OnTranslateButtonPressed()
        {
            HideTranslatorDropdown();

            var translateData = _currentTranslatorData as PersonalDialogYourMessageData;
            if (translateData != null)
            {
                SendMsgToTranslator(translateData.message, translateData.lang, _statisticPlace);
            }

            if (_tutorial != null)
            {
                _tutorial.Hide();
            }
        }

        /// <summary>
        /// Closes the translator dropdown and returns the selected entry to unselected, redrawing
        /// its widget. This is also the path for translation errors, outside clicks and scrolling.
        /// </summary>
        public void OnCancelButtonPressed()
        {
            HideTranslatorDropdown();
            List<IScrollElementData> data = new List<IScrollElementData>(_verticalScroller.data);
            IScrollElementData markedData = data.Find(x => x == _currentTranslatorData);
            int dataIndex = data.FindIndex(x => x == _currentTranslatorData);

            var dataWithError = markedData as PersonalDialogYourMessageData;
            if (dataWithError != null)
            {
                dataWithError.state = ChatTranslatorMessageState.unselected;
                markedData = dataWithError;
            }

            _verticalScroller.SetDataInWidget(dataIndex, markedData);

            if (_tutorial != null)
            {
                _tutorial.Hide();
            }
        }

        /// <summary>
        /// Stores the translation on the entry whose translator dropdown was last opened and marks
        /// it translated.
        /// </summary>
        public void SetTranslateText(string translate)
        {
            List<IScrollElementData> data = new List<IScrollElementData>(_verticalScroller.data);
            IScrollElementData markedData = data.Find(x => x == _currentTranslatorData);
            int dataIndex = data.FindIndex(x => x == _currentTranslatorData);

            var dataWithError = markedData as PersonalDialogYourMessageData;
            if (dataWithError != null)
            {
                dataWithError.state = ChatTranslatorMessageState.translated;
                dataWithError.translatedText = translate;
                markedData = dataWithError;
            }

            _verticalScroller.SetDataInWidget(dataIndex, markedData);

            // When the entry is at or below the bottom visible index, the scroller moves to show
            // it.
            if (dataIndex >= _verticalScroller.bottomVisibleIdx)
            {
                _verticalScroller.ScrollToVisibleWidget(markedData);
            }
        }

        private void OnErrorPressed(RectTransform rect, IScrollElementData errorData)
        {
            _currentErrorData = errorData;
            SetDropdownLocation(rect, _errorDropdown);
            _errorDropdownAnimator.SetBool("visible", true);
        }

        /// <summary>
        /// When a different message is opened, the visible widget of the previous selection is
        /// deselected if it still shows as selected, so one bubble stays selected.
        /// </summary>
        private void OnForeignMsgPressed(RectTransform rect, IScrollElementData translatorData)
        {
            if (_currentTranslatorData != translatorData)
            {
                var msgWidget = _verticalScroller.visibleWidgets.Find(x => x.type == "YourPersonalDialogMessage"
                && (x as PersonalDialogYourMessageWidget).data == _currentTranslatorData
                && (x as PersonalDialogYourMessageWidget).state == ChatTranslatorMessageState.selected) as PersonalDialogYourMessageWidget;
                if (msgWidget != null)
                {
                    msgWidget.state = ChatTranslatorMessageState.unselected;
                }
            }

            _currentTranslatorData = translatorData;
            SetDropdownLocation(rect, _translatorDropdown);
            _translatorDropdownAnimator.SetBool("visible", true);

            var data = _currentTranslatorData as PersonalDialogYourMessageData;
            // Not sent for taps while the hint is open.
            if (data != null && !_isChatTutorial)
            {
                Statistic.Send(LogKeys.translatorOpen, data.lang, _statisticPlace, SingletonMonoBehaviour<GameConfig>.instance.translatorLang);
            }
        }

        /// <summary>
        /// Attaches the dropdown to the tapped bubble and picks the side by where the bubble sits
        /// in the viewport. When its relative y is under half the viewport height, the offset is
        /// target height + 10 and _lowSide is set; otherwise it is minus (dropdown height + 10).
        /// Example: an 80-unit bubble on the low side gives y = 90. The scroll position is then
        /// recorded.
        /// </summary>
        private void SetDropdownLocation(RectTransform rectTarget, RectTransform rectDropdown)
        {
            rectDropdown.SetParent(rectTarget);
            float y;
            if (Extensions.GetRelativeRect(rectTarget, _messagesScrollRect.viewport).y < _messagesScrollRect.viewport.rect.height / 2)
            {
                y = rectTarget.sizeDelta.y + _dropdownShift;
                _lowSide = true;
            }
            else
            {
                y = -rectDropdown.sizeDelta.y - _dropdownShift;
                _lowSide = false;
            }
            rectDropdown.localPosition = new Vector2(0, y);
            DisableScrolling();
        }

        /// <summary>
        /// Dropdowns close only when the new normalized position is within 0.2 of the one recorded
        /// when they opened. Example: with 0.5 recorded, a move to 0.6 closes them, while a jump to
        /// 0.8 returns early. Nothing closes while the hint is shown.
        /// </summary>
        private void OnScrolling(Vector2 pos)
        {
            if (Mathf.Abs(_scrollPos - pos.y) > _scrollPosThreshold
                || _isChatTutorial)
            {
                return;
            }

            if (_errorDropdownAnimator.GetBool("visible"))
            {
                HideErrorDropdown();
            }

            if (_translatorDropdownAnimator.GetBool("visible"))
            {
                OnCancelButtonPressed();
            }
        }

        private void EnableScrolling()
        {
        }

        private void DisableScrolling()
        {
            _scrollPos = _messagesScrollRect.verticalNormalizedPosition;
        }

        private void HideTranslatorDropdown()
        {
            _translatorDropdownAnimator.SetBool("visible", false);
            EnableScrolling();
        }

        /// <summary>
        /// direction true means an incoming message, which becomes a tappable entry carrying its
        /// language for translation; false becomes one of the player's own entries.
        /// </summary>
        private IScrollElementData ConvertMessage(Message message)
        {
            PersonalDialogMessageData data;

            if (message.direction)
            {
                data = new PersonalDialogYourMessageData()
                {
                    onMsgPressed = OnForeignMsgPressed,
                    lang = message.lang
                };
                
            }
            else
            {
                data = new PersonalDialogMyMessageData();
            }

            data.message = message.msg;
            data.time = message.time;
            return data;
        }

        private void SendMsgToTranslator(string msg, string lang, string place)
        {
            _viewModel.SendMsgToTranslator(msg, lang, place);
        }

        /// <summary>
        /// Example: messages from days A, A, B with crossdate empty give header A, message,
        /// message, header B, message, and leave crossdate at B.
        /// </summary>
        List<IScrollElementData> ConvertMessagesWithDate(List<Message> messages)
        {
            List<IScrollElementData> result = new List<IScrollElementData>();

            foreach (Message msg in messages)
            {
                string msgDate = msg.time.ConvertDateToFormat(Extensions.DateFormats.dayMonth);

                if (crossdate != msgDate)
                {
                    crossdate = msgDate;
                    CrossDateData date = new CrossDateData();
                    date.msgDate = msgDate;
                    result.Add(date);
                }

                result.Add(ConvertMessage(msg));
            }

            return result;
        }

        /// <summary>
        /// An anchored y above -20 arms the autoscroll; lower values leave the view where the user
        /// put it.
        /// </summary>
        private void CheckScrollingToNewMessage()
        {
            if (_scrollRect.content.anchoredPosition.y > -20f)
            {
                _scrollingToLastMessage = true;
            }
        }

        /// <summary>
        /// Each frame moves the content a fraction deltaTime × coefficient of the way to 0. For
        /// example, 0.016 s × 10 covers 16% of the remaining gap per frame. It stops once within 1
        /// unit.
        /// </summary>
        private void UpdateScrollLastMessage()
        {
            if (!_scrollingToLastMessage)
            {
                return;
            }

            RectTransform _contentRect = _scrollRect.content;

            const float contentAnchoredPosNormalValue = 0f;

            _contentRect.anchoredPosition = Vector2.Lerp(_contentRect.anchoredPosition, Vector2.up * contentAnchoredPosNormalValue, Time.deltaTime * _scrollToLastMessageCoef);
            if (Mathf.Abs(_contentRect.anchoredPosition.y - contentAnchoredPosNormalValue) < 1f)
            {
                _scrollingToLastMessage = false;
            }
        }

        /// <summary>
        /// A left click outside the open translator dropdown cancels it, except while the hint is
        /// shown.
        /// </summary>
        void Update()
        {
            if (!_isChatTutorial
                && _translatorDropdownAnimator.GetBool("visible")
                && Input.GetMouseButtonDown(0)
                && Extensions.MouseOutsideRect(_translatorDropdown))
            {
                OnCancelButtonPressed();
            }
            UpdateScrollLastMessage();
        }

        private void InputMessageChanged(string msg)
        {
            if (msg.Length == 0)
            {
                _sendIcon.ShowStartColor();
            }
            else
            {
                _sendIcon.ShowEndColor();
            }
        }

        /// <summary>
        /// The view model ignores this request if an older-page load is already running.
        /// </summary>
        protected void OnScrollerTopReached()
        {
            _viewModel.LoadAdditionMessages();
        }

        /// <summary>
        /// Wires scroller, input and scroll events once. The animators and ScrollRect cached here
        /// are used by most other methods, so those rely on Awake having run.
        /// </summary>
        protected void Awake()
        {
            _verticalScroller.onTopReached += OnScrollerTopReached;
            _inputFieldMessage.onValueChanged.AddListener(InputMessageChanged);
            _messagesScrollRect.onValueChanged.AddListener(OnScrolling);
            _scrollRect = _verticalScroller.GetComponent<ScrollRect>();
            _errorDropdownAnimator = _errorDropdown.GetComponent<Animator>();
            _translatorDropdownAnimator = _translatorDropdown.GetComponent<Animator>();
            // Ending an edit sends the text the same way as the send button.
            _inputFieldMessage.onEndEdit.AddListener(x => OnSendMessageButtonPressed());
        }
    }
}
