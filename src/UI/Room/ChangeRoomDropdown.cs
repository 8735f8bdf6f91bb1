/*
 * Dropdown menu of room-change options (random, international, exit, join a friend, leave the join
 * queue) with a cooldown that disables room changes. A half-second loop started in Awake on
 * CoroutinesHost counts _changeTimer down and shows the seconds left. It also sets button
 * interactivity and closes the hard exit dropdown when the time runs out. Show sets the animator
 * flags and picks the visible buttons from config, the offline room state and the join queue flag.
 * Each press handler raises its event and then hides the menu.
 */
using System.Collections;
using Kiss.Config;
using Kiss.Player;
using Kiss.Stats;
using Kiss.UI.Dialogs;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Room
{
    [RequireComponent(typeof (Animator))]
    public class ChangeRoomDropdown : MonoBehaviour
    {
        [SerializeField] private TextWithImages _timerText;

        [SerializeField] private Button _randomButton;

        [SerializeField] private Button _internationalButton;

        [SerializeField] private Button _exitButton;

        [SerializeField] private Button _joinFriendButton;

        [SerializeField] private Button _leaveQuedeButton;

        [SerializeField] private GameObject _buttonTimerIcon;

        [SerializeField] private GameObject _joinQuedeBlock;

        [SerializeField] private InteractionsListView _interactionsListBlock;

        [SerializeField] private PlayerAvatar _friendAvatar;

        [SerializeField] private TextWithImages _friendName;

        [SerializeField] private HardExitDropdown _hardExitDrop;

        /// <summary>
        /// Drives the show/hide and timer animations through its "visible" and "timer" bool
        /// parameters.
        /// </summary>
        private Animator _animator;

        /// <summary>
        /// Seconds left before room changes unlock; it keeps falling below zero between resets, and
        /// any value at or below zero counts as expired.
        /// </summary>
        private float _changeTimer;

        private Coroutine _timerCoroutine;

        /// <summary>
        /// Set by LockExit and UnLockExit; it disables only the exit button, separately from the
        /// timer.
        /// </summary>
        private bool _lockExit;
        /// <summary>
        /// True between EnterJoinQueue and ExitJoinQueue; it swaps the join button for the queue
        /// block and is passed on to the interaction list.
        /// </summary>
        private bool _inJoinQueue;
        private ShortProfile _transitProfile;

        public void Show(bool internationalAvailable, JoinFriendDialogData interactionUsersData = null)
        {
            // Room-change buttons stay disabled until the cooldown ends; while the menu is active
            // the timer loop keeps them updated.
            bool timerIsOver = _changeTimer <= 0;

            _animator.SetBool("visible", true);
            _animator.SetBool("timer", _changeTimer > 0);

            // The international button is shown only when the caller allows it and the offline
            // room is off.
            _internationalButton.gameObject.SetActive(internationalAvailable && !SingletonMonoBehaviour<OfflineRoomController>.instance.offlineRoomEnabled);

            _randomButton.interactable = timerIsOver;
            _internationalButton.interactable = timerIsOver;
            _exitButton.interactable = !_lockExit;

            _buttonTimerIcon.SetActive(_changeTimer > 0);

            if (SingletonMonoBehaviour<GameConfig>.instance.interactionTopEnabled && !SingletonMonoBehaviour<OfflineRoomController>.instance.offlineRoomEnabled)
            {
                // The list is rebuilt only when data is passed; otherwise it keeps its previous
                // contents and only its interactivity is updated.
                if (interactionUsersData != null)
                    InitInteractionList(interactionUsersData);

                _interactionsListBlock.SetInteractive(timerIsOver);
            }
            else
            {
                _interactionsListBlock.gameObject.SetActive(false);
            }

            _joinFriendButton.gameObject.SetActive(!_inJoinQueue);
            _joinFriendButton.interactable = timerIsOver;
            _joinQuedeBlock.SetActive(_inJoinQueue);

            // Overrides the queue-based visibility above: the join button is hidden whenever
            // joining is off in config or the offline room is on.
            if (!SingletonMonoBehaviour<GameConfig>.instance.joinFriendEnable || SingletonMonoBehaviour<OfflineRoomController>.instance.offlineRoomEnabled)
                _joinFriendButton.gameObject.SetActive(false);
        }

        public void Hide()
        {
            _animator.SetBool("visible", false);
        }

        /// <summary>
        /// Can only extend the cooldown: with 4 seconds left, ResetTimer(2) keeps 4 and
        /// ResetTimer(10) sets 10.
        /// </summary>
        public void ResetTimer(float time)
        {
            if (time > _changeTimer)
                _changeTimer = time;

            // The animator flag is set only when the animator exists and is active, while the
            // timer icon is updated in every case.
            if (_animator != null && _animator.gameObject.activeInHierarchy)
                _animator.SetBool("timer", _changeTimer > 0);
            _buttonTimerIcon.SetActive(_changeTimer > 0);
        }


        public event System.Action onRandomRoomPressed;
        public event System.Action onInternationalRoomPressed;
        public event System.Action onExitRoomPressed;
        public event System.Action onJoinToFriendPressed;
        public event System.Action onLeaveJoiningQueuePressed;

        /// <summary>
        /// Button click targets: each one raises its event if anyone listens and then hides the
        /// menu.
        /// </summary>
        public void OnRandomRoomPressed()
        {
            if (onRandomRoomPressed != null)
                onRandomRoomPressed();

            Hide();
        }

        public void OnInternationalRoomPressed()
        {
            if (onInternationalRoomPressed != null)
                onInternationalRoomPressed();

            Hide();
        }

        public void OnExitRoomPressed()
        {
            if (onExitRoomPressed != null)
                onExitRoomPressed();

            Hide();
        }

        public void OnJoinFriendPressed()
        {
            if (onJoinToFriendPressed != null)
                onJoinToFriendPressed();

            Hide();
        }

        public void OnLeaveQueuePressed()
        {
            if (onLeaveJoiningQueuePressed != null)
                onLeaveJoiningQueuePressed();

            Hide();
        }

        public void LockExit()
        {
            _lockExit = true;
        }

        public void UnLockExit()
        {
            _lockExit = false;
        }

        public void EnterJoinQueue()
        {
            _inJoinQueue = true;
            // Requires friendToJoin to be set in player stats, because its photo and first name
            // fill the queue block.
            _friendAvatar.LoadAvatar(ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.friendToJoin.photo);
            _friendName.textWithImages = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.friendToJoin.firstName;
        }

        public void ExitJoinQueue()
        {
            _inJoinQueue = false;
        }

        #region unity callbacks

        private void Awake()
        {
            _animator = GetComponent<Animator>();
            // Started on CoroutinesHost rather than on this component; the loop checks
            // activeInHierarchy itself and touches the UI only while the menu is active.
            _timerCoroutine = CoroutinesHost.StartCoroutine(UpdateTimerLoop());
        }

        private void OnDestroy()
        {
            // Stopped here because the loop runs on the host and not on this component.
            if (_timerCoroutine != null)
                CoroutinesHost.StopCoroutine(_timerCoroutine);
            _timerCoroutine = null;
        }

        #endregion

        private void InitInteractionList(JoinFriendDialogData data)
        {
            _interactionsListBlock.Initialize(data, Hide,_inJoinQueue);
        }

        private IEnumerator UpdateTimerLoop()
        {
            while (true)
            {
                // Each pass removes half a second, to match the 0.5 s wait at the end of the loop.
                _changeTimer -= 0.5f;

                if (gameObject.activeInHierarchy)
                {
                    _animator.SetBool("timer", _changeTimer > 0);

                    if (_changeTimer > 0)
                    {
                        string timerText = LocalizationData.instance.GetString("room_exit_timer", "Room change will be available after: :time: <color=#EF2058FF>{value} sec</color>");
                        // Shows floor(timer + 1): 3.5 seconds left gives 4, 3.0 gives 4, and 0.5
                        // gives 1.
                        _timerText.textWithImages = timerText.Replace("{value}", Mathf.FloorToInt(_changeTimer + 1).ToString());
                    }

                    bool timerIsOver = _changeTimer <= 0;
                    _randomButton.interactable = timerIsOver;
                    _internationalButton.interactable = timerIsOver;
                    _joinFriendButton.interactable = timerIsOver;
                    _exitButton.interactable = !_lockExit;
                    _interactionsListBlock.SetInteractive(timerIsOver);
                    _buttonTimerIcon.SetActive(_changeTimer > 0);
                }


                // While the hard exit popup is shown it mirrors the countdown, and it hides itself
                // once the cooldown reaches zero.
                if (_hardExitDrop.IsShow())
                {
                    if(_changeTimer>0)
                    {
                        string exitTimer = LocalizationData.instance.GetString("unity_room_exit_popup_text","You are trying to leave the room.\nThe action will be available through: :time: <color=#EF2058FF>{value} sec </color>");
                        _hardExitDrop.timerText.textWithImages = exitTimer.Replace("{value}", Mathf.FloorToInt(_changeTimer + 1).ToString());
                    }else if(_changeTimer <=0 )
                    {
                        _hardExitDrop.Hide();
                    }
                }
                yield return new WaitForSeconds(0.5f);
            }
        }
    }
}
