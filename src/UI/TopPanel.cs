/*
 * Drives the top-of-screen widget strip: a coins panel plus league, clan-league and contest stat
 * panels, each filled from PlayerStats.readOnly, GameConfig and SalesController. OnEnable attaches
 * handlers for stats, localization and x2 sale events, then runs every Check and Update method
 * once so the panels show the current state, and OnDisable detaches them. Each Check method
 * chooses a cup image, end time, caption and disabled state. Pending rewards from a finished
 * season take priority over the live season. Each Check method also re-attaches its own press and
 * status handlers with a remove-then-add pair, so repeated calls leave a single subscription.
 * Press handlers send a click statistic tagged with the place set through SetupStatisticPlace,
 * then open a rewards flow or load the matching screen behind the loading screen.
 */
using System;
using System.Linq;
using Kiss.Config;
using Kiss.Leagues;
using Kiss.Network;
using Kiss.Network.Events;
using Kiss.Sales;
using Kiss.Statistics;
using Kiss.Stats;
using Kiss.UI.Clans;
using Kiss.UI.Contest;
using Kiss.UI.Dialogs;
using Kiss.UI.Leagues;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI
{
    public class TopPanel : ValidateMonoBehaviour
    {
        [SerializeField]
        private CoinsPanel          _coinsPanel;
        [SerializeField]
        private LeagueStatPanelWithSuperVip _leaguePanel;
        [SerializeField]
        private ClubLeagueStatPanel _clubLeaguePanel;
        [SerializeField]
        private ContestStatPanel    _contestPanel;

        /// <summary>
        /// Place tag attached to click statistics; it stays null until SetupStatisticPlace runs,
        /// and while it is null or empty the league and contest press handlers log a warning
        /// instead of sending.
        /// </summary>
        private string _statisticPlace;

        public void SetupStatisticPlace(string place)
        {
            _statisticPlace = place;
        }

        /// <summary>
        /// Each panel is null-checked, so a prefab can leave any of the four serialized panels
        /// unassigned.
        /// </summary>
        public void BringToFront()
        {
            if (_leaguePanel != null) { _leaguePanel.BringToFront(); }
            if (_clubLeaguePanel != null) { _clubLeaguePanel.BringToFront(); }
            if (_contestPanel != null) { _contestPanel.BringToFront(); }
            if (_coinsPanel != null) { _coinsPanel.BringToFront(); }
        }
        
        public void PullBack()
        {
            if (_leaguePanel != null) { _leaguePanel.PullBack(); }
            if (_clubLeaguePanel != null) { _clubLeaguePanel.PullBack(); }
            if (_contestPanel != null) { _contestPanel.PullBack(); }
            if (_coinsPanel != null) { _coinsPanel.PullBack(); }
        }

        private void Awake()
        {
            // Registered in Awake and removed in OnDestroy rather than in OnEnable/OnDisable, so
            // backend widget events still reach this panel while it is disabled.
            BackendConnection.AddEventsListener<ChangeWidget>(ChangeWidget);
        }

        private void OnDestroy()
        {
            // The connection is looked up at destroy time, and the null-conditional skips removal
            // when no BackendConnection object is found.
            FindObjectOfType<BackendConnection>()?.RemoveListener<ChangeWidget>(ChangeWidget);
        }

        /// <summary>
        /// Only the "supervip" widget type is handled; every other widget type is ignored.
        /// </summary>
        private void ChangeWidget(ChangeWidget changeWidgetEvent)
        {
            if(changeWidgetEvent.widgetType == "supervip")
            {
                _leaguePanel.ShowSuperVip();
            }
        }

        /// <summary>
        /// Handlers are attached first and each panel is then refreshed once, because the events
        /// only report later changes. League and profile events are skipped when those stats are
        /// not loaded yet.
        /// </summary>
        private void OnEnable()
        {
            if (PlayerStats.readOnly != null)
            {
                if (PlayerStats.readOnly.league != null)
                {
                    // Delegates run in subscription order, and CheckLeagueWidget re-adds itself on
                    // every refresh. As a result it runs after OnLeagueStatusChanged, and its
                    // reward-aware disabled state overwrites the simpler one set there.
                    PlayerStats.readOnly.league.onStatusChanged += OnLeagueStatusChanged;
                    PlayerStats.readOnly.league.onStatusChanged += CheckLeagueWidget;
                    PlayerStats.readOnly.league.onRewardsChanged += CheckLeagueWidget;
                }
                if (PlayerStats.readOnly.profile != null)
                {
                    PlayerStats.readOnly.profile.onKissesCountChanged += CheckContestWidgetVisible;
                }
            }
            LocalizationData.instance.onLocalizationLoaded += CheckLeagueWidget;
            SalesController.instance.x2League.onStarted += UpdateLeagueX2;
            SalesController.instance.x2League.onCompleted += UpdateLeagueX2;
            SalesController.instance.x2ClanLeague.onStarted += UpdateClanLeagueX2;
            SalesController.instance.x2ClanLeague.onCompleted += UpdateClanLeagueX2;
            SalesController.instance.x2Contest.onStarted += UpdateContestLeagueX2;
            SalesController.instance.x2Contest.onCompleted += UpdateContestLeagueX2;

            CheckLeagueWidget();
            CheckClubLeagueWidget();
            CheckContestWidgetVisible();
            UpdateLeagueX2();
            UpdateClanLeagueX2();
            UpdateContestLeagueX2();
        }

        /// <summary>
        /// Besides undoing OnEnable, this also removes the clan-league status and contest reward
        /// handlers that the Check methods attach themselves.
        /// </summary>
        private void OnDisable()
        {
            if (PlayerStats.readOnly != null)
            {
                if (PlayerStats.readOnly.league != null)
                {
                    PlayerStats.readOnly.league.onStatusChanged -= OnLeagueStatusChanged;
                    PlayerStats.readOnly.league.onStatusChanged -= CheckLeagueWidget;
                    PlayerStats.readOnly.league.onRewardsChanged -= CheckLeagueWidget;
                }
                if (PlayerStats.readOnly.profile != null)
                {
                    PlayerStats.readOnly.profile.onKissesCountChanged -= CheckContestWidgetVisible;
                }
                if (PlayerStats.readOnly.clanLeague != null)
                {
                    PlayerStats.readOnly.clanLeague.statusChanged -= CheckClubLeagueWidget;
                }
                if (PlayerStats.readOnly.contestStats != null)
                {
                    PlayerStats.readOnly.contestStats.onRewardChanged -= CheckContestWidgetVisible;
                }
            }
            LocalizationData.instance.onLocalizationLoaded -= CheckLeagueWidget;
            SalesController.instance.x2League.onStarted -= UpdateLeagueX2;
            SalesController.instance.x2League.onCompleted -= UpdateLeagueX2;
            SalesController.instance.x2ClanLeague.onStarted -= UpdateClanLeagueX2;
            SalesController.instance.x2ClanLeague.onCompleted -= UpdateClanLeagueX2;
            SalesController.instance.x2Contest.onStarted -= UpdateContestLeagueX2;
            SalesController.instance.x2Contest.onCompleted -= UpdateContestLeagueX2;
        }

        /// <summary>
        /// Called on both the start and the completion of the x2 sale, so one method turns the
        /// shine on and off by reading isActive.
        /// </summary>
        private void UpdateLeagueX2()
        {
            _leaguePanel.shining = SalesController.instance.x2League.isActive;
        }
        
        private void UpdateClanLeagueX2()
        {
            _clubLeaguePanel.shining = SalesController.instance.x2ClanLeague.isActive;
        }

        private void UpdateContestLeagueX2()
        {
            _contestPanel.shining = SalesController.instance.x2Contest.isActive;
        }

        /// <summary>
        /// Derives the league status: a null league becomes unavailableInternal, and a kiss count
        /// below minKissesForLeagues overrides any status with unavailableNewbie. Example: with
        /// minKissesForLeagues 100, kissesCount 40 and an active league, the status becomes
        /// unavailableNewbie, so the panel is disabled unless rewards are pending.
        /// </summary>
        private void CheckLeagueWidget()
        {
            if (PlayerStats.readOnly == null)
            {
                UnityEngine.Debug.LogException(new Exception("PlayerStats.readOnly == null in TopPanel.CheckLeagueWidget"));
                return;
            }
            LeagueReadOnly league = PlayerStats.readOnly.league;
            // A missing profile counts as zero kisses, which lands in the newbie branch whenever
            // the threshold is above zero.
            ulong kisses = PlayerStats.readOnly.profile != null ? PlayerStats.readOnly.profile.kissesCount : 0;
            LeagueStatus status = league != null ? league.status : LeagueStatus.unavailableInternal;
            if (kisses < GameConfig.instance.minKissesForLeagues)
            {
                status = LeagueStatus.unavailableNewbie;
            }

            string additionalInfo = GetAdditionalTextForLeagueStatus(status);

            // When rewards exist, the cup shows the previous league from the first reward, and
            // endTime is left as it was.
            bool hasLeagueRewards = PlayerStats.readOnly.league != null && 
                                       PlayerStats.readOnly.league.rewards != null && 
                                       PlayerStats.readOnly.league.rewards.Count > 0;
            if (hasLeagueRewards)
            {
                _leaguePanel.leftImageUrl = GameConfig.instance.GetLeagueCupImageUrl((uint)PlayerStats.readOnly.league.rewards[0].prevLeagueId);
            }
            else
            {
                // Falls back to 1 when leaguesConfig is null or empty; otherwise it uses the
                // smallest configured leagueId.
                uint minLeagueId = 1;
                if (GameConfig.instance.leaguesConfig != null)
                {
                    if (GameConfig.instance.leaguesConfig.Count > 0)
                    {
                        minLeagueId = GameConfig.instance.leaguesConfig.Min(x => x.leagueId);
                    }
                }
                // Math.Max keeps the cup at no less than the lowest configured league. Example: a
                // leagueId of 0 with configured ids 2 to 5 shows cup 2; a null league uses max(1,
                // minLeagueId).
                _leaguePanel.leftImageUrl = GameConfig.instance.GetLeagueCupImageUrl(Math.Max((league != null ? league.leagueId : 1), minLeagueId));
                // expire is treated as seconds after referenceTime; a null league gives
                // referenceTime itself.
                _leaguePanel.endTime = GameConfig.instance.referenceTime + 
                                       TimeSpan.FromSeconds(league != null ? league.expire : 0);
            }
            _leaguePanel.additionalInfo = additionalInfo;
            // The panel is disabled only when the status is not active and no rewards wait, so
            // pending results stay clickable even for banned or newbie players.
            _leaguePanel.SetDisabled(status != LeagueStatus.active && !hasLeagueRewards);

            // The remove-then-add pair keeps exactly one OnLeaguesPressed handler on the panel,
            // however often this refresh runs.
            _leaguePanel.onPressed -= OnLeaguesPressed;
            _leaguePanel.onPressed += OnLeaguesPressed;

            if (league != null)
            {
                // OnEnable already attached this handler, so the pair keeps one subscription
                // instead of adding another on every status change.
                league.onStatusChanged -= CheckLeagueWidget;
                league.onStatusChanged += CheckLeagueWidget;
            }
        }
        
        /// <summary>
        /// Chooses among three images: the reward league, the current league for clan members, or
        /// the lowest league for players without a clan. A null clan league is treated as
        /// haventLeague.
        /// </summary>
        private void CheckClubLeagueWidget()
        {
            if (PlayerStats.readOnly == null)
            {
                UnityEngine.Debug.LogException(new Exception("PlayerStats.readOnly == null in TopPanel.CheckClubLeagueWidget"));
                return;
            }
            ClanLeagueReadOnly clanLeague = PlayerStats.readOnly.clanLeague;
            ClanLeagueConfig clanLeagueConfig = GameConfig.instance.clanLeagueConfig;
            ClanLeagueStatus status = clanLeague != null ? clanLeague.status : ClanLeagueStatus.haventLeague;
            string additionalInfo = GetAdditionalTextForClubLeagueStatus(status);
            
            // Falls back to 1 when the clan league config or its leagues list is null.
            var minClanLeagueId = clanLeagueConfig != null && clanLeagueConfig.leagues != null ? clanLeagueConfig.leagues.Min(x => x.leagueId) : 1;
            bool hasClanLeagueRewards = clanLeague != null && clanLeague.clanLeagueRewards != null && clanLeague.clanLeagueRewards.Count > 0;
            // The reward image also needs a non-null first reward and level. Otherwise it falls
            // through to the status branches, while hasClanLeagueRewards still drives the caption
            // and the disabled state.
            if (hasClanLeagueRewards && clanLeague.clanLeagueRewards[0] != null && clanLeague.clanLeagueRewards[0].LeagueRewardsLevel != null)
            {
                var clanLeagueId = clanLeague.clanLeagueRewards[0].LeagueRewardsLevel.leagueId;
                _clubLeaguePanel.leftImageUrl = GameConfig.instance.GetClanLeagueCupImageUrl(clanLeagueId);
            }
            else if (status != ClanLeagueStatus.haventClan)
            {
                // For clan members, the cup is at least the lowest configured league, and the end
                // time is referenceTime plus timeLeft seconds (zero when the clan league is null).
                _clubLeaguePanel.leftImageUrl = GameConfig.instance.GetClanLeagueCupImageUrl(Math.Max((clanLeague != null ? clanLeague.leagueId : 0), minClanLeagueId));
                _clubLeaguePanel.endTime = GameConfig.instance.referenceTime +
                                           TimeSpan.FromSeconds(clanLeague != null ? clanLeague.timeLeft : 0);
                
            }
            else
            {
                // Players without a clan see the lowest league's cup, and endTime is not updated.
                _clubLeaguePanel.leftImageUrl = GameConfig.instance.GetClanLeagueCupImageUrl(minClanLeagueId);
            }
                                   
            _clubLeaguePanel.additionalInfo = additionalInfo;
            // Same rule as the league panel: disabled only without rewards and outside the active
            // status.
            _clubLeaguePanel.SetDisabled(!hasClanLeagueRewards && status != ClanLeagueStatus.active);

            _clubLeaguePanel.onPressed -= OnClanLeaguesPressed;
            _clubLeaguePanel.onPressed += OnClanLeaguesPressed;

            if (clanLeague != null)
            {
                clanLeague.statusChanged -= CheckClubLeagueWidget;
                clanLeague.statusChanged += CheckClubLeagueWidget;
            }
        }
        
        /// <summary>
        /// Unlike the league panels, the contest panel is hidden outright when there is neither an
        /// active season nor a pending result. Results take precedence over the active season for
        /// the caption and image.
        /// </summary>
        private void CheckContestWidgetVisible()
        {
			if (PlayerStats.readOnly == null)
			{
				UnityEngine.Debug.LogException(new Exception("PlayerStats.readOnly == null in TopPanel.CheckContestWidgetVisible"));
				return;
			}

            ContestStatsReadOnly contestStats = PlayerStats.readOnly.contestStats;
            Kiss.Stats.Contest activeContest = contestStats != null ? contestStats.contest : null;
            
            // Counting as pending results requires non-empty rewards and also a loaded
            // contestAction with its leagues.
            bool hasContestResultsReward = PlayerStats.readOnly.contestStats != null && 
                                           PlayerStats.readOnly.contestStats.rewards != null &&
                                           PlayerStats.readOnly.contestStats.rewards.Count > 0 &&
                                           GameConfig.instance.contestAction != null &&
                                           GameConfig.instance.contestAction.leagues != null;

            bool hasActiveContestSeason = contestStats != null && 
                                          contestStats.isActive && 
                                          activeContest != null;
            // Cleared first so that an active season without rewards shows no leftover "Results"
            // caption from an earlier refresh.
            _contestPanel.additionalInfo = null;
            if (hasContestResultsReward)
            {
                _contestPanel.additionalInfo = LocalizationData.instance.GetString("league_results_status_widget_title", "Results");
                string imageUrl = GameConfig.instance.contests.GetContestImageUrl(PlayerStats.readOnly.contestStats.rewards[0].contestId);
                _contestPanel.leftImageUrl = imageUrl;
            }
            else if (hasActiveContestSeason)
            {
                // endTime is set even when the contests config is null; only the image update is
                // skipped in that case.
                DateTime finishTimeUtc = DateUtils.ConvertToDateTime(activeContest.finishTime);
                if (GameConfig.instance.contests != null)
                {
                    string imageUrl = GameConfig.instance.contests.GetContestImageUrl(activeContest.id);
                    _contestPanel.leftImageUrl = imageUrl;
                }
                _contestPanel.endTime = finishTimeUtc;
            }
            _contestPanel.gameObject.SetActive(hasActiveContestSeason || hasContestResultsReward);
            // Pending results always keep the panel enabled. Otherwise it is disabled when the
            // profile is missing or the kiss count is below minKissesForContest. Example: with a
            // minimum of 50 and 49 kisses, the panel is visible but disabled.
            _contestPanel.SetDisabled(!hasContestResultsReward && 
                                      (PlayerStats.readOnly.profile == null ||
                                       PlayerStats.readOnly.profile.kissesCount < GameConfig.instance.minKissesForContest));
            _contestPanel.onPressed -= OnContestPressed;
            _contestPanel.onPressed += OnContestPressed;

            // The reward handler is attached here rather than in OnEnable, so it appears only once
            // contestStats exist; the remove-then-add pair keeps it single.
            if (contestStats != null)
            {
                contestStats.onRewardChanged -= CheckContestWidgetVisible;
                contestStats.onRewardChanged += CheckContestWidgetVisible;
            }
        }

        /// <summary>
        /// Reward presence is rechecked at press time rather than taken from the last refresh.
        /// Pending rewards go to KissUI.CheckLeaguesReward; otherwise LeaguesScreen loads.
        /// </summary>
        private void OnLeaguesPressed()
        {
            if (!string.IsNullOrEmpty(_statisticPlace))
            {
                 Statistic.Send(LogKeys.leagueScreenClick, string.Empty, _statisticPlace);
            }
            else
            {
                UnityEngine.Debug.LogWarning("Place for statistic not set!");
            }
            
            bool hasLeagueRewards = PlayerStats.readOnly.league != null && 
                                    PlayerStats.readOnly.league.rewards != null && 
                                    PlayerStats.readOnly.league.rewards.Count > 0;

            if (hasLeagueRewards)
            {
                KissUI.instance.CheckLeaguesReward();
            }
            else
            {
                var task = new FunctionalTask(UIManager.instance.ShowScreenAsync<LeaguesScreen>);
                // The second argument is true only when LeaguesScreen is not cached yet.
                LoadingScreen.instance.Show(task, !UIManager.instance.IsScreenCached<LeaguesScreen>());
            }
        }
        
        private void OnClanLeaguesPressed()
        {
            // This sends the statistic even when _statisticPlace is null or empty, unlike the
            // league and contest handlers.
            Statistic.Send(LogKeys.clubLeagueWidgetPressed, string.Empty, _statisticPlace);
            
            ClanLeagueReadOnly clanLeague = PlayerStats.readOnly.clanLeague;
            bool hasClanLeagueRewards = clanLeague != null && 
                                        clanLeague.clanLeagueRewards != null && 
                                        clanLeague.clanLeagueRewards.Count > 0;
            ClanLeagueStatus status = clanLeague != null ? clanLeague.status : ClanLeagueStatus.haventLeague;

            // The branches mirror CheckClubLeagueWidget's image choice. Rewards open a dialog with
            // the first reward, clan members get ClanLeagueScreen with the place passed as its
            // parameter, and players without a clan get ClanSearchScreen.
            if (hasClanLeagueRewards)
            {
                ClanLeagueRewardsReadOnly rewards = clanLeague.clanLeagueRewards[0];
                UIManager.instance.ShowDialog<ClanLeagueRewardsDialog>(rewards);
            }
            else if (status != ClanLeagueStatus.haventClan)
            {
                var task = new FunctionalTaskWithParameter<object>(
                    UIManager.instance.ShowScreenAsync<ClanLeagueScreen>, 
                    _statisticPlace);
                LoadingScreen.instance.Show(task, !UIManager.instance.IsScreenCached<ClanLeagueScreen>());
            }
            else
            {
                var task = new FunctionalTask(UIManager.instance.ShowScreenAsync<ClanSearchScreen>);
                LoadingScreen.instance.Show(task, !UIManager.instance.IsScreenCached<ClanSearchScreen>());
            }
        }

        private void OnContestPressed()
        {
            if (!string.IsNullOrEmpty(_statisticPlace))
            {
                 Statistic.Send(LogKeys.contestScreenClick, string.Empty, _statisticPlace);
            }
            else
            {
                UnityEngine.Debug.LogWarning("Place for statistic not set!");
            }
            // Same results condition as CheckContestWidgetVisible, recomputed at press time.
            bool hasContestResultsReward = PlayerStats.readOnly.contestStats != null && 
                                           PlayerStats.readOnly.contestStats.rewards != null &&
                                           PlayerStats.readOnly.contestStats.rewards.Count > 0 &&
                                           GameConfig.instance.contestAction != null &&
                                           GameConfig.instance.contestAction.leagues != null;
            if (hasContestResultsReward)
            {
                KissUI.instance.CheckContestRewards();
            }
            else
            {
                var task = new FunctionalTask(UIManager.instance.ShowScreenAsync<ContestScreen>);
                LoadingScreen.instance.Show(task, !UIManager.instance.IsScreenCached<ContestScreen>());
            }
        }

        /// <summary>
        /// A lighter refresh on status change that ignores pending rewards and the kiss threshold.
        /// CheckLeagueWidget runs after it on the same event and sets the final caption and
        /// disabled state.
        /// </summary>
        private void OnLeagueStatusChanged()
        {
            var league = PlayerStats.readOnly.league;
            if (league != null)
            {
                var additionalInfo = GetAdditionalTextForLeagueStatus(league.status);
                _leaguePanel.additionalInfo = additionalInfo;
                _leaguePanel.SetDisabled(league.status != LeagueStatus.active);
            }
        }

        /// <summary>
        /// Priority order: pending rewards give "Results", too few kisses give the newbie caption
        /// whatever the status, and only then does the status switch apply. Active and unlisted
        /// statuses get an empty caption.
        /// </summary>
        private string GetAdditionalTextForLeagueStatus(LeagueStatus status)
        {
            bool hasLeagueRewards = PlayerStats.readOnly.league != null && 
                                    PlayerStats.readOnly.league.rewards != null && 
                                    PlayerStats.readOnly.league.rewards.Count > 0;
            
            if (hasLeagueRewards)
            {
                return LocalizationData.instance.GetString("league_results_status_widget_title", "Results");
            }
            
            ulong kisses = PlayerStats.readOnly.profile != null ? PlayerStats.readOnly.profile.kissesCount : 0;
            if (kisses < GameConfig.instance.minKissesForLeagues)
            {
                return LocalizationData.instance.GetString("league_newbie_status_widget_title", "Unavailable");
            }
            switch (status)
            {
                case LeagueStatus.waitingResults:
                    return LocalizationData.instance.GetString("league_waiting_results_status_widget_title", "Waiting");
                case LeagueStatus.unavailableBan:
                    return LocalizationData.instance.GetString("league_banned_status_widget_title", "Unavailable");
                case LeagueStatus.unavailableNewbie:
                    return LocalizationData.instance.GetString("league_newbie_status_widget_title", "Unavailable");
                case LeagueStatus.unavailableInternal:
                    return LocalizationData.instance.GetString("league_internal_status_widget_title", "Unavailable");
                default:
                    return string.Empty;
            }
        }
        
        /// <summary>
        /// Pending clan rewards give "Results" first. haventClan and haventLeague share the
        /// internal-unavailable caption, and every other status gets an empty string.
        /// </summary>
        private string GetAdditionalTextForClubLeagueStatus(ClanLeagueStatus status)
        {
            bool hasClanLeagueRewards = PlayerStats.readOnly.clanLeague != null && 
                                        PlayerStats.readOnly.clanLeague.clanLeagueRewards != null && 
                                        PlayerStats.readOnly.clanLeague.clanLeagueRewards.Count > 0;
            
            if (hasClanLeagueRewards)
            {
                return LocalizationData.instance.GetString("league_results_status_widget_title", "Results");
            }
            
            switch (status)
            {
                case ClanLeagueStatus.waitingResults:
                    return LocalizationData.instance.GetString("league_waiting_results_status_widget_title", "Waiting");
                case ClanLeagueStatus.haventClan:
                    return LocalizationData.instance.GetString("league_internal_status_widget_title", "Unavailable");
                case ClanLeagueStatus.haventLeague:
                    return LocalizationData.instance.GetString("league_internal_status_widget_title", "Unavailable");
                default:
                    return string.Empty;
            }
        }
    }
}
