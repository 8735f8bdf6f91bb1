/*
 * Draws the game room and keeps it in step with the server. Room events arrive through
 * IRoomEventsDelegate and update the player slots, bottle, answer places, timers, chat and HUD
 * buttons, reading the shared RoomState.readOnly and PlayerStats.readOnly. User taps go the other
 * way, to _viewModel. A round runs OnRoundStarted, OnRoundSpinBottle, OnRoundSpinEnd,
 * OnRoundAnsweringEnd, then OnRoundFinished, and ShowCurrentState replays the current phase for
 * someone who joins late. The EnterRoom coroutine plays room-change animations using the
 * _roomChanging and _firstRoomEnter flags. OnShow subscribes to controller events and OnHide
 * removes the same set; the ProcessTutorial coroutines drive the tutorial and wait on WaitCallback
 * gates.
 */
using Kiss.Advertisement;
using Kiss.Config;
using Kiss.Player;
using Kiss.Room;
using Kiss.Sales;
using Kiss.Statistics;
using Kiss.Stats;
using Kiss.UI.Common;
using Kiss.UI.Dialogs;
using Kiss.UI.Dialogs.MagicBoxes;
using Kiss.Utils;
using Mellemex.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Gift = Kiss.Config.Gift;

namespace Kiss.UI.Room
{
    /// <summary>
    /// Room view.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class RoomScreenView : AScreenView<RoomScreen>, IRoomEventsDelegate
    {
        #region Events

        /// <summary>
        /// Starts as an empty lambda, so raising it with no subscribers does not throw;
        /// OnKingOfTheRoomTimerPressed raises it.
        /// </summary>
        public event Action HelpButtonPressed = () => { };

        #endregion

        #region Fields inspector

        [SerializeField]
        private RectTransform _playersContainer;

        /// <summary>
        /// Seats in server order: a slot's index equals the position number the server sends, and
        /// OnUserEnter, OnUserExit, OnUserKick and the spinner lookups index this list directly
        /// with that number.
        /// </summary>
        [SerializeField]
        private List<PlayerSlot> _playerSlots;

        /// <summary>
        /// Awake hands it this view; SpinBottle rotates it toward the target's position, and
        /// ResetRound and HideCenterRoom reset it.
        /// </summary>
        [SerializeField]
        private Bottle _bottle;

        /// <summary>
        /// The spinning player's slot moves here during answering; the place then shows that
        /// player's yes or no and the kissing animation.
        /// </summary>
        [SerializeField]
        private PlayerAnswerPlace _answerSpinnedPlace;

        /// <summary>
        /// Same role as _answerSpinnedPlace, for the player the bottle points at.
        /// </summary>
        [SerializeField]
        private PlayerAnswerPlace _answerSpinnedToPlace;

        /// <summary>
        /// Shown between rounds (after OnRoundFinished, in End or Unknown state, while changing
        /// room); every round-phase handler hides it again.
        /// </summary>
        [SerializeField]
        private WaitingIcon _waitingIcon;

        [SerializeField]
        private RoundTimer _roundTimer;

        /// <summary>
        /// Awake wires its onIncreasePressed to OnIncrementChancePressed; Show takes the next price
        /// count, and a second argument of true is used when that price is in coins.
        /// </summary>
        [SerializeField]
        private IncreaseChanceButton _increaseChanceButton;

        /// <summary>
        /// MovePlayersToAnswers moves this zone's anchored position: y 0 when the local player is
        /// in the pair, y -24 otherwise. Its Animator's "visible" flag is turned on in EnterRoom
        /// and off in HideCenterRoom.
        /// </summary>
        [SerializeField]
        private RectTransform _answerPlayersZone;

        [SerializeField]
        private AnswerButtons _answerButtons;

        /// <summary>
        /// Context menu for a tapped slot; Awake subscribes to all of its action events, and the
        /// tutorial switches it into profile or gift mode.
        /// </summary>
        [SerializeField]
        private SelectedUserHUD _userSelectedSlotView;

        [SerializeField]
        private RoomChatView _chatView;

        [SerializeField]
        private FieldGiftAnimator _giftAnimations;

        [SerializeField]
        private ChangeRoomDropdown _changeRoomDropdown;

		[SerializeField]
		private HardExitDropdown _hardExitDrop;

        [SerializeField]
        private RoomPopups _popups;

        [SerializeField]
        private RoomTutorialPanel _tutorial;

        [SerializeField]
        private TopPanel _topPanel;

        /// <summary>
        /// Shared popup, used both by the automatic free-gift hint loop and by hints opened from
        /// the action panel.
        /// </summary>
        [SerializeField]
        private PopupWithText _hint;

		/// <summary>
		/// While the view is shown, and only if the offers block is enabled, this is handed to
		/// OffersController; OnHide clears it with null.
		/// </summary>
		[SerializeField]
		private RectTransform _offerBlockTargetRT;

        [Header("HUD")]

        [SerializeField]
        private Counter _tasksCounter;

        /// <summary>
        /// Passed to the view model when the tasks list is opened.
        /// </summary>
        [SerializeField]
        private Canvas _tasksButtonCanvas;

        /// <summary>
        /// Made interactable only while a video ad is loaded; see UpdateAdsButton.
        /// </summary>
        [SerializeField]
        private Button _adsButton;

        [SerializeField]
        private Timer _magicKissTimer;

        [SerializeField]
        private Counter _albumsCounter;

        [SerializeField]
        private Timer _albumsTimer;

        /// <summary>
        /// Optional in the scene; UpdateAlbumsButton checks it for null before toggling it.
        /// </summary>
        [SerializeField]
        private GameObject _albumsSticker;

        [SerializeField]
        private Counter _messagesCounter;

        [SerializeField]
        private LobbyButtonComplex _actionLeagueButton;

		[SerializeField]
		private RoomButtonPanel _buttonPanel;

        [SerializeField]
        private RemoteRawImage _magicboxButtonIcon;

        /// <summary>
        /// Its parent object is activated only when the first magic box pack has a discount.
        /// </summary>
        [SerializeField]
        private Text _magicboxSaleTxt;

		[SerializeField]
		private Timer _offersBlockTimer;

        [SerializeField]
        private Timer _kingOfTheRoomTimer;

        /// <summary>
        /// Threshold in seconds: once the king-of-the-room countdown has this many seconds or fewer
        /// left, its text switches to _kingOfTheRoomBlinkingColor.
        /// </summary>
        [SerializeField]
        private int _kingOfTheRoomBlinkingDuration;

        [SerializeField]
        private Color _kingOfTheRoomBlinkingColor;

        [SerializeField]
        private Color _kingOfTheRoomDefaultColor;

        [SerializeField]
        private Text _kingOfTheRoomTimerText;

        #endregion // Fields

        #region Properties
        /// <summary>
        /// Turns on the Debug.Log calls in OnRoundSpinBottle, ResetRound and MovePlayersToAnswers.
        /// </summary>
        public bool verboseLogging = false;

        public List<PlayerSlot> playerSlots { get { return _playerSlots; } }
        public RectTransform playersContainer { get { return _playersContainer; } }
        public RoomChatView chatView { get { return _chatView; } }
        public RoomPopups popups { get { return _popups; } }
        public ChangeRoomDropdown changeRoomDropdown { get { return _changeRoomDropdown; } }
        public HardExitDropdown hardExitDrop { get { return _hardExitDrop; } }
        public SelectedUserHUD selectedUserHUD { get { return _userSelectedSlotView; } }
        /// <summary>
        /// Set in EnterRoom from the room-enter event. The timeout fields are combined with
        /// roundState.timeOffset to get the time left, and OnRoundStarted and OnRoundSpinBottle sum
        /// them to get exit-lock durations.
        /// </summary>
        public int timeoutChance { get; private set; } // Сколько времени осталось до шанса пригласить
        public int timeoutSpinning { get; private set; } // Сколько времени осталось до того как бутылка остановится
        public int timeoutAnswer { get; private set; } // Сколько осталось времени проголосовать
        public int timeoutAfterAnswer { get; private set; } // Сколько осталось времени показывать результат голосования
        /// <summary>
        /// Setting false also puts the game field canvas back on the "GameField" layer and pulls
        /// the tutorial panel back; setting true only stores the flag.
        /// </summary>
        public bool isTutorial {
            get { return _isTutorial; }
            set
            {
                _isTutorial = value;
                if (!value)
                {
                    _tutorial.gameFieldCanvas.sortingLayerName = "GameField";
                    _tutorial.PullBack();
                }
            }
        }

        #endregion // Properties

        #region Unity lifecycle

        /// <summary>
        /// Debug only
        /// </summary>
        [ContextMenu("Test effects")]
        private void Test()
        {
            // Runs the view model's effect coroutine on this component; it is reached from the
            // inspector context menu.
            StartCoroutine(_viewModel.TestEffect());
        }
		/// <summary>
		/// Резетит все стафф добавленный во время обучения
		/// Будем вызывать при входе в комнату и при показе самой комнаты
		/// </summary>
		public void ResetTutorialStuff()
		{
			// Puts the sorting layer back and pulls the tutorial panel back, then strips the
			// per-slot Canvas and GraphicRaycaster that tutorial steps 5 and 6 add to lift slots
			// above the shadow.
			_tutorial.gameFieldCanvas.sortingLayerName = "GameField";
			_tutorial.PullBack();

			foreach (var playerSlot in _playerSlots)
			{
				// The raycaster is removed before the Canvas because a GraphicRaycaster depends on
				// a Canvas on the same object.
				var graphicRaycast = playerSlot.gameObject.GetComponent<GraphicRaycaster>();
				if (graphicRaycast != null)
				{
					GameObject.Destroy(graphicRaycast);
				}

				var canvas = playerSlot.gameObject.GetComponent<Canvas>();
				if (canvas != null)
				{
					GameObject.Destroy(canvas);
				}
			}
		}
		public void OnTutorialSettingsPressed()
		{
			// The tutorial statistic is sent before the view model navigates away.
			Statistic.SendTutorial("profile_edit_button_clicked");
			_viewModel.GoToTutorialSettings();
		}


		public void OnTutorialAuthPressed()
		{
			_viewModel.OpenAuthDialog();
		}

        #endregion // Unity lifecycle

        #region Tutorial

        public IEnumerator ProcessTutorial1Step()
        {
            // While locked, OnSlotPressed and OnProfilePressed ignore taps, so the tutorial
            // WaitCallbacks cannot be released early.
            _isTutorialSlotsLocked = true;

            _tutorial.gameFieldCanvas.sortingLayerName = "GameField";

            // A new WaitCallback is made for each step; its Continue is given to the Next button,
            // and the coroutine stays suspended on it until that button is pressed.
            var nextPressedSync = new WaitCallback();

            _tutorial.Setup(
                1,
                LocalizationData.instance.GetString("tutorial_step_1_caption", "Your turn"),
                LocalizationData.instance.GetString("tutorial_step_1_description", "Your turn"),
                LocalizationData.instance.GetString("tutorial_step_1_button_caption", "Next"),
                nextPressedSync.Continue
                );

            _tutorial.nextButtonHand.SetActive(true);
            // The pointing hand is activated, then animated in through its Animator's "Visible"
            // flag; after the wait the flag is cleared again.
            _tutorial.nextButtonHand.GetComponentInChildren<Animator>().SetBool("Visible", true);

            _waitingIcon.isVisible = false;

            // ResetRound runs before UpdateSelectedUser, so leftover chances, answers and bottle
            // rotation are cleared before the spinner's slot is highlighted.
            ResetRound();
            UpdateSelectedUser();

            yield return nextPressedSync;

            _tutorial.nextButtonHand.GetComponentInChildren<Animator>().SetBool("Visible", false);
        }

        /// <summary>
        /// Step 2 has no button. It spins the bottle, waits out the spin, moves the pair to their
        /// answer places and points at the yes button, then ends; the answer itself is handled by
        /// step 3.
        /// </summary>
        public IEnumerator ProcessTutorial2Step()
        {
            _isTutorialSlotsLocked = true;

            _waitingIcon.isVisible = false;
            _tutorial.Setup(
                2,
                LocalizationData.instance.GetString("tutorial_step_2_caption", "Kiss"),
                LocalizationData.instance.GetString("tutorial_step_2_description", "Kiss"),
                null,
                null
                );

            _roundTimer.Hide();

            CheckShowChanceButton();
            HideChanceTimer();

            SpinBottle();
            // The wait uses the full timeoutSpinning, while SpinBottle rotates over the time left
            // after timeOffset.
            yield return new WaitForSeconds(timeoutSpinning);

            MovePlayersToAnswers();
            _roundTimer.Hide();

            // Moves the game field canvas to the "BelowTutorialShadow" layer; step 3 sets it back
            // to "GameField".
            _tutorial.gameFieldCanvas.sortingLayerName = "BelowTutorialShadow";

            yield return new WaitForSeconds(1);

            _tutorial.yesAnswerButtonHand.SetActive(true);
            _tutorial.yesAnswerButtonHand.GetComponentInChildren<Animator>().SetBool("Visible", true);
        }

        /// <summary>
        /// Step 3 shows both answers, plays the kiss when the spinner answered yes, waits for Next,
        /// then sends players back and restores the layer before a two-second pause.
        /// </summary>
        public IEnumerator ProcessTutorial3Step()
        {
            _tutorial.yesAnswerButtonHand.GetComponentInChildren<Animator>().SetBool("Visible", false);

            _isTutorialSlotsLocked = true;
            _waitingIcon.isVisible = false;

            // The spinner's place shows the stored answer, or Yes when there is no spinner; the
            // target's place always shows Yes.
            _answerSpinnedPlace.PlayerAnswered(RoomState.readOnly.spinningPlayer != null ? RoomState.readOnly.spinningPlayer.answer : PlayerAnswer.Yes);
            _answerSpinnedToPlace.PlayerAnswered(PlayerAnswer.Yes);

            _answerButtons.Hide();
            _roundTimer.HideTimeout();

            if (RoomState.readOnly.spinningPlayer != null &&
                RoomState.readOnly.spinnedToPlayer != null &&
                RoomState.readOnly.spinningPlayer.answer == PlayerAnswer.Yes)
            {
                PlayKissingAnimation();
            }

            var nextPressedSync = new WaitCallback();

            _tutorial.Setup(
                3,
                LocalizationData.instance.GetString("tutorial_step_3_caption", "First kiss"),
                LocalizationData.instance.GetString("tutorial_step_3_description", "Kiss"),
                LocalizationData.instance.GetString("tutorial_step_3_button_caption", "Next"),
                nextPressedSync.Continue
                );

            _tutorial.nextButtonHand.SetActive(true);
            _tutorial.nextButtonHand.GetComponentInChildren<Animator>().SetBool("Visible", true);

            yield return nextPressedSync;

            _tutorial.nextButtonHand.GetComponentInChildren<Animator>().SetBool("Visible", false);

            MovePlayersToPlaces();
            _roundTimer.Hide();

            _tutorial.gameFieldCanvas.sortingLayerName = "GameField";

            yield return new WaitForSeconds(2);
        }

        /// <summary>
        /// Step 4, part 1: the spinner is shown waiting, the chance timer runs, and the
        /// increase-chance button is shown with price 0 in coins mode. The coroutine ends at once
        /// via yield break.
        /// </summary>
        public IEnumerator ProcessTutorial4_1Step()
        {
			_isTutorialSlotsLocked = true;
			_waitingIcon.isVisible = false;

			_tutorial.Setup(
				4,
                LocalizationData.instance.GetString("tutorial_step_4_caption", "Next player turn"),
                LocalizationData.instance.GetString("tutorial_step_4_description", string.Empty),
				null,
				null
				);

            _tutorial.increaseChanceButtonHand.SetActive(true);
            _tutorial.increaseChanceButtonHand.GetComponentInChildren<Animator>().SetBool("Visible", true);

            ResetRound();
			UpdateSelectedUser();

            SetTimerChanceWaiting();
            // A price of 0 with the coins flag, as in the Coins branch of CheckShowChanceButton.
            _increaseChanceButton.Show(0, true);

            _roundTimer.Hide();

            yield break;
        }

        /// <summary>
        /// Step 4, part 2: waits for the server round to reach the answering phase, then spins and
        /// moves the pair as in step 2.
        /// </summary>
        public IEnumerator ProcessTutorial4_2Step()
        {
            _isTutorialSlotsLocked = true;
            _waitingIcon.isVisible = false;

            _tutorial.increaseChanceButtonHand.GetComponentInChildren<Animator>().SetBool("Visible", false);
            HideChanceTimer();

            // Polls once per frame. The < comparison relies on RoundStateEnum declaring the
            // earlier phases with lower values than WaitingAnswers.
            while (RoomState.readOnly.roundState.roundState < RoundStateEnum.WaitingAnswers)
            {
                yield return new WaitForEndOfFrame();
            }

            SpinBottle();
            yield return new WaitForSeconds(timeoutSpinning);

            MovePlayersToAnswers();
            _roundTimer.Hide();

            _tutorial.gameFieldCanvas.sortingLayerName = "BelowTutorialShadow";

            _isTutorialSlotsLocked = true;
            _waitingIcon.isVisible = false;
        }

        /// <summary>
        /// Step 4, part 3. The spinner's place shows Yes, and the target's place shows the answer
        /// read from spinningPlayer, or Yes when there is no spinner. That answer also picks the
        /// statistic key, which is sent with the target's photo.x100 URL.
        /// </summary>
        public IEnumerator ProcessTutorial4_3Step()
        {
            var answer = RoomState.readOnly.spinningPlayer != null ? RoomState.readOnly.spinningPlayer.answer : PlayerAnswer.Yes;
            var avatar = RoomState.readOnly.spinnedToPlayer != null ? RoomState.readOnly.spinnedToPlayer.profile.photo.x100 : string.Empty;

            _answerSpinnedPlace.PlayerAnswered(PlayerAnswer.Yes);
            _answerSpinnedToPlace.PlayerAnswered(answer);

            if (answer == PlayerAnswer.Yes)
            {
                Statistic.SendTutorialPhoto("step_4_yes_button_clicked", avatar);
            }
            else
            {
                Statistic.SendTutorialPhoto("step_4_no_button_clicked", avatar);
            }

            _answerButtons.Hide();
            _roundTimer.HideTimeout();

            if (RoomState.readOnly.spinningPlayer != null &&
                RoomState.readOnly.spinnedToPlayer != null &&
                RoomState.readOnly.spinnedToPlayer.answer == PlayerAnswer.Yes)
            {
                PlayKissingAnimation();
            }

            // Results stay visible for timeoutAfterAnswer seconds before players return to their
            // seats.
            yield return new WaitForSeconds(timeoutAfterAnswer);

            MovePlayersToPlaces();
            _tutorial.gameFieldCanvas.sortingLayerName = "GameField";

            yield return new WaitForSeconds(2);
        }

        /// <summary>
        /// Step 5 lifts the local slot above the shadow and waits for any slot tap. It then
        /// switches the context menu to profile mode, waits for the profile button, and finally
        /// removes the temporary Canvas from the local slot.
        /// </summary>
        public IEnumerator ProcessTutorial5Step()
		{
			// Unlocked here so that the slot tap reaches _tutorialProfileSlotPressedSync through
			// OnSlotPressed.
			_isTutorialSlotsLocked = false;
			_waitingIcon.isVisible = false;

            _tutorial.Setup(
                5,
                LocalizationData.instance.GetString("tutorial_step_5_1_caption", "Profile"),
                LocalizationData.instance.GetString("tutorial_step_5_1_description", "Press slot")
                );

            if (_mySlot != null)
            {
                // A Canvas with overrideSorting lets this one slot use its own sorting layer,
                // separate from the rest of the game field.
                var canvas = _mySlot.gameObject.GetComponent<Canvas>();
                
                if (canvas == null)
                {
                    canvas = _mySlot.gameObject.AddComponent<Canvas>();
                }

                canvas.overrideSorting = true;
            	canvas.sortingLayerName = "BelowTutorialShadow";
            }

			var gender = PlayerStats.readOnly.profile != null ? PlayerStats.readOnly.profile.gender : Gender.Male;
            // Waits frame by frame until the first slot holds a player before searching the slots.
            while(_playerSlots == null || _playerSlots.Count == 0 || _playerSlots[0].player == null)
            {
                yield return new WaitForEndOfFrame();
            }

			// Collects slots holding a profile of the other gender; the local gender defaults to
			// Male when there is no profile.
			var otherGenderSlots = _playerSlots.FindAll(x => x.player != null && x.player.profile != null && x.player.profile.gender != gender);
            var otherSlot = otherGenderSlots != null ? otherGenderSlots[UnityEngine.Random.Range(0, otherGenderSlots.Count)] : null;
			if (otherSlot != null)
			{
                _tutorial.profileSlotHand.SetActive(true);
                _tutorial.profileSlotHand.GetComponent<FollowTransform>().followTransform = otherSlot.transform;
                _tutorial.profileSlotHand.GetComponentInChildren<Animator>().SetBool("Visible", true);
			}

            // The same WaitCallback instance is reused by step 6_2, so it is reset before each
            // wait.
            _tutorialProfileSlotPressedSync.Reset();
			yield return _tutorialProfileSlotPressedSync;

            _tutorial.profileSlotHand.GetComponentInChildren<Animator>().SetBool("Visible", false);

            _userSelectedSlotView.SetupTutorialStepProfile();

            _tutorial.Setup(
                5,
                LocalizationData.instance.GetString("tutorial_step_5_2_caption", "Profile"),
				LocalizationData.instance.GetString("tutorial_step_5_2_description", "Press profile")
			);
            // The tutorial panel is brought on top so the profile button hand shows over the
            // context menu.
            _tutorial.BringOnTop();

            _tutorial.profileButtonHand.SetActive(true);
        	_tutorial.profileButtonHand.GetComponent<FollowTransform>().followTransform = _userSelectedSlotView.profileButton.transform;
            _tutorial.profileButtonHand.GetComponentInChildren<Animator>().SetBool("Visible", true);

			_tutorialProfileViewPressedSync.Reset();
			yield return _tutorialProfileViewPressedSync;
            Statistic.SendTutorial("step_5_context_menu_profile_button_clicked");

            _tutorial.profileButtonHand.GetComponentInChildren<Animator>().SetBool("Visible", false);
            _tutorial.PullBack();

            if (_mySlot != null)
            {
                var canvas = _mySlot.gameObject.GetComponent<Canvas>();
                if (canvas != null)
                {
                    GameObject.Destroy(canvas);
                }
            }
		}

		/// <summary>
		/// Step 6, part 1: waits until the given user has a slot, sinks the game field, and gives
		/// both the local slot and that slot their own Canvas on the "GameField" layer. After two
		/// seconds the hand points at the other slot.
		/// </summary>
		public IEnumerator ProcessTutorial6_1Step(ulong userId)
		{
            _isTutorialSlotsLocked = true;
            _waitingIcon.isVisible = false;

            _tutorial.Setup(
				6,
				LocalizationData.instance.GetString("tutorial_step_6_1_caption", "You received a gift!"),
				LocalizationData.instance.GetString("tutorial_step_6_1_description", "You received a gift!")
			);

			PlayerSlot otherSlot = null;
			// Checks once per frame until the user appears; there is no timeout.
			while (true)
			{
				otherSlot = FindPlayerSlot(userId);
                if (otherSlot == null)
                {
                    yield return new WaitForEndOfFrame();
                }
                else
                {
                    break;
                }
			}

			_tutorial.gameFieldCanvas.sortingLayerName = "BelowTutorialShadow";
            
			if (_mySlot != null)
            {
                var canvas = _mySlot.gameObject.GetComponent<Canvas>();
                
                if (canvas == null)
                {
                    canvas = _mySlot.gameObject.AddComponent<Canvas>();
                }

                canvas.overrideSorting = true;
                canvas.sortingLayerName = "GameField";

                // A nested Canvas needs its own GraphicRaycaster for its graphics to receive
                // clicks. Step 6_3 or ResetTutorialStuff removes these components.
                _mySlot.gameObject.AddComponent<GraphicRaycaster>();
            }

            if (otherSlot != null)
            {
                var canvas = otherSlot.gameObject.GetComponent<Canvas>();

                if (canvas == null)
                {
                    canvas = otherSlot.gameObject.AddComponent<Canvas>();
                }

                canvas.overrideSorting = true;
                canvas.sortingLayerName = "GameField";

                otherSlot.gameObject.AddComponent<GraphicRaycaster>();

                yield return new WaitForSeconds(2);

			    _tutorial.profileSlotHand.SetActive(true);
			    _tutorial.profileSlotHand.GetComponent<FollowTransform>().followTransform = otherSlot.transform;
			    _tutorial.profileSlotHand.GetComponentInChildren<Animator>().SetBool("Visible", true);
            }
		}

		/// <summary>
		/// Step 6, part 2: after one second it finds the user's slot, shows the gift arrow at it
		/// and unlocks slots. It waits for a slot tap, then switches the context menu to gift mode
		/// and hides the arrow.
		/// </summary>
		public IEnumerator ProcessTutorial6_2Step(ulong userId)
		{
			_isTutorialSlotsLocked = true;
			_waitingIcon.isVisible = false;

            yield return new WaitForSeconds(1);

			PlayerSlot otherSlot = null;
			while (true)
			{
				otherSlot = FindPlayerSlot(userId);
                if (otherSlot == null)
                {
                    yield return new WaitForEndOfFrame();
                }
                else
                {
                    break;
                }
			}

            // The arrow is given the slot position and the player's first name and gender.
            _tutorial.ShowGiftArrow(otherSlot.slotPosition, otherSlot.player.profile.firstName, otherSlot.player.profile.gender);
			_isTutorialSlotsLocked = false;

            _tutorial.Setup(
				6,
				LocalizationData.instance.GetString("tutorial_step_6_2_caption", "You received a gift!"),
				LocalizationData.instance.GetString("tutorial_step_6_2_description", "Send a gift")
			);

			_tutorialProfileSlotPressedSync.Reset();
			yield return _tutorialProfileSlotPressedSync;

			_tutorial.profileSlotHand.GetComponentInChildren<Animator>().SetBool("Visible", false);

			_userSelectedSlotView.SetupTutorialStepGift();
            _tutorial.HideGiftArrow();
            _tutorial.BringOnTop();
		}

        /// <summary>
        /// Step 6, part 3, after the gift is sent. Step 7's panel shows the receiver's name; after
        /// 1.5 s the menu closes and the last sent gift appears on that slot. It then waits for
        /// Next and removes the temporary canvases.
        /// </summary>
        public IEnumerator ProcessTutorial6_3Step(ulong userId, List<Basic.GiftPack> _sentGifts)
        {
            _isTutorialSlotsLocked = true;
            _waitingIcon.isVisible = false;

            PlayerSlot otherSlot = null;
            while (true)
			{
				otherSlot = FindPlayerSlot(userId);
                if (otherSlot == null)
                {
                    yield return new WaitForEndOfFrame();
                }
                else
                {
                    break;
                }
			}

		    var nextPressedSync = new WaitCallback();

            _tutorial.Setup(
                7,
                LocalizationData.instance.GetString("tutorial_step_7_caption", "You sended gift!"),
                LocalizationData.instance.GetString("tutorial_step_7_description", "{name} received gift").Replace("{name}", otherSlot.player.profile.firstName),
                LocalizationData.instance.GetString("tutorial_step_7_button_caption", "Next"),
                nextPressedSync.Continue
                );

            _tutorial.nextButtonHand.SetActive(true);
            _tutorial.nextButtonHand.GetComponentInChildren<Animator>().SetBool("Visible", true);

            yield return new WaitForSeconds(1.5f);

            _userSelectedSlotView.Hide();

            _tutorial.PullBack();

            // The gift image is set only when gifts were passed in and the slot has an icon with a
            // static gift image.
            if (_sentGifts != null && _sentGifts.Count > 0 && otherSlot != null && otherSlot.icon != null && otherSlot.icon.staticGiftImage != null)
            {
                otherSlot.icon.staticGiftImage.Load(Gift.GetUrl(_sentGifts.Last().giftId));
            }

            yield return nextPressedSync;

            Statistic.SendTutorial("step_7_next_button_clicked");

            _tutorial.nextButtonHand.GetComponentInChildren<Animator>().SetBool("Visible", false);

            _tutorial.gameFieldCanvas.sortingLayerName = "GameField";

            if (_mySlot != null)
            {
                // GraphicRaycaster is destroyed before Canvas, because it depends on the Canvas.
                var graphicRaycast = _mySlot.gameObject.GetComponent<GraphicRaycaster>();
                if (graphicRaycast != null)
                {
                    GameObject.Destroy(graphicRaycast);
                }

                var canvas = _mySlot.gameObject.GetComponent<Canvas>();
                if (canvas != null)
                {
                    GameObject.Destroy(canvas);
                }
            }

            if (otherSlot != null)
            {
                var graphicRaycast = otherSlot.gameObject.GetComponent<GraphicRaycaster>();
                if (graphicRaycast != null)
                {
                    GameObject.Destroy(graphicRaycast);
                }

                var canvas = otherSlot.gameObject.GetComponent<Canvas>();
                if (canvas != null)
                {
                    GameObject.Destroy(canvas);
                }
            }
        }

        /// <summary>
        /// Final step. It waits until the view is active in the hierarchy, shows the completion
        /// info and the reward, and waits for the exit button. Unless the tutorial was broken, it
        /// then starts a normal room change.
        /// </summary>
        public IEnumerator ProcessTutorial7Step(int reward, Action onBreakTutorial)
        {
            while(!gameObject.activeInHierarchy)
            {
                yield return new WaitForEndOfFrame();
            }

			_isTutorialSlotsLocked = true;
			_waitingIcon.isVisible = false;

			// The cast picks the RectTransform overload of Setup.
			_tutorial.Setup((RectTransform)null);

            _userSelectedSlotView.Hide();

			_tutorial.exitButtonHand.SetActive(true);
            _tutorial.exitButtonHand.GetComponentInChildren<Animator>().SetBool("Visible", true);
			_tutorial.completeInfo.SetBool("visible", true);
            _tutorial.reward.text = reward.ToString();        
            var exitPressedSync = new WaitCallback();

            _tutorial.exitButton.gameObject.SetActive(true);
            // Old listeners are cleared first, so a repeated run does not stack exit handlers.
            _tutorial.exitButton.onClick.RemoveAllListeners();

            // Captured by the dialog callbacks and set before Continue, so the value is in place
            // when the coroutine resumes after the yield.
            bool tutorialBroken = false;
            
            // On Google or MobileDevice, the exit button opens the personal data dialog first, and
            // the dialog's continue or break callback releases the wait; elsewhere the button
            // releases it directly.
            if (SingletonMonoBehaviour<Mellemex.Socnet.SocialNetwork>.instance.currentSocnet == Mellemex.Socnet.SocnetType.Google
                || SingletonMonoBehaviour<Mellemex.Socnet.SocialNetwork>.instance.currentSocnet == Mellemex.Socnet.SocnetType.MobileDevice)
            {
                _tutorial.exitButton.onClick.AddListener(() =>
                {
                    SingletonMonoBehaviour<UIManager>.instance.ShowDialog<PersonalDataDialog>(new PersonalDataDialog.ShowParameters
                    {
                        tutorialContinue = () => 
                        {
                            tutorialBroken = false;
                            exitPressedSync.Continue();
                            return;
                        },
                        tutorialBreak = () => 
                        {
                            tutorialBroken = true;
                            // The break callback is invoked before the wait is released, so the
                            // caller reacts before this coroutine hides the tutorial.
                            onBreakTutorial.Invoke();
                            exitPressedSync.Continue();
                            return;
                        }
                    });
                                
                });
            }
            else
            {
                _tutorial.exitButton.onClick.AddListener(exitPressedSync.Continue);
            }
		
            yield return exitPressedSync;
            
            if (!tutorialBroken)
            {
                // These flags make the next EnterRoom play the full room-change animation;
                // ChangeRoom(false) asks for a non-international room.
                _firstRoomEnter = true;
                _roomChanging = true;
                _viewModel.ChangeRoom(false);
            }

            _tutorial.Hide();
			_tutorial.exitButtonHand.GetComponentInChildren<Animator>().SetBool("Visible", false);
			_tutorial.completeInfo.SetBool("visible", false);
        }

        #endregion

        public PlayerSlot FindPlayerSlot(ulong userId)
        {
            // Returns the first slot holding a valid profile with this userId, or null; the
            // player's own isValid flag is not checked here.
            return _playerSlots.Find(x => x.player != null && x.player.profile != null && x.player.profile.isValid && x.player.profile.userId == userId);
        }

        public override void OnInitialized()
        {
            // The context menu needs the view model before it can run any action.
            _userSelectedSlotView.Initialize(_viewModel);
        }

        public void OnCoinsButtonPressed()
        {
            // "fromRoom" is the source tag passed to the view model; the other room buttons pass
            // the same tag.
            _viewModel.GoToCoinsShop("fromRoom");
        }

        public void OnMagicboxButtonPressed()
        {
            _viewModel.GoToMagicboxDialog("fromRoom");
        }

        public void OnMagicKissButtonPressed()
        {
            _viewModel.GoToMagicKissDialog("fromRoom");
        }

        public void OnAlbumsButtonPressed()
        {
            _viewModel.GoToAlbums("fromRoom");
        }

        public void OnDialogsButtonPressed()
        {
            _viewModel.GoToDialogs("fromRoom");
        }

        public void OnLogoutPressed()
        {
            _viewModel.Logout();
        }

        public void OnStickersBoosterPressed()
        {
            SingletonMonoBehaviour<UIManager>.instance.ShowDialog<StickersBoostersDialog>("room");
        }

        public void OnOffersBlockPressed()
        {
            KissUI.instance.ShowDialogImmediately<OffersBlockDialog>();
        }

        public void OnShowExitDropdownPressed()
        {
            // The click is logged before choosing a path.
            Statistic.Send(LogKeys.roomExitMenuClick);

            // With the interaction top enabled, and outside the offline room, the interactions
            // list is requested from the view model; otherwise the exit dropdown opens at once.
            if(GameConfig.instance.interactionTopEnabled && !OfflineRoomController.instance.offlineRoomEnabled)
            {
                _viewModel.GetInteractionsList();
            }
            else
            {
                ShowExitDropdown();
            }
        }

        public void OnKingOfTheRoomTimerPressed()
        {
            HelpButtonPressed();
        }

        public void ShowExitDropdown(JoinFriendDialogData data = null)
        {
            // The dropdown gets true for female players; the gender defaults to Male when there is
            // no profile. The optional join-friend data is passed through.
            var gender = PlayerStats.readOnly.profile != null ? PlayerStats.readOnly.profile.gender : Gender.Male;
            _changeRoomDropdown.Show(gender == Gender.Female, data);
        }

		// Room
		bool _firstRoomEnter = true;
        /// <summary>
        /// When true, the next EnterRoom plays the exit effect and the room-change animation. It is
        /// set by room changes, by the tutorial exit and by the local player being kicked, and
        /// cleared at the end of EnterRoom, when a kick is saved or when leaving the join queue.
        /// </summary>
        bool _roomChanging = true;

		private bool _isTutorial;
		private bool _isTutorialSlotsLocked;

		/// <summary>
		/// Released by OnSlotPressed in tutorial mode; steps 5 and 6_2 wait on it.
		/// </summary>
		private WaitCallback _tutorialProfileSlotPressedSync = new WaitCallback();
		/// <summary>
		/// Released by OnProfilePressed in tutorial mode; step 5 waits on it.
		/// </summary>
		private WaitCallback _tutorialProfileViewPressedSync = new WaitCallback();

		public void OnRoomEnter(List<Kiss.Room.Player> players, int timeoutChance, int timeoutSpinning, int timeoutAnswer, int timeoutAfterAnswer, int bottleId, bool isResuming)
        {
            // Work is deferred to the EnterRoom coroutine, so the view only reflects the new room
            // after its animations and waits.
            StartCoroutine(EnterRoom(players, timeoutChance, timeoutSpinning, timeoutAnswer, timeoutAfterAnswer, bottleId, isResuming));
        }

        public void OnRoomExit()
        {
            _viewModel.OnRoomExit();
        }

		public void OnChatInitialized(List<ChatMessageData> messages)
		{
			_chatView.Initialize(messages);
		}
		public void OnUserEnter(int position, Kiss.Room.Player player)
        {
            if (!isVisible)
            {
                return;
            }

            // The position indexes _playerSlots directly. Events that arrive while hidden are
            // dropped, and the slots are rebuilt on the next EnterRoom.
            _playerSlots[position].OnUserEnter(player.readOnly);
        }

        public void OnUserExit(int position)
        {
            if (!isVisible)
            {
                return;
            }

            // Afterwards, the context menu is closed if it was showing the slot that just emptied.
            _playerSlots[position].OnUserExit();

            // Если юзер вышел и его слот был выделен, закрываем меню действий
            if (_userSelectedSlotView.visible && _userSelectedSlotView.selectedPlayerSlot.slotPosition == position)
            {
                _userSelectedSlotView.Hide();
            }
        }

        /// <summary>
        /// senderId is not used; receiverId serves as the slot index.
        /// </summary>
        public void OnUserKick(int senderId, int receiverId)
        {
            if (!isVisible)
            {
                return;
            }

            _playerSlots[receiverId].Kick();

            SingletonMonoBehaviour<Audio.GameAudio>.instance.PlaySound(Audio.GameAudio.SoundTypes.beat);

            // The profile is read after Kick(); if it is the local player's, _roomChanging makes
            // the coming EnterRoom play the room-change animation.
            var kickedProfile = (_playerSlots[receiverId] != null && _playerSlots[receiverId].player != null && _playerSlots[receiverId].player.profile != null) ? _playerSlots[receiverId].player.profile : null;
            if (kickedProfile != null && PlayerStats.readOnly.profile != null && kickedProfile.userId == PlayerStats.readOnly.profile.userId)
            {
                _roomChanging = true;
            }
        }

        public void OnUserKickSaved(int position)
        {
            if (!isVisible)
            {
                return;
            }

            _playerSlots[position].SaveKick();

            // The reverse of OnUserKick: a saved kick of the local player cancels the pending
            // room-change animation.
            var savedProfile = (_playerSlots[position] != null && _playerSlots[position].player != null && _playerSlots[position].player.profile != null) ? _playerSlots[position].player.profile : null;
            if (PlayerStats.readOnly.profile != null && savedProfile != null && savedProfile.userId == PlayerStats.readOnly.profile.userId)
            {
                _roomChanging = false;
            }
        }

        public void OnFreeGiftDeactivated(int position)
        {
            if (!isVisible)
            {
                return;
            }

            _playerSlots[position].CheckFreeGift();
        }

        public void OnGiftsReceived(ulong senderId, List<Basic.GiftReceiver> receivers, List<ChatGiftMessageData> adminMessages)
        {
            if (!isVisible)
            {
                return;
            }

            // True when the local player is the sender. The sender's receivers get the last gift
            // image straight on their slots, and everyone else sees the flying gift animation
            // instead.
            bool iamGifted = PlayerStats.readOnly.profile != null && senderId == PlayerStats.readOnly.profile.userId;
            var receiversWithNoSlot = new List<Basic.GiftReceiver>();
            foreach (Basic.GiftReceiver receiver in receivers)
            {
                PlayerSlot slot = FindPlayerSlot(receiver.receiverId);
                // Receivers without a slot are only collected here and removed after the loop,
                // because removing from a List during its foreach would throw.
                if (slot == null) // Skip receivers with no player slot
                {
                    receiversWithNoSlot.Add(receiver);
                    continue;
                }

                if (iamGifted)
                {
                    // Shows the last gift of that receiver's gift list.
                    slot.icon.staticGiftImage.Load(Gift.GetUrl(receiver.gifts.Last().giftId));
                }
            }
            // The caller's receivers list is changed here, so the animation only targets seated
            // players.
            receiversWithNoSlot.ForEach(x => receivers.Remove(x));

            if (!iamGifted) // Don't show the animation if percipient
            {
                _giftAnimations.AddGiftsAnimation(receivers, senderId);
            }

			if (adminMessages != null)
			{
                _chatView.OnUserGifted(adminMessages);
			}
        }

        /// <summary>
        /// Вызывается когда начался раунд. Пришёл state.
        /// </summary>
        public void OnRoundStarted()
        {
            if (!isVisible)
            {
                return;
            }

            // Slots are snapped back to their seats before the new round's selection, timer and
            // chance button are set up.
            foreach (PlayerSlot playerSlot in playerSlots)
            {
                playerSlot.ResetPosition();
            }

            StartRound();

            _waitingIcon.isVisible = false;

            _answerButtons.Hide();

            // A userId of 0 is used when there is no spinner, so the match below fails unless the
            // local profile id is also 0.
            ulong currentSpinningUserId = GetSpinningPlayer() != null ? GetSpinningPlayer().userId : 0;
            bool figureOut = PlayerStats.readOnly.profile != null && currentSpinningUserId == PlayerStats.readOnly.profile.userId;

            if (figureOut)
            {
                // The spinner cannot leave during chance, spin and answer; for example, timeouts
                // of 10, 5 and 15 lock exit for 30 seconds.
                float lockTime = this.timeoutChance + this.timeoutSpinning + this.timeoutAnswer;
                LockExitFromRoom(lockTime);
            }
        }

        /// <summary>
        /// Таймер шанса закончился
        /// </summary>
        public void OnChanceTimeout()
        {
            if (!isVisible)
            {
                return;
            }

            // When the chance timer ends, the timer text and the increase-chance button are
            // hidden.
            HideChanceTimer();
            _waitingIcon.isVisible = false;
        }

        /// <summary>
        /// Спиннер нажал кнопку спина бутылки
        /// </summary>
        public void OnRoundSpinBottle()
        {
            if (!isVisible)
            {
                return;
            }

            // The player the bottle points at must stay for spin and answer; for example, 5 + 15
            // locks exit for 20 seconds.
            ulong currentSpinnedToUserId = GetSpinnedToPlayer() != null ? GetSpinnedToPlayer().userId : 0;
            bool figureOut = PlayerStats.readOnly.profile != null && currentSpinnedToUserId == PlayerStats.readOnly.profile.userId;

            if (figureOut)
            {
                float lockTime = this.timeoutSpinning + this.timeoutAnswer;
                LockExitFromRoom(lockTime);
            }

            // The bottle is spun before the chance and answer buttons are hidden.
            SpinBottle();
            _waitingIcon.isVisible = false;
            _increaseChanceButton.Hide();
            _answerButtons.Hide();

            if (verboseLogging)
            {
                Debug.Log("Room view: spinned to " + RoomState.readOnly.spinnedToPlayer.position);
            }
        }

        /// <summary>
        /// Время крутилки закончилось. Всем нужно ответить
        /// </summary>
        public void OnRoundSpinEnd()
        {
            if (!isVisible)
            {
                return;
            }

            // Moves the pair to their answer places; the local player, if in the pair, gets the
            // answer buttons.
            MovePlayersToAnswers();
            _waitingIcon.isVisible = false;
        }

        /// <summary>
        /// Раунд закончился, показывают аватарки предметов
        /// </summary>
        public void OnRoundAnsweringEnd()
        {
            if (!isVisible)
            {
                return;
            }

            // All answers, and the kiss if both said yes, are shown only here;
            // OnRoundPlayerAnswered draws nothing.
            CheckAnswers();
            _waitingIcon.isVisible = false;
        }

        /// <summary>
        /// Remote answers are not drawn when they arrive; CheckAnswers shows them when answering
        /// ends.
        /// </summary>
        public void OnRoundPlayerAnswered(int position, PlayerAnswer answer)
        {
        }

        /// <summary>
        /// Конец раунда. Все отошли от голосования.
        /// </summary>
        public void OnRoundFinished()
        {
            if (!isVisible)
            {
                return;
            }

            // Players return to their seats first. The novice coins and magic box prompts fire
            // only if the local player was in the pair, and then the round visuals are cleared.
            MovePlayersToPlaces();

            CheckFreeNoviceCoins();
            CheckMagicBoxFirstTime();

            ResetRound();
            _roundTimer.Hide();
            _waitingIcon.isVisible = true;
        }

        /// <summary>
        /// Показывает текущее действие в игре
        /// </summary>
        public void ShowCurrentState()
        {
            // Replays the current phase, for late joiners and after resume. It logs and stops when
            // roundState is null.
            if (RoomState.readOnly.roundState != null)
            {
                Debug.Log($"__Show current state: {RoomState.readOnly.roundState.roundState}");
            }
            else
            {
                Debug.LogError("RoundState in room is null");
                return;
            }

            foreach (PlayerSlot playerSlot in playerSlots)
            {
                playerSlot.ResetPosition();
            }

            RoundStateEnum state = RoomState.readOnly.roundState.roundState;
            // Begin and Spin go through the full event handlers, and those also return early when
            // the view is hidden. Any state not listed only gets the position reset above.
            if (state == RoundStateEnum.Begin)
            {
                OnRoundStarted();
            }
            else if (state == RoundStateEnum.Spin)
            {
                OnRoundSpinBottle();
            }
            else if (state == RoundStateEnum.WaitingAnswers)
            {
                // In the answering phase, players are moved to their answer places without
                // replaying the spin.
                MovePlayersToAnswers();

                _increaseChanceButton.Hide();
            }
            else if (state == RoundStateEnum.End || state == RoundStateEnum.Unknown)
            {
                MovePlayersToPlaces();

                _waitingIcon.isVisible = true;

                _increaseChanceButton.Hide();
                _answerButtons.Hide();
            }
        }

        public void OnSpinningUserChanged(int position, Kiss.Room.Player player)
        {

        }

        /// <summary>
        /// Горлышко бутылки направлено на пользователя
        /// </summary>
        public void OnSpinnedToUserChanged(int position, Kiss.Room.Player player)
        {
            if (!isVisible)
            {
                return;
            }

            // The bottle checks that it faces the new target's position.
            _bottle.CheckTargetDirection(position);
        }

        public void OnUserIncrementChance(int position, int percent)
        {
            if (!isVisible)
            {
                return;
            }

            // The percent goes to the slot; the chat announces it only when the slot has a
            // profile.
            _playerSlots[position].IncrementChance(percent);

            if (_playerSlots[position].player != null && _playerSlots[position].player.profile != null)
            {
                _chatView.OnUserChanceIncreased(_playerSlots[position].player.profile);
            }
        }

        public void OnUserIncrementLeaguePoints(int position, ulong points)
        {
        }

        public void OnNewChatMessage(ChatMessageData message)
        {
            // A message is shown when there is no black list or its sender is not in it.
            if (PlayerStats.readOnly.blackList == null || (PlayerStats.readOnly.blackList != null && !PlayerStats.readOnly.blackList.IsPlayerInBlackList(message.user.userId)))
			{
                _chatView.OnNewChatMessage(message);
			}
		}

        public void OnIncorrectChatMessage(ChatMessageData message)
        {
            _chatView.MarkIncorrectMessage(message);
        }

        public void OnPlayerEnterQueueToJoinAFriend()
        {
            if (!isVisible)
            {
                return;
            }

            // Entering the join-friend queue: the view model queues the friend's profile, the
            // dropdown switches to queue mode, and the queue dialog opens.
            _viewModel.ApplyFriendProfileToQueue();
            _changeRoomDropdown.EnterJoinQueue();
            KissUI.instance.ShowJoinFriendQuedeDialog();
        }

		public void OnActionReceived(int actionId, string message, ulong senderId, ulong receiverId)
		{
            if (!isVisible)
            {
                return;
            }
            // Only the message text is used; actionId, senderId and receiverId are ignored here.
            _viewModel.PrepareActionMessage(message);
		}

        public void OnChatPopupPressed(ProfileReadOnly sender)
        {
            _chatView.AddTargetPlayerText(sender);
        }

        public void UpdateAlbumsButton(
            bool isActive,
            bool showSticker = false)
        {
            if (isActive)
			{
                _buttonPanel.ActivateButton(RoomButtonPanel.ButtonTypes.albums);
			}
			else
			{
                _buttonPanel.DeactivateButton(RoomButtonPanel.ButtonTypes.albums);
			}

            // The sticker object is optional and only toggled when assigned.
            if (_albumsSticker != null)
            {
                _albumsSticker.SetActive(showSticker);
            }
        }

        public void UpdateAlbumsCounter()
        {
            if (_albumsCounter != null && PlayerStats.readOnly.albums != null)
            {
                // The counter shows the number of collected collections.
                _albumsCounter.count = PlayerStats.readOnly.albums.collectedCollections;
            }
        }

        private void UpdateAlbumsTimer()
        {
            if (GameConfig.instance.albums == null)
            {
                return;
            }

            // The timer object is active exactly when the albums config has the timer enabled.
            _albumsTimer.gameObject.SetActive(GameConfig.instance.albums.timerEnabled);

            // End time and format are set only when the view model reports time left.
            if (!GameConfig.instance.albums.timerEnabled || _viewModel.albumsRemainingTime <= 0)
            {
                return;
            }

            // The view model's remaining time is turned into an end time, and the label is
            // formatted by DateUtils.ConvertToShortFormat with 2 as its second argument.
            _albumsTimer.endTime = DateUtils.ConvertToRemaringTime((ulong)_viewModel.albumsRemainingTime);
            _albumsTimer.onTimeConvert = (t) => { return DateUtils.ConvertToShortFormat(t, 2); };
        }

        public void SetRoomChangingAnimation(bool value)
        {
            _roomChanging = value;
        }

        public void UpdateMessangerButton(bool isActive)
        {
            if (isActive)
			{
                _buttonPanel.ActivateButton(RoomButtonPanel.ButtonTypes.messanger);
			}
			else
			{
                _buttonPanel.DeactivateButton(RoomButtonPanel.ButtonTypes.messanger);
			}
        }

        public void UpdateMessangerCounter(int unreadMessagesCount)
        {
            _messagesCounter.count = unreadMessagesCount;
        }

        public void OnActionItemActionReceived(ulong senderId, ulong receiverId, int actionId)
        {
            // Unlike FindPlayerSlot, both lookups also require player.isValid.
            PlayerSlot senderSlot = _playerSlots.Find(x => x.player != null && x.player.isValid && x.player.profile != null && x.player.profile.userId == senderId);
            PlayerSlot receiverSlot = _playerSlots.Find(x => x.player != null && x.player.isValid && x.player.profile != null && x.player.profile.userId == receiverId);

            if (receiverSlot != null)
            {
                ActionItems.ActionAnimationReceiver receiver = receiverSlot.GetComponent<ActionItems.ActionAnimationReceiver>();
                if (senderSlot != null && receiver != null)
                {
                    // The action animation plays on the receiver's slot, starting from the
                    // sender's transform; nothing plays if either slot or the receiver component
                    // is missing.
                    receiver.PlayAction(actionId, senderSlot.transform);
                }
            }
        }

        /// <summary>
        /// Looked up again on each access; null when there is no profile or the local player has no
        /// slot.
        /// </summary>
        private PlayerSlot _mySlot => PlayerStats.readOnly.profile != null ? FindPlayerSlot(PlayerStats.readOnly.profile.userId) : null;

        #region Unity lifecycle

        /// <summary>
        /// Wiring done here happens once for the component's lifetime, unlike the subscriptions in
        /// OnShow that are undone in OnHide.
        /// </summary>
        private void Awake()
        {
            _animator = GetComponent<Animator>();
            _answerZoneAnimator = _answerPlayersZone.GetComponent<Animator>();

            _bottle.SetView(this);
            _increaseChanceButton.onIncreasePressed += OnIncrementChancePressed;

            _answerButtons.onYesPressed += OnPlayerYesAnswered;
            _answerButtons.onNoPressed += OnPlayerNoAnswered;

            for (int i = 0; i < _playerSlots.Count; i++)
            {
                // Copied into a local so each closure captures its own slot; capturing the loop
                // variable i would give every closure the last value.
                PlayerSlot slot = _playerSlots[i];
                _playerSlots[i].onClicked += () =>
                {
                    OnSlotPressed(slot);
                };
            }

            _userSelectedSlotView.onKickPressed += OnKickUserPressed;
            _userSelectedSlotView.onKickSavePressed += OnKickSaveUserPressed;
            _userSelectedSlotView.onProfilePressed += OnProfilePressed;
            _userSelectedSlotView.onSendMsgPressed += OnSendMsgPressed;
            _userSelectedSlotView.onPrivatePressed += OnPrivatePressed;
            _userSelectedSlotView.onInventoryPressed += OnInventoryPressed;
            _userSelectedSlotView.onActionPressed += OnActionPressed;
			_userSelectedSlotView.onActionHintPressed += OnActionHintPressed;
            _userSelectedSlotView.onQuickMessagePressed += OnQuickMessagePressed;

            _chatView.onSendMessage += OnSendMessage;
                
            // Two lambdas share one handler, with the flag choosing a random or international
            // room.
            _changeRoomDropdown.onRandomRoomPressed += () => { OnChangeRoomPresed(false); };
            _changeRoomDropdown.onInternationalRoomPressed += () => { OnChangeRoomPresed(true); };
            _changeRoomDropdown.onExitRoomPressed += OnExitRoomPressed;
            _changeRoomDropdown.onJoinToFriendPressed += OnJoinToFriendPressed;
            _changeRoomDropdown.onLeaveJoiningQueuePressed += OnLeaveJoiningQueuePressed;
		}

		private void OnActionHintPressed(string text, Rect buttonRect)
		{
			// The automatic hint loop is stopped so the free-gift hint cannot replace this hint
			// while it is open.
			if (_hintsLoopCoroutine != null) {
				StopCoroutine (_hintsLoopCoroutine);
			}
			// StartLoopCoroutine is handed to the hint so the automatic loop can restart from the
			// hint's callback.
			_hint.Show (buttonRect, text, true, StartLoopCoroutine);
		}

		private void StartLoopCoroutine()
		{
			if (_hintsLoopCoroutine != null) {
				StopCoroutine (_hintsLoopCoroutine);
			}
			// The loop restarts from scratch, with slot 0 and an empty list of hinted profiles.
			_hintsLoopCoroutine = StartCoroutine (HintsFreeGiftLoop());
		}
        
        private void Start()
        {
            // Gift animation targets are set up in Start, after Awake has run on all objects.
            _giftAnimations.SetupSlots(_playerSlots);
        }

        protected override void OnShow()
        {
			// Leftover tutorial canvases and layers are cleared first, before any HUD is set up.
			ResetTutorialStuff();

            // The context menu starts inactive each time the room is shown.
            _userSelectedSlotView.gameObject.SetActive(false);

            _topPanel.SetupStatisticPlace(_statisticPlace);
            
            UpdateTasksCounter();
            UpdateAdsButton();
            UpdateAlbumsTimer();
			UpdateOffer();

            // Buttons are set up now, then again whenever the controllers report initialization
            // later.
            InitializeMagicboxButton();
            InitializeLeaguepassButton();
            MagicBoxesController.instance.initialized += InitializeMagicboxButton;
            MagicBoxesController.instance.leaguepassInitialized += InitializeLeaguepassButton;

            if (PlayerStats.readOnly.userTasks != null)
            {
                PlayerStats.readOnly.userTasks.onTasksUpdated += OnTasksChanged;
            }

            Advertising.instance.onAdsVideoLoaded += OnAdsVideoLoaded;

            // The magic kiss button appears only while the sale runs and the offers block is
            // disabled.
            if (SalesController.instance.magicKiss.isActive && !GameConfig.instance.offersBlockEnabled)
			{
                ShowMagicKissButton();
			}
			else
			{
                HideMagicKissButton();
			}

            // This runs after UpdateAdsButton, so it decides the final state of the ads button.
            if (PlayerStats.readOnly.stickersBoosters != null && !SalesController.instance.magicKiss.isActive && GameConfig.instance.albums != null)
            {
                _buttonPanel.ActivateButton(RoomButtonPanel.ButtonTypes.ads);
            }
            else
            {
                _buttonPanel.DeactivateButton(RoomButtonPanel.ButtonTypes.ads);
            }
            _buttonPanel.ActivateButton(RoomButtonPanel.ButtonTypes.multipleGifts);
            _buttonPanel.ActivateButton(RoomButtonPanel.ButtonTypes.messanger);
            if (PlayerStats.readOnly.stickersBoosters != null && GameConfig.instance.albums != null)
            {
                _buttonPanel.ActivateButton(RoomButtonPanel.ButtonTypes.stickerBooster);
            }
            else
            {
                _buttonPanel.DeactivateButton(RoomButtonPanel.ButtonTypes.stickerBooster);
            }
            // The super VIP button is offered only when it is enabled, purchasable and the player
            // is not already super VIP.
            if (GameConfig.instance.superVipEnabled && !PlayerStats.readOnly.isSuperVip && GameConfig.instance.isVipPurchaseEnabled)
            {
                _buttonPanel.ActivateButton(RoomButtonPanel.ButtonTypes.supervip);
            }
            else
            {
                _buttonPanel.DeactivateButton(RoomButtonPanel.ButtonTypes.supervip);
            }

			if (GameConfig.instance.offersBlockEnabled) {
				OffersController.instance.SetAnimationRT (_offerBlockTargetRT);
			}

            SalesController.instance.magicKiss.onStarted += ShowMagicKissButton;
            SalesController.instance.magicKiss.onCompleted += HideMagicKissButton;
            SalesController.instance.onActivatedX2Stickers += UpdateAlbumsTimer;

			_chatView.onForeignMsgClicked += SendMsgToTranslator;

			_actionLeagueButton.onButtonClick += OnActionLeagueButtonClick;

			PlayerStats.readOnly.profile.onActiveFrameChanged += UpdateUserSelectedActionPanel;

			OffersController.instance.onUpdateOffer += UpdateOffer;

            OfflineRoomController.instance.onOfflineRoomExit += OnOfflineRoomExit;

            if (GameConfig.instance.albums != null)
            {
                GameConfig.instance.albums.albumsConfigUpdated += UpdateAlbumsTimer;
            }

            // The social link button shows only for the MobileDevice socnet.
            _tutorial.linkSocialButton.SetActive(SingletonMonoBehaviour<Mellemex.Socnet.SocialNetwork>.instance.currentSocnet == Mellemex.Socnet.SocnetType.MobileDevice);
        }

		private void UpdateOffer()
		{
			if (OffersController.instance.isActive) {
                _buttonPanel.ActivateButton(RoomButtonPanel.ButtonTypes.offersBlock);
				// The offers timer counts down to the nearest end time of the active offers.
				_offersBlockTimer.endTime = OffersController.instance.GetNearestEndTime ();
			} else {
                _buttonPanel.DeactivateButton(RoomButtonPanel.ButtonTypes.offersBlock);
			}
		}

        protected override void OnHide()
        {
			_userSelectedSlotView.Hide();

			// If the player went out to the meta screens, the next entry counts as a first entry
			// again; any other hide counts as staying in the room flow.
			if (_exitToMeta)
			{
				_firstRoomEnter = true;
				_exitToMeta = false;
			}
			else
			{
                _firstRoomEnter = false;
			}

			foreach (var slot in _playerSlots)
			{
				// Every slot icon drops its active-goods subscription; the subscriptions below
				// mirror the ones made in OnShow.
				slot.icon.UnsubscribeFromActiveGoodsChanges();
			}

            if (PlayerStats.readOnly.userTasks != null)
            {
                PlayerStats.readOnly.userTasks.onTasksUpdated -= OnTasksChanged;
            }

            Advertising.instance.onAdsVideoLoaded -= OnAdsVideoLoaded;

            MagicBoxesController.instance.initialized -= InitializeMagicboxButton;
            MagicBoxesController.instance.leaguepassInitialized -= InitializeLeaguepassButton;

            SalesController.instance.magicKiss.onStarted -= ShowMagicKissButton;
            SalesController.instance.magicKiss.onCompleted -= HideMagicKissButton;
            SalesController.instance.onActivatedX2Stickers -= UpdateAlbumsTimer;

			_chatView.onForeignMsgClicked -= SendMsgToTranslator;

			_actionLeagueButton.onButtonClick -= OnActionLeagueButtonClick;

			PlayerStats.readOnly.profile.onActiveFrameChanged -= UpdateUserSelectedActionPanel;
			OffersController.instance.onUpdateOffer -= UpdateOffer;

            OfflineRoomController.instance.onOfflineRoomExit -= OnOfflineRoomExit;

            if (GameConfig.instance.albums != null)
            {
                GameConfig.instance.albums.albumsConfigUpdated -= UpdateAlbumsTimer;
            }

			if (GameConfig.instance.offersBlockEnabled) {
				OffersController.instance.SetAnimationRT (null);
			}
        }

        private void OnOfflineRoomExit()
        {
            UpdateTasksCounter();
        }

        private void UpdateUserSelectedActionPanel()
        {
            _userSelectedSlotView.UpdateActionPanel();
        }

        #endregion // Unity lifecycle

        #region UI actions

        private void OnChangeRoomPresed(bool international)
        {
            // The flag is set before the request, so the EnterRoom that follows plays the
            // room-change animation.
            _roomChanging = true;

            ClearRoomToChange();

            _viewModel.ChangeRoom(international);
        }

        private void ClearRoomToChange()
        {
            // "roomChanging" stays true on the animator until EnterRoom clears it once the new
            // room is in place.
            _animator.SetBool("roomChanging", true);
            MovePlayersToPlaces();
            _waitingIcon.isVisible = true;
            HideCenterRoom();
        }

        /// <summary>
        /// Set only by the exit button; OnHide reads it and clears it.
        /// </summary>
        private bool _exitToMeta = false;
        private void OnExitRoomPressed()
        {
			_exitToMeta = true;
        	_viewModel.ExitRoom();
        }

        private void OnJoinToFriendPressed()
        {
            _viewModel.JoinToFriend();
        }

        private void OnLeaveJoiningQueuePressed()
        {
            // Leaving the join queue cancels a pending room-change animation.
            _roomChanging = false;

            _viewModel.LeaveJoinFriendQueue();
        }

        private void OnTasksChanged()
        {
            UpdateTasksCounter();
        }

        private void UpdateTasksCounter()
        {
            // No task data, or the offline room, hides the button. With daily tasks enabled it
            // shows even for an empty list; otherwise it needs at least one task.
            if (PlayerStats.readOnly.userTasks == null || PlayerStats.readOnly.userTasks.tasks == null || OfflineRoomController.instance.offlineRoomEnabled)
            {
                _buttonPanel.DeactivateButton(RoomButtonPanel.ButtonTypes.tasks);
                return;
            }

            if (GameConfig.instance.dailyTaskEnabled)
            {
                _buttonPanel.ActivateButton(RoomButtonPanel.ButtonTypes.tasks);
                _tasksCounter.count = PlayerStats.readOnly.userTasks.taskCount;
            }
            else if (PlayerStats.readOnly.userTasks.tasks.Count > 0)
            {
                _buttonPanel.ActivateButton(RoomButtonPanel.ButtonTypes.tasks);
                _tasksCounter.count = PlayerStats.readOnly.userTasks.taskCount;
            }
            else
            {
                _buttonPanel.DeactivateButton(RoomButtonPanel.ButtonTypes.tasks);
            }
        }

        private void UpdateAdsButton()
        {
            // The ads button is toggled by the "room_ribbon" ad point. It stays visible while no
            // video is loaded but cannot be tapped.
            if (Advertising.instance.IsAdPointActive("room_ribbon"))
			{
            	_buttonPanel.ActivateButton(RoomButtonPanel.ButtonTypes.ads);
			}
			else
			{
            	_buttonPanel.DeactivateButton(RoomButtonPanel.ButtonTypes.ads);
			}
            _adsButton.interactable = Advertising.instance.IsVideoAdsLoaded();
        }

        private void OnAdsVideoLoaded()
        {
            UpdateAdsButton();
        }

		/// <summary>
		/// Unity calls this with true when the app pauses and false when it resumes; the view model
		/// is not told during the tutorial.
		/// </summary>
		void OnApplicationPause(bool pause)
		{
            if (isTutorial)
            {
                return;
            }
            if (!pause)
            {
                _viewModel.OnApplicationResume();
            }
            else
            {
                _viewModel.OnApplicationLostFocus();
            }
		}

        #endregion // UI actions

        /// <summary>
        /// Tells the top panel which place to use for its statistics.
        /// </summary>
        private const string _statisticPlace = "fromRoomHeaderInfo";

        private Coroutine _framesSpecialsLoopCoroutine;

        /// <summary>
        /// Number of chance increases bought this round. It picks the next price and sets the
        /// slot's chance (step × 10), and ResetRound sets it back to 0.
        /// </summary>
        private int _incrementChanceStep = 0; // Для расчёта цены увеличения шанса

        private Animator _animator;
        private Animator _answerZoneAnimator;

        /// <summary>
        /// Entry sequence: clear the centre, then (when changing room) play the exit effect and the
        /// change animation. Next come the view reset, chat setup, current state, slot setup,
        /// timeouts, the helper loops, and the enter animation and effect; finally the join-queue
        /// status is refreshed.
        /// </summary>
        private IEnumerator EnterRoom(List<Kiss.Room.Player> players, int timeoutChance, int timeoutSpinning, int timeoutAnswer, int timeoutAfterAnswer, int bottleId, bool isResuming)
        {
            HideCenterRoom();

            if (_roomChanging)
            {
                // Runs before ResetView, so the slots still hold the room being left.
                yield return CheckRoomEnterPlayerAnimation();

                _animator.SetBool("roomChanging", true);
                yield return new WaitForSeconds(1);
            }

            ResetView();

            // A resume only refreshes the chat; a fresh entry sets it up again and restarts the
            // ads and super VIP loops.
            if (isResuming)
            {
                _chatView.RefreshChat();
            }
            else
            {
                _viewModel.InitializeChat();

                // Each old loop is stopped before a new one starts, so at most one of each runs.
                if (_chatAdsLoopCoroutine != null)
                {
                    StopCoroutine(_chatAdsLoopCoroutine);
                }

                if (Advertising.instance.IsAdPointActive("room_chat"))
				{
                	_chatAdsLoopCoroutine = StartCoroutine(ChatAdsLoop());
				}

                if (_chatSVipLoopCoroutine != null)
                {
                    StopCoroutine(_chatSVipLoopCoroutine);
                }

                if (GameConfig.instance.superVipEnabled && GameConfig.instance.superVipConfig != null && !PlayerStats.readOnly.isSuperVip)
                {
                    _chatSVipLoopCoroutine = StartCoroutine(ChatSVipLoop());
                }
            }

            // The state is replayed only outside the tutorial, and before the slots and timeouts
            // below are set.
            if (!RoomState.readOnly.isTutorial)
            {
                // Для вновь входящих показываем текущее состояние
                ShowCurrentState();
            }

            for (int i = 0; i < players.Count; i++)
            {
                // An exception would end the whole coroutine, so each slot's failure is caught and
                // logged and the other slots still initialize.
                try
                {
                    _playerSlots[i].Initialize(players[i] != null ? players[i].readOnly : null);
                }
                catch (Exception ex)
                {
                    Debug.LogError($"Player slot {i} initializing error:{ex}");
                }
            }

            // These timeouts are stored only after ShowCurrentState and slot setup above.
            this.timeoutChance = timeoutChance;
            this.timeoutSpinning = timeoutSpinning;
            this.timeoutAnswer = timeoutAnswer;
            this.timeoutAfterAnswer = timeoutAfterAnswer;

            if (_roomChanging)
            {
                // Если я разработчик - это переход по клику и кнопку блокировать не нужно                
                if (PlayerStats.readOnly.profile == null || !PlayerStats.readOnly.profile.isDeveloper)
                {
                    // The change-room countdown starts only after a room change, and developers
                    // skip it.
                    _changeRoomDropdown.ResetTimer(GameConfig.instance.changeRoomCountdown);
                }
            }

			_bottle.imageUrl = GameConfig.instance.GetBottleImageUrl();

            if (_hintsLoopCoroutine != null) {
                StopCoroutine(_hintsLoopCoroutine);
            }
            // The free-gift hint and frame special loops restart for every room entered.
            _hintsLoopCoroutine = StartCoroutine(HintsFreeGiftLoop());

			if (_framesSpecialsLoopCoroutine != null)
			{
				StopCoroutine(_framesSpecialsLoopCoroutine);
            }
			_framesSpecialsLoopCoroutine = StartCoroutine(PlayerIconsSpecialsLoop());

            _answerZoneAnimator.SetBool("visible", true);

            // After a room change the animator's "roomChanging" flag is dropped. On a first entry
            // the animation runs only if that flag was still set, otherwise "onlyEnter" fires.
            // Other entries play no animation.
            if (_roomChanging)
            {
                _animator.SetBool("roomChanging", false);
                yield return new WaitForSeconds(1);
                _firstRoomEnter = false;
            }
            else if (_firstRoomEnter)
            {
                _firstRoomEnter = false;

                bool localRoomChanging = _animator.GetBool("roomChanging");
                if (localRoomChanging)
                {
                    _animator.SetBool("roomChanging", false);
                }
                else
                {
                    _animator.SetTrigger("onlyEnter");
                }

                yield return new WaitForSeconds(1);
            }

            yield return CheckRoomExitPlayerAnimation(isResuming);

            _roomChanging = false;

            // The view model refreshes the join-queue status only after every animation has
            // finished.
            _viewModel.UpdateJoinQueueStatus();
        }

        /// <summary>
        /// Plays the local player's RoomExit effect from their slot in the room being left; the
        /// coroutine waits for the effect to finish.
        /// </summary>
        private IEnumerator CheckRoomEnterPlayerAnimation()
        {
            //Ищем себя
            int mePlayerSlot = -1;
            for (int i = 0; i < _playerSlots.Count; i++)
            {
                if (_playerSlots[i].player != null  && _playerSlots[i].player.isValid && 
                    _playerSlots[i].player.profile != null && _playerSlots[i].player.profile.isValid &&
                    _playerSlots[i].player.profile.userId == PlayerStats.readOnly.profile.userId)
                {
                    mePlayerSlot = i;
                    break;
                }
            }

            //Проверяем что себя нашли и номер слота в безопасных границах
            if (mePlayerSlot >= 0 && _playerSlots[mePlayerSlot] != null)
            {
                PlayerSlot playerSlot = _playerSlots[mePlayerSlot];

                //Если у игрока есть эффект выхода, то проигрываем его
                if (playerSlot.player.isValid)
                {
                    var exitEffect = playerSlot.player.profile.GetActiveEffect(Kiss.Effects.EffectType.RoomExit);
                    if (exitEffect != null)
                    {
                        yield return playerSlot.PlayRoomEffect(exitEffect.effectId, exitEffect.effectType);                        
                    }
                }
            }
        }
        /// <summary>
        /// Plays the local player's RoomEnter effect half a second after the new slots are set up,
        /// and skips it when resuming.
        /// </summary>
        private IEnumerator CheckRoomExitPlayerAnimation(bool isResuming)
        {
            //Ищем себя
            int mePlayerSlot = -1;
            for (int i = 0; i < _playerSlots.Count; i++)
            {
                if (_playerSlots[i].player != null  && _playerSlots[i].player.isValid && 
                    _playerSlots[i].player.profile != null && _playerSlots[i].player.profile.isValid &&
                    _playerSlots[i].player.profile.userId == PlayerStats.readOnly.profile.userId)
                {
                    mePlayerSlot = i;
                    break;
                }
            }            

            //Проверяем что себя нашли и номер слота в безопасных границах
            if (mePlayerSlot >= 0 && _playerSlots[mePlayerSlot] != null)
            {
                PlayerSlot playerSlot = _playerSlots[mePlayerSlot];

                //Если у игрока есть эффект входа, то проигрываем его
                if (playerSlot.player.isValid)
                {
                    var enterEffect = playerSlot.player.profile.GetActiveEffect(Kiss.Effects.EffectType.RoomEnter);
                    //Не воспроизводить эффект входа при обновлении состояния комнаты
                    if (enterEffect != null && isResuming == false)
                    {
                        yield return new WaitForSeconds(0.5f);
                        yield return playerSlot.PlayRoomEffect(enterEffect.effectId, enterEffect.effectType);                        
                    }
                }
            }
        }

        private void ResetView()
		{
			// The answer places, every slot and the gift animations are cleared before the new
			// room's players are applied.
			_answerSpinnedPlace.Reset();
            _answerSpinnedToPlace.Reset();


            foreach (PlayerSlot playerSlot in playerSlots)
            {
                playerSlot.Reset();
            }

            _giftAnimations.Reset();
        }


        private void HideCenterRoom()
        {
            // The bottle, buttons, menus, timers and hint are hidden together; the answer zone
            // animator's "visible" flag goes false.
            _bottle.Reset();
            _increaseChanceButton.Hide();
            _answerButtons.Hide();
            _userSelectedSlotView.Hide();
            _roundTimer.Hide();
            HideChanceTimer();

            _answerZoneAnimator.SetBool("visible", false);
            
            _changeRoomDropdown.Hide();

            _hint.Hide ();
        }

        private void OnSlotPressed(PlayerSlot slot)
        {
			// In the tutorial, locked slots ignore taps completely.
			if (isTutorial && _isTutorialSlotsLocked) return;

            if (isTutorial && _tutorialProfileSlotPressedSync != null)
            {
                // Released even when the tapped slot is empty. The gift shop being open tells step
                // 6 apart from step 5 for the statistic.
                _tutorialProfileSlotPressedSync.Continue();

				string avatar = slot != null && slot.player != null && slot.player.profile != null ? slot.player.profile.photo.x100 : string.Empty;
                
				if (KissUI.instance.giftsAndCollectionsShop.isVisible)
				{
                	Statistic.SendTutorialPhoto("step_6_player_avatar_clicked", avatar);
				}
				else
				{
					Statistic.SendTutorialPhoto("step_5_player_avatar_clicked", avatar);
				}
            }

            // The context menu opens only for a valid player and only while the gifts shop is
            // closed; newbie-gift-eligible players get the free gift list as well.
            if (slot != null && slot.player != null && slot.player.isValid && slot.player.profile != null && slot.player.profile.isValid && !KissUI.instance.giftsAndCollectionsShop.isVisible)
            {
                if (slot.player.profile.canReceiveFreeNewbieGift)
                {
                    _userSelectedSlotView.Show(slot, GetFreeGiftConfig(slot.player.profile.gender));
                    // The last field records whether the automatic free-gift hint was open when
                    // the slot was tapped.
                    Statistic.Send(LogKeys.freeNewbieGiftOpen, string.Empty, string.Empty, _isHintOpen ? "hint" : "room");
                }
                else
                {
                    _userSelectedSlotView.Show(slot);
                }
            }
        }

        private List<uint> GetFreeGiftConfig(Gender targetSex)
        {
            // Picks a list by sender and receiver gender; for example, a male player tapping a
            // female slot gets fromMale.toFemale. Genders other than Female or Male return null.
            var config = GameConfig.instance.newbieGifts;
            Gender mySex = PlayerStats.readOnly.profile != null ? PlayerStats.readOnly.profile.gender : Gender.Male;
            if (mySex == Gender.Female)
            {
                if (targetSex == Gender.Female)
                {
                    return config.fromFemale.toFemale;
                }
                else if (targetSex == Gender.Male)
                {
                    return config.fromFemale.toMale;
                }
            }
            else if (mySex == Gender.Male)
            {
                if (targetSex == Gender.Female)
                {
                    return config.fromMale.toFemale;
                }
                else if (targetSex == Gender.Male)
                {
                    return config.fromMale.toMale;
                }
            }

            return null;
        }

        private void OnIncrementChancePressed()
        {
            Statistic.Send(LogKeys.roomIncreaseChancesClick);
            // The view model is asked with the current step; a price of type Empty means nothing
            // happened.
            Products price = _viewModel.TryIncreaseChances(_incrementChanceStep);

            if (price.type != ProductType.Empty)
            {
                // The step is raised before the next price is shown. The local slot's chance is
                // then set to step × 10, so a second increase shows 20.
                _incrementChanceStep++;
                if (price.type == ProductType.Chance)
                {
                    _increaseChanceButton.Show((int)price.count);
                }
                else if (price.type == ProductType.Coins)
                {
                    _increaseChanceButton.Show((int)price.count, true);
                }

                if (_mySlot != null)
                {
                    _mySlot.IncrementChance(_incrementChanceStep * 10);
                }
            }
        }

        private void OnKickUserPressed(PlayerSlot slot)
        {
            if (slot != null && slot.player != null && slot.player.profile != null)
            {
                _viewModel.KiskUser(slot.player.profile.userId);
            }
        }

        private void OnKickSaveUserPressed(PlayerSlot slot)
        {
            if (slot != null && slot.player != null && slot.player.profile != null)
            {
                _viewModel.KickSaveUser(slot.player.profile.userId);
            }
        }

        private void OnProfilePressed(PlayerSlot slot)
        {
			if (isTutorial && _isTutorialSlotsLocked) return;

            if (isTutorial)
            {
                _tutorialProfileViewPressedSync.Continue();
            }

            if (slot != null && slot.player != null && slot.player.profile != null)
            {
                _viewModel.OpenUserProfile(slot.player.profile.userId);
            }
        }

        private void OnSendMsgPressed(PlayerSlot slot)
        {
            Statistic.Send(LogKeys.roomContextNameInChatClick);
            if (slot != null && slot.player != null && slot.player.profile != null)
            {
                _chatView.AddTargetPlayerText(slot.player.profile);
            }
        }

        /// <summary>
        /// An empty message or a null receivers list is dropped; an empty receivers list is still
        /// sent.
        /// </summary>
        private void OnSendMessage(string message, List<ulong> receivers)
        {
            if (string.IsNullOrEmpty(message)
                || receivers == null)
            {
                return;
            }

            _viewModel.SendChatMessage(message, receivers);
        }

        private void OnPrivatePressed(PlayerSlot slot)
        {

            if (slot != null && slot.player != null && slot.player.profile != null)
            {
                _viewModel.OpenPrivateChat(slot.player.profile);
            }
        }

        private void OnInventoryPressed()
        {
            _viewModel.OpenInventory();
        }

        private void OnActionPressed(ulong receiverPlayerId)
        {
            _viewModel.OnActionPressed(receiverPlayerId);
        }

        public void OnTasksButtonPressed()
        {
            _viewModel.OpenTasksList(_tasksButtonCanvas);
        }

        public void OnMultipleGiftsPressed()
        {
            _viewModel.ShowGiftsAndCollectionsShopForMultipleUsers();
        }
		
        public void OnAdsButtonPressed()
        {
            _viewModel.ShowVideoAds();
        }
		
		public void OnLeaguepassButtonPressed()
		{
			_viewModel.ShowLeaguepass("fromRoom");
		}

        public void OnSuperVipButtonPressed()
        {
            _viewModel.GoToSuperVip("fromRoom");
        }

        public void OnPlayerYesAnswered(string placeFrom)
        {
            if (!isVisible)
            {
                return;
            }

            // Нажав кнопку да, я не могу больше нажимать на неё. Нельзя нажимать оба раза да или нет.
            _answerButtons.Hide();

            // Пускаем в модель, показываем результат
            _viewModel.OnUserAnswered(PlayerAnswer.Yes,placeFrom);
            if (PlayerStats.readOnly.profile != null)
            {
                // Показываем ответ в зависимости от того кто источник
                if (GetSpinningPlayer() != null && PlayerStats.readOnly.profile.userId == GetSpinningPlayer().userId)
                {
                    _answerSpinnedPlace.PlayerAnswered(PlayerAnswer.Yes);
                }
                else if (GetSpinnedToPlayer() != null && PlayerStats.readOnly.profile.userId == GetSpinnedToPlayer().userId)
                {
                    _answerSpinnedToPlace.PlayerAnswered(PlayerAnswer.Yes);
                }
            }
        }

        public void OnPlayerNoAnswered(string placeFrom)
        {
            if (!isVisible)
            {
                return;
            }

            // Нажав кнопку нет, я не могу больше нажимать на неё. Нельзя нажимать оба раза да или нет.
            _answerButtons.Hide();

            //Отображаем ответ в любом случае
            _viewModel.OnUserAnswered(PlayerAnswer.No, placeFrom);
            if (PlayerStats.readOnly.profile != null)
            {
                // Показываем ответ в зависимости от того кто источник
                if (GetSpinningPlayer() != null && PlayerStats.readOnly.profile.userId == GetSpinningPlayer().userId)
                {
                    _answerSpinnedPlace.PlayerAnswered(PlayerAnswer.No);
                }
                else if (GetSpinnedToPlayer() != null && PlayerStats.readOnly.profile.userId == GetSpinnedToPlayer().userId)
                {
                    _answerSpinnedToPlace.PlayerAnswered(PlayerAnswer.No);
                }
            }
        }

        #region Helper Methods

        /// <summary>
        /// The hint loop currently running; action hints stop it and restart it.
        /// </summary>
        private Coroutine _hintsLoopCoroutine;
		/// <summary>
		/// True while an automatic free-gift hint is shown; OnSlotPressed uses it to report where
		/// the menu was opened from.
		/// </summary>
		private bool _isHintOpen = false;
		/// <summary>
		/// Each slot is checked every 0.2 s in turn. A qualifying slot must still qualify 5 s
		/// later, and its hint then stays for 5 s.
		/// </summary>
		private const float _hintLoopStep = 0.2f;
		private const float _hintDelay = 5f;
		private const float _hintLifetime = 5f;

        /// <summary>
        /// The pending exit unlock, replaced whenever the exit is locked again.
        /// </summary>
        private Coroutine _unlockExitCoroutine;

        private IEnumerator ChatAdsLoop()
        {
            // The first chat ad appears after 15 seconds, then one every 600 seconds until the
            // coroutine is stopped.
            yield return new WaitForSeconds(15);

            while (true)
            {
                _chatView.ShowAdsChatMessage();
                // Повторять каждый 10 мин
                yield return new WaitForSeconds(600);
            }
        }

        private Coroutine _chatAdsLoopCoroutine;

        private IEnumerator ChatSVipLoop()
        {
            // Same pattern as ChatAdsLoop, starting after 10 seconds.
            yield return new WaitForSeconds(10);

            while (true)
            {
                _chatView.ShowSVipChatMessage();
                // Повторять каждый 10 мин
                yield return new WaitForSeconds(600);
            }
        }

        private Coroutine _chatSVipLoopCoroutine;

        private IEnumerator HintsFreeGiftLoop()
		{
			int checkingSlot = 0;
            // Kept inside the coroutine, so a restart forgets which profiles were already hinted
            // and may hint them again.
            List<ulong> _hintedProfiles = new List<ulong>();

			while (true)
			{
				yield return new WaitForSeconds(_hintLoopStep);
                

				// Checked twice, 5 seconds apart, so a player who changes state during the delay
				// gets no hint.
				if (CanShowHintFreeGift(checkingSlot, _hintedProfiles))
				{
					yield return new WaitForSeconds (_hintDelay);
                    if (CanShowHintFreeGift(checkingSlot, _hintedProfiles))
                    {
                        _hint.Show(_playerSlots[checkingSlot].freeGiftRect, LocalizationData.instance.GetString("free_gift_hint", "Welcome the beginner with a free gift!"), false, null);
                        // The user is recorded so the loop hints each newbie only once per run.
                        _hintedProfiles.Add(_playerSlots[checkingSlot].player.profile.userId);
                        Statistic.Send(LogKeys.freeNewbieGiftAutohint);
                        _isHintOpen = true;
						yield return new WaitForSeconds (_hintLifetime);
						_hint.Hide ();
						_isHintOpen = false;
					}
				}

				// Round-robin: with n slots and nothing qualifying, each slot is checked about
				// every n × 0.2 seconds.
				checkingSlot++;
				if (checkingSlot >= _playerSlots.Count)
				{
					checkingSlot = 0;
				}
			}
		}

        private bool CanShowHintFreeGift(int slot, List<ulong> userIds)
        {
            // A hint needs a newbie-gift-eligible player not hinted yet, an active pair that
            // excludes this slot, and a local player who is not in the pair.
            return PlayerStats.readOnly.profile != null
                && _playerSlots[slot].player != null
                && _playerSlots[slot].player.profile != null
                && _playerSlots[slot].player.profile.canReceiveFreeNewbieGift
                && !userIds.Contains(_playerSlots[slot].player.profile.userId)
                && RoomState.readOnly.spinningPlayer != null
                && RoomState.readOnly.spinnedToPlayer != null
                && slot != RoomState.readOnly.spinningPlayer.position
                && slot != RoomState.readOnly.spinnedToPlayer.position
                && GetSpinningPlayer() != null
                && GetSpinnedToPlayer() != null
                && GetSpinningPlayer().userId != PlayerStats.readOnly.profile.userId
                && GetSpinnedToPlayer().userId != PlayerStats.readOnly.profile.userId;
		}

        /// <summary>
        /// Prepare room view for round start
        /// </summary>
        private void StartRound()
        {
            // Highlights the spinner, starts the chance timer text and offers the chance button.
            UpdateSelectedUser();

            SetTimerChanceWaiting();
            CheckShowChanceButton();
        }

        void UpdateSelectedUser()
        {
            for (int i = 0; i < _playerSlots.Count; i++)
            {
                // When there is no spinner, every slot keeps its previous highlight.
                if (RoomState.readOnly.spinningPlayer != null)
                {
                    _playerSlots[i].isSelected = i == RoomState.readOnly.spinningPlayer.position;
                }
            }
        }

        private void LockExitFromRoom(float lockTime)
        {
            // Blocks exit in the view model and the dropdown, and shows the lock as the dropdown
            // countdown.
            _viewModel.canExitRoom = false;
            _changeRoomDropdown.LockExit();
            _changeRoomDropdown.ResetTimer(lockTime);

            // A new lock cancels the pending unlock, so the lock lasts from the latest call. The
            // unlock runs on CoroutinesHost rather than on this component.
            if (_unlockExitCoroutine != null)
            {
                CoroutinesHost.StopCoroutine(_unlockExitCoroutine);
            }
            _unlockExitCoroutine = CoroutinesHost.StartCoroutine(UnlockExitRoom(lockTime));
        }

        private IEnumerator UnlockExitRoom(float delay)
        {
            yield return new WaitForSeconds(delay);
            _viewModel.canExitRoom = true;

            _changeRoomDropdown.UnLockExit();
            // The countdown goes back to 0 when the exit unlocks.
            _changeRoomDropdown.ResetTimer(0);
        }

        /// <summary>
        /// Prepare room view for round end
        /// </summary>
        private void ResetRound()
        {
            // The chance step goes back to 0, so the next round's first increase is priced from
            // the start.
            _incrementChanceStep = 0;
            ResetChances();

            _answerSpinnedPlace.Reset();
            _answerSpinnedToPlace.Reset();

            _bottle.Reset();

            _increaseChanceButton.Hide();
            _roundTimer.Hide();
            _answerButtons.Hide();

            if (verboseLogging)
            {
                Debug.Log("Room view: reset round. Spinning: " + RoomState.readOnly.spinningPlayer.position + ", spinned to: " + RoomState.readOnly.spinnedToPlayer.position);
            }
        }

        private void ResetChances()
        {
            foreach (PlayerSlot playerSlot in _playerSlots)
            {
                playerSlot.ResetChance();
            }
        }

        private void SetTimerChanceWaiting()
        {
            _waitingIcon.isVisible = false;

            // Time left is the timeout minus the server's offset, held between 0 and
            // timeoutChance; for example 10 − 3 gives 7, and an offset of 12 gives 0.
            int currentTime = timeoutChance - RoomState.readOnly.roundState.timeOffset;
            if (currentTime < 0) currentTime = 0;
            if (currentTime > timeoutChance) currentTime = timeoutChance;

            bool showMeUserWaiting = PlayerStats.readOnly.profile != null
                && GetSpinningPlayer() != null
                && GetSpinningPlayer().userId == PlayerStats.readOnly.profile.userId;
            // The spinner sees their own next-move timer; everyone else sees it with the spinner's
            // name and gender. Nothing is shown without a spinner profile.
            if (showMeUserWaiting)
            {
                _roundTimer.ShowMeUserNextMove(currentTime);
            }
            else if (GetSpinningPlayer() != null)
            {
                _roundTimer.ShowOtherUserNextMove(GetSpinningPlayer().firstName, GetSpinningPlayer().gender, currentTime);
            }
        }

        private void CheckShowChanceButton()
        {
            if (RoomState.readOnly.spinningPlayer == null)
            {
                return;
            }

            // Shown only to players of the other gender from the spinner, or when either profile
            // is missing; price types other than Chance or Coins leave the button as it is.
            if (PlayerStats.readOnly.profile == null || GetSpinningPlayer() == null || 
                GetSpinningPlayer().gender != PlayerStats.readOnly.profile.gender)
            {
                Products incrementChancePrice = _viewModel.GetCurrentIncrementChancePrice(_incrementChanceStep);
                if (incrementChancePrice.type == ProductType.Chance)
                {
                    _increaseChanceButton.Show((int)incrementChancePrice.count);
                }
                else if (incrementChancePrice.type == ProductType.Coins)
                {
                    _increaseChanceButton.Show((int)incrementChancePrice.count, true);
                }
            }
        }

        private void HideChanceTimer()
        {
            _roundTimer.HideTimeout();
            _increaseChanceButton.Hide();
        }

        /// <summary>
        /// Свесли с кем крутить бутылку, сейчас раскручиваем
        /// </summary>
        private void SpinBottle()
        {
            // Players are sent back to their seats before the spin starts.
            MovePlayersToPlaces();
            _roundTimer.Hide();

            // Rotation time is the spin timeout left after the server offset, held between 0 and
            // timeoutSpinning; for example 5 − 2 gives 3 seconds.
            int currentTime = timeoutSpinning - RoomState.readOnly.roundState.timeOffset;
            if (currentTime < 0) currentTime = 0;
            if (currentTime > timeoutSpinning) currentTime = timeoutSpinning;

            if (RoomState.readOnly.spinnedToPlayer != null)
            {
                _bottle.Rotate(RoomState.readOnly.spinnedToPlayer.position, currentTime);
            }
        }

        /// <summary>
        /// Раскрутили с кем крутить бутылку, смещаем игроков к бутылке
        /// Если я один из игроков, активирую кнопки ответа
        /// </summary>
        private void MovePlayersToAnswers()
        {
            // Chance badges are cleared, and remaining answer time is worked out as in SpinBottle.
            ResetChances();

            if (verboseLogging)
            {
                Debug.Log("__MovePlayersToAnswers");
            }

            int currentTime = timeoutAnswer - RoomState.readOnly.roundState.timeOffset;
            if (currentTime < 0) currentTime = 0;
            if (currentTime > timeoutAnswer) currentTime = timeoutAnswer;


            Kiss.Player.ProfileReadOnly me = PlayerStats.readOnly.profile;

            bool imSpinningPlayer = GetSpinningPlayer() != null && me != null && GetSpinningPlayer().userId == me.userId;
            bool imSpinnedToPlayer = GetSpinnedToPlayer() != null && me != null && GetSpinnedToPlayer().userId == me.userId;
            if (imSpinningPlayer || imSpinnedToPlayer)
            {
                _roundTimer.ShowMeUserWaitingAnswer(currentTime);

                // Показ диалога с ответами
                if (imSpinningPlayer && RoomState.readOnly.spinningPlayer != null && RoomState.readOnly.spinningPlayer.answer == PlayerAnswer.Nothing ||
                    imSpinnedToPlayer && RoomState.readOnly.spinnedToPlayer != null && RoomState.readOnly.spinnedToPlayer.answer == PlayerAnswer.Nothing)
                {
                    StartCoroutine(_answerButtons.ShowWithDelay(0.5f));
                }

                // Поднимаем на борд
                Vector2 topAnchoredPosition = Vector2.zero;
                _answerPlayersZone.anchoredPosition = topAnchoredPosition;

                SingletonMonoBehaviour<Audio.GameAudio>.instance.PlaySound(Audio.GameAudio.SoundTypes.bottle);
                SingletonMonoBehaviour<Audio.GameAudio>.instance.PlaySound(Audio.GameAudio.SoundTypes.deadline);
            }
            else
            {
                CoroutinesHost.StartCoroutine(_roundTimer.ShowUsersWaitingAnswersWithDelay(currentTime, 1));

                // Кладём на пол
                Vector2 floorAnchoredPosition = new Vector2(0, -24);
                _answerPlayersZone.anchoredPosition = floorAnchoredPosition;
            }

            // Кто текущий спиннер
            if (GetSpinningSlot() != null)
            {
                GetSpinningSlot().MoveToAnswerPlace(_answerSpinnedPlace);
            }

            // На кого указывает бутылка
            if (GetSpinnedToSlot() != null)
            {
                GetSpinnedToSlot().MoveToAnswerPlace(_answerSpinnedToPlace);
            }
        }

        /// <summary>
        /// Пытаемся вернуть текущего спиннера
        /// </summary>
        /// <returns></returns>
        private Kiss.Player.ProfileReadOnly GetSpinningPlayer()
        {
            // Reads the profile from the slot at the spinner's position rather than from
            // RoomState. It is null when there is no spinner, the position is past the end of the
            // list, or the slot is empty.
            return RoomState.readOnly.spinningPlayer != null && _playerSlots != null && _playerSlots.Count > RoomState.readOnly.spinningPlayer.position && _playerSlots[RoomState.readOnly.spinningPlayer.position] != null && _playerSlots[RoomState.readOnly.spinningPlayer.position].player != null ?
                _playerSlots[RoomState.readOnly.spinningPlayer.position].player.profile : null;
        }

        /// <summary>
        /// Пытаемся вернуть юзера на которого указывает бутылка
        /// </summary>
        /// <returns></returns>
        private Kiss.Player.ProfileReadOnly GetSpinnedToPlayer()
        {
            return RoomState.readOnly.spinnedToPlayer != null && _playerSlots != null && _playerSlots.Count > RoomState.readOnly.spinnedToPlayer.position && _playerSlots[RoomState.readOnly.spinnedToPlayer.position] != null && _playerSlots[RoomState.readOnly.spinnedToPlayer.position].player != null ? 
                _playerSlots[RoomState.readOnly.spinnedToPlayer.position].player.profile : null;
        }

        private PlayerSlot GetSpinningSlot()
        {
            // Returns the slot even when it is empty; only a missing spinner or a position past
            // the end gives null.
            return RoomState.readOnly.spinningPlayer != null && _playerSlots != null && _playerSlots.Count > RoomState.readOnly.spinningPlayer.position ? _playerSlots[RoomState.readOnly.spinningPlayer.position] : null;
        }

        private PlayerSlot GetSpinnedToSlot()
        {
            return RoomState.readOnly.spinnedToPlayer != null && _playerSlots != null && _playerSlots.Count > RoomState.readOnly.spinnedToPlayer.position ? _playerSlots[RoomState.readOnly.spinnedToPlayer.position] : null;
        }


        private void CheckAnswers()
        {
            _answerButtons.Hide();
            _roundTimer.HideTimeout();

            PlayerAnswer spinningAnswer = RoomState.readOnly.spinningPlayer != null ? RoomState.readOnly.spinningPlayer.answer : PlayerAnswer.Nothing;
            PlayerAnswer spinnedToAnswer = RoomState.readOnly.spinnedToPlayer != null ? RoomState.readOnly.spinnedToPlayer.answer : PlayerAnswer.Nothing;

            // In the offline room the spinner always counts as Yes. The target becomes Yes when
            // the local player spins and the target gave no answer, or when any participant or
            // profile is missing.
            if (OfflineRoomController.instance.offlineRoomEnabled)
            {
                if (RoomState.readOnly.spinningPlayer != null && RoomState.readOnly.spinningPlayer.profile != null && IsMe(RoomState.readOnly.spinningPlayer.profile) && spinnedToAnswer == PlayerAnswer.Nothing || SomeoneIsNull())
                {
                    spinnedToAnswer = PlayerAnswer.Yes;
                }

                spinningAnswer = PlayerAnswer.Yes;
            }

            _answerSpinnedPlace.PlayerAnswered(spinningAnswer);
            _answerSpinnedToPlace.PlayerAnswered(spinnedToAnswer);

            // The kiss plays only when both shown answers are Yes.
            if (spinningAnswer == PlayerAnswer.Yes && spinnedToAnswer == PlayerAnswer.Yes)
            {
                PlayKissingAnimation();
            }
        }

        private bool IsMe(Kiss.Player.ProfileReadOnly profile)
        {
            // Needs a non-null profile argument; false when the local profile is missing.
            return PlayerStats.readOnly.profile != null && profile.userId == PlayerStats.readOnly.profile.userId;
        }

        private bool SomeoneIsNull()
        {
            return RoomState.readOnly.spinningPlayer == null || RoomState.readOnly.spinningPlayer.profile == null || RoomState.readOnly.spinnedToPlayer == null || RoomState.readOnly.spinnedToPlayer.profile == null;
        }

        private void PlayKissingAnimation()
        {
            _answerSpinnedPlace.PlayerKissing();
            _answerSpinnedToPlace.PlayerKissing();
        }

        private void MovePlayersToPlaces()
        {
            foreach (PlayerSlot playerSlot in _playerSlots)
            {
                // Every slot is asked to return, including those not in an answer place.
                playerSlot.MoveBackFromAnswerPlace();
            }
        }

        #region Player frames specials

        private IEnumerator PlayerIconsSpecialsLoop()
        {
            int currentSlot = 0;

            while (true)
			{
				// Every framesSpecialAnimationDelay seconds, the next slot with an animated icon
				// is found and its special animation played.
				yield return new WaitForSeconds(GameConfig.instance.frames.framesSpecialAnimationDelay);

                int beginAnimatedSearchSlot = currentSlot;

                // Starts after the last slot played and wraps around. With four slots, last at 1,
                // and only slot 3 animated, it checks 2 and 3 and plays 3; next time it checks 0,
                // 1, 2, 3 and plays 3 again.
                do
                {
                    currentSlot++;
                    if (currentSlot >= _playerSlots.Count)
                    {
                        currentSlot = 0;
                    }

                    if (_playerSlots[currentSlot].icon.isAnimated)
                    {
                        break;
                    }
                }
                while (currentSlot != beginAnimatedSearchSlot);

                if (_playerSlots[currentSlot].icon.isAnimated)
                {
                    _playerSlots[currentSlot].icon.PlaySpecialAnimation();
                }
            }
        }

        #endregion

        private void InitializeMagicboxButton()
        {
            // Shown only when boxes are available, at least one pack exists and the offers block
            // is disabled.
            if (MagicBoxesController.instance.isBoxesAvailable && MagicBoxesController.instance.magicboxPacks != null && MagicBoxesController.instance.magicboxPacks.Count > 0 && !GameConfig.instance.offersBlockEnabled)
            {
                _buttonPanel.ActivateButton(RoomButtonPanel.ButtonTypes.magicbox);
            }
            else
            {
                HideMagicboxButton();
                return;
            }

            var boxes = MagicBoxesController.instance.magicboxPacks.Select(x => x.pack).ToList();

            // The icon URL is the first pack's template with {resolution} replaced by the current
            // resolution name and {id} by the id of a randomly chosen pack.
            _magicboxButtonIcon.Load(boxes[0].widgetImageTemplate.Replace("{resolution}", Kiss.Utils.Resolution.currentName).Replace("{id}", boxes[UnityEngine.Random.Range(0, boxes.Count)].id.ToString()));

            int discountPercent = boxes[0].discountPercent;
            // The discount comes from the first pack only; this method only turns the sale label
            // on, never off.
            if (discountPercent > 0)
            {
                _magicboxSaleTxt.text = boxes[0].discountPercent + "%";
                _magicboxSaleTxt.transform.parent.gameObject.SetActive(true);
            }


            // Removing before adding keeps exactly one handler, even though this runs on every
            // initialization.
            MagicBoxesController.instance.magicboxesDisabled -= HideMagicboxButton;
            MagicBoxesController.instance.magicboxesDisabled += HideMagicboxButton;
        }

        private void HideMagicboxButton()
        {
            _buttonPanel.DeactivateButton(RoomButtonPanel.ButtonTypes.magicbox);
        }

        private void InitializeLeaguepassButton()
        {
            if (MagicBoxesController.instance.isLeaguepassAvailable)
            {
                _buttonPanel.ActivateButton(RoomButtonPanel.ButtonTypes.leaguepass);
            }
            else
            {
                HideLeaguepassButton();
                return;
            }

            // Same single-subscription step as the magic box button.
            MagicBoxesController.instance.leaguepassDisabled -= HideLeaguepassButton;
            MagicBoxesController.instance.leaguepassDisabled += HideLeaguepassButton;
        }

        private void HideLeaguepassButton()
        {
            _buttonPanel.DeactivateButton(RoomButtonPanel.ButtonTypes.leaguepass);
        }

        private void ShowMagicKissButton()
        {
			if (GameConfig.instance.offersBlockEnabled) {
				return;
			}

            _buttonPanel.ActivateButton(RoomButtonPanel.ButtonTypes.magickiss);
            _magicKissTimer.endTime = SalesController.instance.magicKiss.finishTime;
            // Formats the remaining time as two-digit hours and minutes; for example 1 hour 5
            // minutes shows "01:05".
            _magicKissTimer.onTimeConvert = delegate(TimeSpan t) {
                string resultStr = string.Empty;

                if (t.Hours < 10)
                {
                    resultStr += "0" + t.Hours.ToString();
                }
                else
                {
                    resultStr += t.Hours.ToString();
                }

                resultStr += ":";

                if (t.Minutes < 10)
                {
                    resultStr += "0" + t.Minutes.ToString();
                }
                else
                {
                    resultStr += t.Minutes.ToString();
                }

                return resultStr;
            };
        }

        public void StartKingOfTheRoomTimer(int time)
        {
            // The end time is local now plus the given seconds, and the text color goes back to
            // the default.
            _kingOfTheRoomTimer.endTime = DateTime.Now + TimeSpan.FromSeconds(time);
            _kingOfTheRoomTimerText.color = _kingOfTheRoomDefaultColor;
            // Formats minutes and seconds with two digits each; for example 75 seconds left shows
            // "01:15". Once TotalSeconds drops to the blinking threshold, the color switches the
            // next time the text is formatted.
            _kingOfTheRoomTimer.onTimeConvert = delegate (TimeSpan t) {
                string resultStr = string.Empty;
                if (t.Minutes < 10)
                {
                    resultStr += "0" + t.Minutes.ToString();
                }
                else
                {
                    resultStr += t.Minutes.ToString();
                }

                resultStr += ":";

                if (t.Seconds < 10)
                {
                    resultStr += "0" + t.Seconds.ToString();
                }
                else
                {
                    resultStr += t.Seconds.ToString();
                }
                if(t.TotalSeconds <= _kingOfTheRoomBlinkingDuration && _kingOfTheRoomTimerText.color != _kingOfTheRoomBlinkingColor)
                {
                    _kingOfTheRoomTimerText.color = _kingOfTheRoomBlinkingColor;
                }
                return resultStr;
            };
        }
        public void HideKingOfTheRoomTimer()
        {
            _kingOfTheRoomTimer.gameObject.SetActive(false);
        }
        public void ShowKingOfTheRoomTimer()
        {
            // The timer is shown again only while a countdown is running.
            if(_kingOfTheRoomTimer.InProgress)
            {
                _kingOfTheRoomTimer.gameObject.SetActive(true);
            }
        }
        private void HideMagicKissButton()
        {
            _buttonPanel.DeactivateButton(RoomButtonPanel.ButtonTypes.magickiss);
        }

		private void SendMsgToTranslator(string msg, string lang, string place)
		{
			this._viewModel.SendMsgToTranslator (msg, lang, place);
		}

        #endregion // Helper Methods

        /// <summary>
        /// Отправка выбранного сообщения в чат от лица выбранного пользователя.
        /// </summary>
        /// <param name="slot">Слот выбранного пользователя.</param>
        /// <param name="msgId">Id выбранного сообщения.</param>
        private void OnQuickMessagePressed(PlayerSlot slot, string msgId)
        {
            // The quick message is sent with the selected slot's user id.
            _viewModel.SendQuickMessage(slot.player.profile.userId, msgId);
        }

        #region Frames

        void OnDataUpdated()
        {
            // Finds the local player's slot through its icon profile and reloads that avatar from
            // the current profile photo.
            var mySlot = _playerSlots.Find(x => x.icon.profile.userId == PlayerStats.readOnly.profile.userId);
            if (mySlot != null)
            {
                mySlot.icon.avatar.LoadAvatar(PlayerStats.readOnly.profile.photo);
            }
        }

        #endregion
		private void CheckMagicBoxFirstTime()
		{
            // Applies only when the local player is the spinner or the target.
            if (!CheckMeInCenter())
            {
                return;
            }

			// The magic box dialog is requested whenever the first-time key is absent from
			// PlayerPrefs.
			if (!PlayerPrefs.HasKey(PlayerPrefsKeys.magicBoxShownFirstTime))
			{
                MagicBoxesController.instance.ShowMagicBoxesDialog();
			}
		}

        private void CheckFreeNoviceCoins()
        {
            if (!CheckMeInCenter())
            {
                return;
            }

            // All three config conditions must hold before the key is checked.
            if (GameConfig.instance.freeNoviceBonusEnabled && 
                GameConfig.instance.freeNoviceBonusConfig != null &&
                GameConfig.instance.freeNoviceBonusConfig.needToShow)
            {
                if (!PlayerPrefs.HasKey(PlayerPrefsKeys.freeNoviceCoinsDialogShownFirstTime))
                {
                    KissUI.instance.ShowDialogImmediately<FreeNoviceCoinsDialog>();
                }
            }
        }

        private bool CheckMeInCenter()
        {
            // True when the local user is the valid spinner or the valid target of the current
            // round.
            return ((RoomState.readOnly.spinningPlayer != null) &&
                    RoomState.readOnly.spinningPlayer.isValid &&
                    RoomState.readOnly.spinningPlayer.profile != null &&
                    (RoomState.readOnly.spinningPlayer.profile.userId == PlayerStats.readOnly.profile.userId)) ||
                   ((RoomState.readOnly.spinnedToPlayer != null) &&
                    RoomState.readOnly.spinnedToPlayer.isValid &&
                    RoomState.readOnly.spinnedToPlayer.profile != null &&
                    (RoomState.readOnly.spinnedToPlayer.profile.userId == PlayerStats.readOnly.profile.userId));
        }

        public void UpdateActionLeagueIcon(ulong userId)
		{
            // The action panel refreshes only while the menu is showing this user's slot.
            if (_userSelectedSlotView.visible && _userSelectedSlotView.selectedPlayerSlot.player.profile.userId == userId)
			{
				_userSelectedSlotView.UpdateAction();
			}
		}
		public void UpdateActionLeagueButton(SpriteRef roleIcon)
		{
			var profile = PlayerStats.readOnly.profile;
			if (profile != null && profile.actionState != null)
			{
				// A player who holds a role passes their action state along with the icon, while
				// others only pass the icon. Without a profile or action state the button is
				// hidden.
				if (profile.actionState.isIHaveRole)
				{
					_actionLeagueButton.Initialize(roleIcon, profile.actionState);
				}
				else
				{
					_actionLeagueButton.Initialize(roleIcon);
				}
				this._buttonPanel.ActivateButton(RoomButtonPanel.ButtonTypes.actionLeague);
			}
			else
			{
				this._buttonPanel.DeactivateButton(RoomButtonPanel.ButtonTypes.actionLeague);
			}
		}

		public void UpdateActionLeagueButton(TimeSpan timeLeft)
		{
			// A different overload that sets the button from the time left.
			_actionLeagueButton.Initialize(timeLeft);
		}
		/// <summary>
		/// Raised through Dispatch when the league button is clicked; OnShow subscribes to that
		/// click and OnHide unsubscribes.
		/// </summary>
		public event Action onActionLeagueButtonClicked;

		private void OnActionLeagueButtonClick()
		{
			onActionLeagueButtonClicked.Dispatch();
		}
    }
}
