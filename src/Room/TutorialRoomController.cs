/*
 * Runs a scripted tutorial inside a room. A coroutine started by InitializeRoom walks through
 * numbered steps, feeds staged round, answer and gift events into the shared room state, and waits
 * on the room, profile and settings views to play each step's UI. Player input arrives through
 * AnswerMePlayer, IncrementChance and OnGiftsSent, which store the input and release WaitCallback
 * gates that the coroutine yields on. Each finished step is sent to the backend and kept in
 * _currentStep, and the tutorial data state decides which step blocks a run skips.
 * SetupDependencies and Initialize must run before InitializeRoom, and the room view must be set
 * before the coroutine starts.
 */
namespace Kiss.Room
{
    using UI;
    using UI.PlayerProfile;
    using UI.PlayerProfileSettings;
    using UI.Room;
    using Basic;
    using Network;

    using UnityEngine;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using Newtonsoft.Json.Linq;

    using Mellemex.Utils;

    public class TutorialRoomController : IRoomController
    {
        /// <summary>
        /// True while a coroutine handle is held. The handle is cleared on completion, on a break
        /// in step 7, at the end of step 5, or when SetRoomView removes a required room view.
        /// </summary>
        public bool isTutorial
        {
            get
            {
                return _tutorialCoroutine != null;
            }
        }

        public TutorialStep currentStep
        {
            get
            {
                return _currentStep;
            }
        }

        private BackendConnection _backendConnection;

        private TutorialStep _currentStep;

        private Coroutine _tutorialCoroutine;
        private TutorialData _data;

        private RoomScreenView _roomView;
        private ProfileScreenView _profileView;
        private ProfileSettingsScreenView _settingsView;

        /// <summary>
        /// Set while the running steps need the room view. It is cleared during step 5, when the
        /// profile screen takes over, so removing the room view then does not stop the run.
        /// </summary>
        private bool _tutorialRequiredRoomView;

        private List<GiftPack> _sentGifts;
        private PlayerAnswer _playerAnswer;
        
        /// <summary>
        /// Gates released by the player-input overrides. The coroutine yields on each one, and some
        /// are reset before the step that waits on them.
        /// </summary>
        private WaitCallback _userAnsweredSync = new WaitCallback();
        private WaitCallback _userIncreasedChanceSync = new WaitCallback();
        private WaitCallback _userSendedGiftSync = new WaitCallback();

        public TutorialRoomController()
            : base()
        {

        }

        public void SetupDependencies(RoomState roomState, BackendConnection backendConnection)
        {
            SetupDependencies(roomState);
            _backendConnection = backendConnection;
        }

        public void Initialize(TutorialData data)
        {
            _data = data;
            // Keeps the state from moving backwards. If this controller already reached Step_5 in
            // this session but the data says Step_2, the state becomes Step_5 and the finished
            // blocks are skipped. This relies on the integer order of TutorialStep.
            _data.state = (TutorialStep)Mathf.Max((int)_currentStep, (int)_data.state);
        }

        public void SetRoomView(RoomScreenView view)
        {
            _roomView = view;
            // Clearing the view stops the run only while the current steps need the room view.
            if (_roomView == null && _tutorialCoroutine != null && _tutorialRequiredRoomView)
            {
                CoroutinesHost.StopCoroutine(_tutorialCoroutine);
                _tutorialCoroutine = null;
            }
        }

        public void SetProfileView(ProfileScreenView view)
        {
            _profileView = view;
        }

        public void SetSettingsView(ProfileSettingsScreenView view)
        {
            _settingsView = view;
            if (_settingsView != null)
            {
                // An attached settings screen always shows its tutorial.
                _settingsView.ShowTutorial();
            }
        }

        public void OpenTutorialSettings()
        {
            // The settings screen opens behind the loading screen, which is given the async show
            // task.
            var openTask = new FunctionalTask(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<ProfileSettingsScreen>);
            SingletonMonoBehaviour<LoadingScreen>.instance.Show(openTask);
        }

        public override IEnumerator InitializeRoom(ProgressState state)
        {
            var startData = new RoomStartState(new RoomStartState.GameSettings(), _data.players);
            _roomState.InitializeRoom(startData, true, false);
            // Stops any earlier run so that only one coroutine drives the shared room state and
            // gates.
            if (_tutorialCoroutine != null)
            {
                CoroutinesHost.StopCoroutine(_tutorialCoroutine);
            }
            _tutorialCoroutine = CoroutinesHost.StartCoroutine(TutorialCoroutine());
            yield break;
        }

        public override void AnswerMePlayer(PlayerAnswer answer)
        {
            // The answer is stored before the gate is released, because the coroutine reads
            // _playerAnswer right after it resumes.
            _playerAnswer = answer;
            _userAnsweredSync.Continue();
        }

        public override IEnumerator IncrementChance(ProgressState state)
        {
            // No server call is made; releasing the gate lets step 4 continue.
            _userIncreasedChanceSync.Continue();
            yield break;
        }

        public override void OnGiftsSent(ulong userId, List<GiftPack> gifts)
        {
            _sentGifts = gifts;
            _userSendedGiftSync.Continue();

            // An empty gift list is reported with an empty gift id.
            Statistic.SendTutorialGift("step_6_gift_store_gift_clicked", (gifts.Count > 0) ? gifts[0].giftId.ToString() : string.Empty);
        }

        public override IEnumerator ChangeRoom(bool isForeign, ProgressState state)
        {
            var rootReq = new Network.RoomChangeRequest();
            rootReq.isForeign = isForeign;

            var requestState = state.SubProgressWithResult<JObject>(1f);
            // The room change still goes to the backend, with its progress tracked as a
            // sub-progress of the caller's state.
            yield return requestState.SafeContinue(
                _backendConnection.SendServerRequestAsync<Network.RoomChangeRequest, JObject>(
                    requestState,
                    rootReq
                )
            );
        }

        private IEnumerator TutorialCoroutine()
        {
            Debug.Log("Starting tutorial: " + _data.state);

            _userAnsweredSync.Reset();
            _userIncreasedChanceSync.Reset();

            _roomView.isTutorial = true;
            _roomState.isTutorial = true;
            _tutorialRequiredRoomView = true;

            // Without a loaded profile, the gender falls back to Male and the user id to 1.
            var userGender = (ReadOnlySingletonMonoBehaviour<Stats.PlayerStats, Stats.PlayerStatsReadOnly>.readOnly.profile != null) ? ReadOnlySingletonMonoBehaviour<Stats.PlayerStats, Stats.PlayerStatsReadOnly>.readOnly.profile.gender : Gender.Male;
            var userId = (ReadOnlySingletonMonoBehaviour<Stats.PlayerStats, Stats.PlayerStatsReadOnly>.readOnly.profile != null) ? ReadOnlySingletonMonoBehaviour<Stats.PlayerStats, Stats.PlayerStatsReadOnly>.readOnly.profile.userId : 1ul;

            // The first partner is picked at random from players of the other gender. Random.Range
            // with ints excludes the max, giving an index from 0 to Count-1; an empty list would
            // make the indexing throw.
            var oppositeGenderPlayers = _data.players.FindAll(x => x.gender != userGender);
            var kissingUser = oppositeGenderPlayers[UnityEngine.Random.Range(0, oppositeGenderPlayers.Count)];


            // Steps 1-4: the user starts a round and the spin lands on kissingUser. The intro
            // screens play, then the user answers.
            if (_data.state <= TutorialStep.Step_2)
            {
                Statistic.Send(Statistics.LogKeys.tutorialStart);

                _roomState.OnRoundStarted(userId, 0, "tutorial", null, null);
                _roomState.OnRoundSpinned(0, "tutorial", userId, kissingUser.userId);

                yield return _roomView.ProcessTutorial1Step();

                OnStepCompleted(TutorialStep.Step_1);
                Statistic.Send(Statistics.LogKeys.tutorialProgress, 1.ToString(), string.Empty);
                Statistic.SendTutorial("step_1_next_button_clicked");

                yield return _roomView.ProcessTutorial2Step();

                OnStepCompleted(TutorialStep.Step_2);
                Statistic.Send(Statistics.LogKeys.tutorialProgress, 2.ToString(), string.Empty);

                yield return _userAnsweredSync;
                // The user's single answer fills both answer slots of the pair.
                _roomState.OnPlayerAnswered((int)_playerAnswer, (int)_playerAnswer, userId, kissingUser.userId, userId, kissingUser.userId, 0, "tutorial", 0f);
                // In the statistics, an answer value of 0 is reported as yes and any other value
                // as no.
                if ((int)_playerAnswer == 0)
                {
                    Statistic.SendTutorialPhoto("step_2_yes_button_clicked", kissingUser.photo.x100);
                }
                else
                {
                    Statistic.SendTutorialPhoto("step_2_no_button_clicked", kissingUser.photo.x100);
                }

                OnStepCompleted(TutorialStep.Step_3);
                Statistic.Send(Statistics.LogKeys.tutorialProgress, 3.ToString(), string.Empty);

                yield return _roomView.ProcessTutorial3Step();

                OnStepCompleted(TutorialStep.Step_4);
                _currentStep = TutorialStep.Step_4;
                Statistic.Send(Statistics.LogKeys.tutorialProgress, 4.ToString(), string.Empty);
            }

            // The second partner excludes the first partner and the players at list indexes 5 and
            // 10, so the list needs at least 11 players. Remove is a no-op for any of them not in
            // the filtered list.
            oppositeGenderPlayers.Remove(kissingUser);
            oppositeGenderPlayers.Remove(_data.players[5]);
            oppositeGenderPlayers.Remove(_data.players[10]);
            var playingUser = oppositeGenderPlayers[UnityEngine.Random.Range(0, oppositeGenderPlayers.Count)];

            if (_data.state <= TutorialStep.Step_4)
            {
                // This time another player starts the round, and the spin lands on the user.
                _roomState.OnRoundStarted(playingUser.userId, 0, "tutorial", null, null);

                Statistic.SendTutorial("step_3_next_button_clicked");

                yield return _roomView.ProcessTutorial4_1Step();

                _roomState.OnRoundSpinned(0, "tutorial", playingUser.userId, userId);

                yield return _userIncreasedChanceSync;
                
                Statistic.SendTutorial("tutorialStep4IncreaseChanceButtonClicked");

                yield return _roomView.ProcessTutorial4_2Step();

                // After 3 seconds the other player's answer is posted, mirroring the user's stored
                // answer.
                CoroutinesHost.DelayedInvoke(3f,
                    () =>
                    { 
                        _roomState.OnPlayerAnswered((int)_playerAnswer, (int)_playerAnswer, playingUser.userId, userId, playingUser.userId, userId, 0, "tutorial", 0f);
                    }
                );
                // Waits up to 4 seconds, which leaves room for the delayed answer at 3 seconds.
                yield return _roomState.WaitAnswersAndTimeout(4f);

                yield return _roomView.ProcessTutorial4_3Step();
                
                OnStepCompleted(TutorialStep.Step_5);
                _currentStep = TutorialStep.Step_5;
                Statistic.Send(Statistics.LogKeys.tutorialProgress, 5.ToString(), string.Empty);
            }

            if (_data.state <= TutorialStep.Step_5)
            {
                yield return _roomView.ProcessTutorial5Step();
                // From here the profile screen drives the step. The loop polls once per frame
                // until SetProfileView supplies a view.
                _tutorialRequiredRoomView = false;
                while (_profileView == null)
                {
                    yield return new WaitForEndOfFrame();
                }

                yield return _profileView.ProcessTutorialStep5();

                OnStepCompleted(TutorialStep.Step_6);
                _currentStep = TutorialStep.Step_6;
                Statistic.Send(Statistics.LogKeys.tutorialProgress, 6.ToString(), string.Empty);

                // The run ends once step 6 is reached. Steps 6-7 run only on a later
                // InitializeRoom whose data state is past Step_5, which Initialize can raise from
                // _currentStep.
                _tutorialCoroutine = null;
                yield break;
            }
            else
            {
                // The room view is needed again for steps 6 and later.
                _tutorialRequiredRoomView = true;
            }

            if (_data.state <= TutorialStep.Step_6)
            {
                _userSendedGiftSync.Reset();

                yield return _roomView.ProcessTutorial6_1Step(playingUser.userId);

                // A staged gift of 7 items from playingUser to the user. The gift id is chosen by
                // the player's gender.
                GiftReceiver giftReceiver = new GiftReceiver()
                {
                    receiverId = userId,
                    gifts = new List<GiftGoodsPack>
                    {
                        new GiftGoodsPack { count = 7u, giftId = (ReadOnlySingletonMonoBehaviour<Stats.PlayerStats, Stats.PlayerStatsReadOnly>.readOnly.profile.gender
                        == Gender.Female) ? _data.giftIdFemale : _data.giftIdMale }
                    }
                };
                // Pauses 1 second before the gift arrives.
                yield return new WaitForSeconds(1f);
                _roomState.OnGiftsReceived(playingUser.userId, new List<GiftReceiver> { giftReceiver }, null);

                yield return _roomView.ProcessTutorial6_2Step(playingUser.userId);

                // Waits for the user to send a gift through OnGiftsSent. The gifts sent are passed
                // on to the next view step.
                yield return _userSendedGiftSync;
                yield return _roomView.ProcessTutorial6_3Step(playingUser.userId, _sentGifts);

                OnStepCompleted(TutorialStep.Step_7);
                _currentStep = TutorialStep.Step_7;
                Statistic.Send(Statistics.LogKeys.tutorialProgress, 7.ToString(), string.Empty);
            }

            if (_data.state <= TutorialStep.Step_7)
            {
                bool breakTutorial = false;
                // The view invokes this to break out of the tutorial. It sets the flag and
                // detaches the room view from room-state events; after the view step returns, the
                // flag ends the run without marking StepLast.
                System.Action onBreakTutorial = () =>
                {
                    breakTutorial = true;
                    _roomState.RemoveEventsDelegate(_roomView);
                };
                yield return _roomView.ProcessTutorial7Step(_data.coinsCount, onBreakTutorial);
                if (breakTutorial)
                {
                    _roomView.isTutorial = false;
                    _tutorialRequiredRoomView = false;
                    _roomState.isTutorial = false;
                    _tutorialCoroutine = null;
                    yield break;
                }

                OnStepCompleted(TutorialStep.StepLast);
                _currentStep = TutorialStep.StepLast;
                Statistic.SendTutorial("step_8_change_room_button_clicked");
            }

            // Also reached directly when the state is already past Step_7.
            Debug.Log("Tutorial completed!");
            Statistic.Send(Statistics.LogKeys.tutorialProgress, "end", string.Empty);
            _roomView.isTutorial = false;
            _tutorialRequiredRoomView = false;
            _tutorialCoroutine = null;
            SingletonMonoBehaviour<KissUI>.instance.CheckStartupDialogs(true);
            _roomState.isTutorial = false;
        }

        private void OnStepCompleted(TutorialStep step)
        {
            // Fire-and-forget request with no callbacks. The local step updates whatever the
            // server replies.
            _backendConnection.SendServerRequestAsync<TutorialSetStateRequest, JObject>(
                new TutorialSetStateRequest { state = (int)step },
                (System.Action<JObject>)null,
                (System.Action<string>)null
            );

            _currentStep = step;
        }
    }
}
