/*
 * View for the action league screen, with three Initialize forms. The first is a recount
 * placeholder. The second is a no-role layout with an info or wait placeholder and the timer in
 * the second container. The third is the full standings, with the scroll group visible, a footer
 * row for the player and one panel per subgroup. Every form calls Setup first to hide the optional
 * panels and placeholders. While shown, the subgroup panels' clicks are forwarded to the events
 * the screen model handles.
 */
using Kiss.ActionLeague;
using Kiss.Basic;
using Kiss.Config;
using Kiss.Player;
using Kiss.Stats;
using Kiss.UI.Common;
using Kiss.UI.Leagues;
using Kiss.Utils;
using Mellemex.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.ActionLeague
{
    public class ActionLeaguesScreenView : SpinnerLoadingScreen<ActionLeaguesScreen>
    {
        /// <summary>
        /// Raised from button and panel clicks; ActionLeaguesScreen subscribes to these.
        /// </summary>
        public event Action<ShortProfileReadOnly> onPlayerButtonClicked;
        public event Action onBackButtonClicked;
        public event Action onRulesButtonClicked;

        [Header("Controls")]
        [SerializeField]
        private GameObject _prepareTourTitle;
        [SerializeField]
        private ImageEx _contestImage;
        [SerializeField]
        private UnityEngine.UI.Text _contestNameText;
        /// <summary>
        /// Index 0 holds the timer in the standings layout and index 1 in the no-role layout, so at
        /// least two containers are needed.
        /// </summary>
        [SerializeField]
        private Transform[] _timerContainers;
        [SerializeField]
        private GameObject _contestTimerGO;
        [SerializeField]
        private UnityEngine.UI.Text _contestTimer;
        [SerializeField]
        private Button _backButton;
        [SerializeField]
        private Button _rulesButton;

        [SerializeField]
        private Animator _scrollGroupAnimator;
        /// <summary>
        /// The leaders panel shows place 1, or any reward-less subgroup other than places 4 and 5.
        /// Middle, last, final and others show places 2, 3, 4 and 5.
        /// </summary>
        [SerializeField]
        private ActionLeagueSubgroupView _leadersSubgroupView;
        [SerializeField]
        private ActionLeagueSubgroupView _middleSubgroupView;
        [SerializeField]
        private ActionLeagueSubgroupView _lastSubgroupView;
        [SerializeField]
        private ActionLeagueSubgroupView _finalSubgroupView;
        [SerializeField]
        private ActionLeagueSubgroupView _othersSubgroupView;
        [SerializeField]
        private RectTransform _leadersSubgroupsSeparator;
        [SerializeField]
        private RectTransform _othersSubgroupsSeparator;

        [SerializeField]
        private LeagueStarsRewardsInfoPopup _leagueRewardsInfoPopup;

        [SerializeField]
        private PlayerActionLeagueSlotView _footer;

        [Header("Prefabs")]
        [SerializeField]
        private PlayerActionLeagueSlotView _playerSlotPrefab;

        /// <summary>
        /// Set only by the full Initialize. SetupFooter and SetupGroups read these fields, so they
        /// must be assigned before those calls.
        /// </summary>
        private ContestStatsReadOnly _contestStats;
        private List<ContestSubgroupReadOnly> _subgroups;

        #region Placeholders

        [Header("Placeholders")]
        [SerializeField]
        private GameObject _waitPlaceholder;
        [SerializeField]
        private GameObject _errorPlaceholder;
        [SerializeField]
        private UnityEngine.UI.Text _errorPlaceholderText;
        #endregion

        /// <summary>
        /// Recount state: the timer and scroll group are hidden, and the error placeholder carries
        /// the localized "recount" text.
        /// </summary>
        public void Initialize()
        {
            Setup();

            _contestTimerGO.SetActive(false);
            _scrollGroupAnimator.SetBool("visible", false);

            _errorPlaceholder.SetActive(true);
            _errorPlaceholderText.text = LocalizationData.instance.GetString("unity_actions_league_processing_placeholder_text",
                "Wait, there is a recount of the league action.");
        }

        /// <summary>
        /// No-role layout: the timer sits in container 1, and the standings stay hidden.
        /// </summary>
        public void Initialize(TimeSpan time, bool actionStateIsIHaveRole, bool contestIsPrepare)
        {
            Setup();

            _contestTimerGO.SetActive(true);
            _contestTimerGO.transform.SetParent(_timerContainers[1]);
            _scrollGroupAnimator.SetBool("visible", false);
            _contestTimer.text = time.FormatTimeLeft();

            // In a prepare round the info text shows the first configured action's limit, or "0"
            // when the action list is null. Outside prepare the wait placeholder is shown instead.
            // With a role, neither placeholder stays on, because Setup hid both.
            if (!actionStateIsIHaveRole && contestIsPrepare)
            {
                var count = "0";
                if (SingletonMonoBehaviour<GameConfig>.instance.contestAction.actions != null)
                {
                    // If the list is not null it needs at least one entry.
                    count = SingletonMonoBehaviour<GameConfig>.instance.contestAction.actions[0].limit.ToString();
                }
                _errorPlaceholder.SetActive(true);
                _errorPlaceholderText.text = LocalizationData.instance.GetString("unity_actions_league_info_placeholder_text", "To start the competition, you must perform {count} one time the same action (give five, hug, slap or push).")
                    .Replace("{count}", count);
            }
            else if (!actionStateIsIHaveRole && !contestIsPrepare)
            {
                _waitPlaceholder.SetActive(true);
            }
            _prepareTourTitle.SetActive(contestIsPrepare);
        }

        /// <summary>
        /// Full standings layout. The timer moves to container 0, and the stats and subgroups are
        /// stored for the footer and group setup.
        /// </summary>
        public void Initialize(TimeSpan time, Sprite contestSprite, List<Kiss.Config.Leagues> leagues, ContestStatsReadOnly contestStats, List<ContestSubgroupReadOnly> subgroups)
        {
            Setup();

            _contestTimerGO.SetActive(true);
            _contestTimerGO.transform.SetParent(_timerContainers[0]);
            _scrollGroupAnimator.SetBool("visible", true);

            _contestStats = contestStats;
            _subgroups = subgroups;

            if (SingletonMonoBehaviour<GameConfig>.instance.contestAction != null)
            {
                // The contest sprite is applied only when the contest action config exists.
                _contestImage.sprite = contestSprite;
            }

            // The contest id with every "_prepare" removed is matched against league codes. The
            // result is used without a null check, so a matching league is expected.
            var league = leagues.Find(x => x.code == _contestStats.contest.id.Replace("_prepare", string.Empty));
            _contestNameText.text = LocalizationData.instance.GetString("you_in_some_league", "You're in {league}").Replace("{league}", league.namePrepositional);

            var timeSpan = time;
            _contestTimer.text = timeSpan.FormatTimeLeft();

            // The footer is set up before the groups, and both read the fields assigned above.
            SetupFooter();
            SetupGroups();
            _prepareTourTitle.SetActive(contestStats != null && contestStats.contest != null && contestStats.contest.isPrepare);
        }

        /// <summary>
        /// Clearing the rules listener before adding it keeps repeated Initialize calls from
        /// stacking handlers. All panels except leaders, the others separator and both placeholders
        /// are switched off, so every layout starts from the same base.
        /// </summary>
        void Setup()
        {
            _rulesButton.onClick.RemoveAllListeners();
            _rulesButton.onClick.AddListener(() => onRulesButtonClicked.Dispatch());

            _othersSubgroupView.gameObject.SetActive(false);
            _middleSubgroupView.gameObject.SetActive(false);
            _lastSubgroupView.gameObject.SetActive(false);
            _finalSubgroupView.gameObject.SetActive(false);
            _othersSubgroupsSeparator.gameObject.SetActive(false);

            _errorPlaceholder.SetActive(false);
            _waitPlaceholder.SetActive(false);
        }

        /// <summary>
        /// The others panel has no rewards subscription, only player clicks. OnHide removes exactly
        /// these handlers.
        /// </summary>
        protected override void OnShow()
        {
            _leadersSubgroupView.onRewardsButtonClicked += OnShowRewardsInfoPopup;
            _middleSubgroupView.onRewardsButtonClicked += OnShowRewardsInfoPopup;
            _lastSubgroupView.onRewardsButtonClicked += OnShowRewardsInfoPopup;
            _finalSubgroupView.onRewardsButtonClicked += OnShowRewardsInfoPopup;

            _leadersSubgroupView.onPlayerButtonClicked += OnPlayerButtonClicked;
            _middleSubgroupView.onPlayerButtonClicked += OnPlayerButtonClicked;
            _lastSubgroupView.onPlayerButtonClicked += OnPlayerButtonClicked;
            _finalSubgroupView.onPlayerButtonClicked += OnPlayerButtonClicked;
            _othersSubgroupView.onPlayerButtonClicked += OnPlayerButtonClicked;
        }

        protected override void OnHide()
        {
            _leadersSubgroupView.onRewardsButtonClicked -= OnShowRewardsInfoPopup;
            _middleSubgroupView.onRewardsButtonClicked -= OnShowRewardsInfoPopup;
            _lastSubgroupView.onRewardsButtonClicked -= OnShowRewardsInfoPopup;
            _finalSubgroupView.onRewardsButtonClicked -= OnShowRewardsInfoPopup;

            _leadersSubgroupView.onPlayerButtonClicked -= OnPlayerButtonClicked;
            _middleSubgroupView.onPlayerButtonClicked -= OnPlayerButtonClicked;
            _lastSubgroupView.onPlayerButtonClicked -= OnPlayerButtonClicked;
            _finalSubgroupView.onPlayerButtonClicked -= OnPlayerButtonClicked;
            _othersSubgroupView.onPlayerButtonClicked -= OnPlayerButtonClicked;

            base.OnHide();
        }

        /// <summary>
        /// The back button is wired once here, not in each Initialize.
        /// </summary>
        void Awake()
        {
            _backButton.onClick.RemoveAllListeners();
            _backButton.onClick.AddListener(() => onBackButtonClicked.Dispatch());
        }

        void OnPlayerButtonClicked(ShortProfileReadOnly user)
        {
            onPlayerButtonClicked.Dispatch(user);
        }

        void OnShowRewardsInfoPopup(Prizes prizes, Rect rect)
        {
            _leagueRewardsInfoPopup.Show(prizes, rect);
        }

        public void UpdateTimer(TimeSpan time)
        {
            _contestTimer.text = time.FormatTimeLeft();
        }

        /// <summary>
        /// Without a profile the footer stays hidden. Otherwise Select yields the player's entry,
        /// or null, for each subgroup, and Find takes the first non-null entry. Because ToList
        /// scans every subgroup, selectedSubgroup ends as the last subgroup in which the player
        /// appears.
        /// </summary>
        private void SetupFooter()
        {
            _footer.gameObject.SetActive(ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile != null);
            if (ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile == null)
            {
                return;
            }
            ContestSubgroupReadOnly selectedSubgroup = null;
            ContestUserReadOnly profilePlayerInfo = _subgroups.Select(subgroup =>
            {
                foreach (ContestUserReadOnly user in subgroup.users)
                {
                    if (user.user.userId == ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.userId)
                    {
                        selectedSubgroup = subgroup;
                        return user;
                    }
                }
                return null;
            }).ToList().Find(user => user != null);

            if (profilePlayerInfo == null)
            {
                _footer.gameObject.SetActive(false);
                return;
            }
            else
            {
                _footer.gameObject.SetActive(true);
            }

            // Place and points are cast to int. The row is always marked as selected, and the
            // place shows only when the player's subgroup has rewards.
            _footer.Initialize(profilePlayerInfo, (int)profilePlayerInfo.place, (int)profilePlayerInfo.user.contestPoints, SingletonMonoBehaviour<ActionLeagueController>.instance.GetPointsIcon(), true, selectedSubgroup != null && selectedSubgroup.rewards != null);
        }

        /// <summary>
        /// Panels are chosen by rewards and place number. A subgroup that has rewards is drawn only
        /// for places 1 to 3.
        /// </summary>
        private void SetupGroups()
        {
            foreach (var subgroup in _subgroups)
            {
                if (subgroup.rewards == null)
                {
                    // Reward-less places: place 4 uses the final panel, place 5 uses the others
                    // panel only if it has users, and any other place goes to leaders with the
                    // flag set to true.
                    if (subgroup.place == 4)
                    {
                        _finalSubgroupView.gameObject.SetActive(true);
                        _finalSubgroupView.SetData(subgroup, false);
                    }
                    else if (subgroup.place == 5 && subgroup.users.Count > 0)
                    {
                        var separatorText = _othersSubgroupsSeparator.GetComponentInChildren<Text>();
                        // The separator text shows the contest's point limit. If the text
                        // component or the contest is missing, an error is logged and the
                        // separator is still shown.
                        if (separatorText != null && _contestStats != null && _contestStats.contest != null)
                        {
                            uint limit = _contestStats.contest.limit;
                            separatorText.text = LocalizationData.instance.GetString("contest_earn_n_points", "Earn {amount} points", limit)
                                .Replace("{amount}", limit.ToString());
                        }
                        else
                        {
                            Debug.LogError("ContestScreenView: can't set separator's text - cant find component!", _othersSubgroupsSeparator.gameObject);
                        }

                        _othersSubgroupsSeparator.gameObject.SetActive(true);
                        _othersSubgroupView.gameObject.SetActive(true);
                        // Moved to the end of its parent so the others panel is laid out below the
                        // rest.
                        _othersSubgroupView.transform.SetAsLastSibling();
                        _othersSubgroupView.SetData(subgroup, false);
                    }
                    else
                    {
                        _leadersSubgroupView.SetData(subgroup, true);
                    }
                }
                else if (subgroup.place == 1)
                {
                    _leadersSubgroupView.SetData(subgroup, false);
                }
                else if (subgroup.place == 2)
                {
                    _middleSubgroupView.gameObject.SetActive(true);
                    _middleSubgroupView.SetData(subgroup, false);
                }
                else if (subgroup.place == 3)
                {
                    _lastSubgroupView.gameObject.SetActive(true);
                    _lastSubgroupView.SetData(subgroup, false);
                }
            }
        }
    }
}
