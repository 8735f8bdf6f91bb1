/*
 * Screen model for the action league. OnShowing subscribes to controller and view events, and
 * OnHiding removes the same handlers. After showing, the view first gets its "recount"
 * placeholder, then the contest state is requested and passed to UpdateView. UpdateView either
 * shows the no-role placeholder layout or groups the users with DivideIntoSubgroups for the full
 * standings. Completion events for the prepare or main round request the contest state again, and
 * the view is redrawn when that request completes.
 */
using Kiss.ActionLeague;
using Kiss.Config;
using Kiss.Player;
using Kiss.Stats;
using Kiss.Statistics;
using Kiss.Utils;
using Mellemex.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Kiss.UI.ActionLeague
{
    [ScreenResource("ActionLeaguesScreen", typeof(ActionLeaguesScreenView))]
    public class ActionLeaguesScreen : AScreenViewModel<ActionLeaguesScreenView>
    {
        public override bool canGoBack
        {
            get { return true; }
        }

        /// <summary>
        /// Each subscription here has a matching removal in OnHiding. Both completion events share
        /// one handler.
        /// </summary>
        public override IEnumerator OnShowing(ProgressState state, object parameter = null)
        {
            _game.actionLeagueController.onTimerChaged += OnActionLeagueControllerTimerChaged;
            _view.onRulesButtonClicked += OnRulesButtonClicked;
            _view.onBackButtonClicked += OnBackButtonClicked;
            _view.onPlayerButtonClicked += OnPlayerButtonClicked;
            _game.actionLeagueController.onActionLeaguePrepareCompleatedReceived += OnActionLeagueCompleatedReceived;
            _game.actionLeagueController.onActionLeagueMainCompleatedReceived += OnActionLeagueCompleatedReceived;

            state.Complete();
            yield break;
        }

        /// <summary>
        /// The argument-less Initialize keeps the placeholder up while the request runs on 0.9 of
        /// the progress. The view is updated only after the request has completed.
        /// </summary>
        protected override IEnumerator OnPostShowing(ProgressState state)
        {
            _view.Initialize();
            var requestState = state.SubProgressWithResult<ContestStatsReadOnly>(0.9f);
            yield return state.SafeContinue(_game.actionLeagueController.GetActionContestState(requestState));
            requestState.Complete();

            UpdateView(requestState.result);
        }

        /// <summary>
        /// The string argument is not read. A task is built around GetActionContestState, and its
        /// onCompleted redraws the view with the fetched stats.
        /// </summary>
        private void OnActionLeagueCompleatedReceived(string obj)
        {
            var contestStateTask = new FunctionalTaskWithResult<ContestStatsReadOnly>(_game.actionLeagueController.GetActionContestState);
            contestStateTask.onCompleted += () =>
            {
                UpdateView(contestStateTask.result);
                contestStateTask = null;
            };
        }

        public override IEnumerator OnHiding(ProgressState state)
        {
            _game.actionLeagueController.onTimerChaged -= OnActionLeagueControllerTimerChaged;
            _view.onRulesButtonClicked -= OnRulesButtonClicked;
            _view.onBackButtonClicked -= OnBackButtonClicked;
            _view.onPlayerButtonClicked -= OnPlayerButtonClicked;
            _game.actionLeagueController.onActionLeaguePrepareCompleatedReceived -= OnActionLeagueCompleatedReceived;
            _game.actionLeagueController.onActionLeagueMainCompleatedReceived -= OnActionLeagueCompleatedReceived;

            return base.OnHiding(state);
        }

        /// <summary>
        /// Without an action state, or without a role, the placeholder overload is used, and its
        /// role argument is false in this branch. Otherwise the full standings are built.
        /// </summary>
        void UpdateView(ContestStatsReadOnly contestStats)
        {
            if (_game.playerStats.profile.actionState == null ||
                !_game.playerStats.profile.actionState.isIHaveRole)
            {
                _view.Initialize(_game.actionLeagueController.GetTimeLeft(),
                    _game.playerStats.profile.actionState != null && _game.playerStats.profile.actionState.isIHaveRole, contestStats.contest.isPrepare);

                // On the first visit without a role, the rules open once. The PlayerPrefs flag is
                // then set to 1 so later visits skip this.
                if (PlayerPrefs.GetInt(PlayerPrefsKeys.actionLeagueScreenShown, 0) == 0)
                {
                    OnRulesButtonClicked();
                    PlayerPrefs.SetInt(PlayerPrefsKeys.actionLeagueScreenShown, 1);
                }
            }
            else
            {
                List<ContestSubgroupReadOnly> readOnlyList = DivideIntoSubgroups(contestStats.users, contestStats.contest);
                _view.Initialize(_game.actionLeagueController.GetTimeLeft(),
                    (Sprite)_game.actionLeagueController.GetRoleIcon(_game.playerStats.profile.actionState),
                     _game.gameConfig.contestAction.leagues, contestStats,
                    readOnlyList);
            }
        }

        void OnActionLeagueControllerTimerChaged(TimeSpan time)
        {
            _view.UpdateTimer(time);
        }

        void OnBackButtonClicked()
        {
            FunctionalTask goBackTask = new FunctionalTask(SingletonMonoBehaviour<UIManager>.instance.ShowPreviousScreen);
            // The loading screen's flag is true only when the previous screen is not cached.
            SingletonMonoBehaviour<LoadingScreen>.instance.Show(goBackTask, !SingletonMonoBehaviour<UIManager>.instance.IsPreviousScreenCached());
        }

        /// <summary>
        /// The rules web view opens only if a profile exists and the rules template is not empty.
        /// Every "{userId}" in the template is replaced with the player's id.
        /// </summary>
        void OnRulesButtonClicked()
        {
            if (ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile != null && !string.IsNullOrEmpty(_game.gameConfig.actionsLeagueHelpRulesTemplate))
            {
                SingletonMonoBehaviour<KissUI>.instance.ShowWebView(_game.gameConfig.actionsLeagueHelpRulesTemplate.Replace("{userId}", ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.userId.ToString()));
            }
        }

        /// <summary>
        /// Logs the profile-open statistic with its source, then opens the profile screen through
        /// the loading screen, passing the clicked user as the screen parameter.
        /// </summary>
        void OnPlayerButtonClicked(ShortProfileReadOnly user)
        {
            Statistic.Send(LogKeys.profileOpen, string.Empty, "fromLeagueStars");
            var action = new FunctionalTaskWithParameter<object>(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<PlayerProfile.ProfileScreen>, user);
            SingletonMonoBehaviour<LoadingScreen>.instance.Show(action, true);
        }

        /// <summary>
        /// Without a contest, all users go into one subgroup that has no rewards. With a contest,
        /// five subgroups with places 1 to 5 are made, each with the reward entry whose place
        /// matches, or null if none matches. Users are walked in list order, and index holds the
        /// position in the list.
        /// </summary>
        List<ContestSubgroupReadOnly> DivideIntoSubgroups(List<ContestUserReadOnly> users, Stats.Contest contest)
        {
            const int maxGroupsCount = 5;
            List<ContestSubgroup> subgroups = new List<ContestSubgroup>();
            List<ContestSubgroupReadOnly> readonlySubgroups = new List<ContestSubgroupReadOnly>();
            if (contest == null)
            {
                ContestSubgroup subgroup = new ContestSubgroup();
                subgroups.Add(subgroup);

                for (int i = 0; i < users.Count; i++)
                {
                    subgroups[0].users.Add(users[i]);
                }
            }
            else
            {
                for (int i = 1; i <= maxGroupsCount; i++)
                {
                    ContestPrizes bestPrizes = contest.rewards.Find(prizes => prizes.place == i);
                    ContestSubgroup subgroup = new ContestSubgroup() { rewards = bestPrizes, place = i };
                    subgroups.Add(subgroup);
                }

                int index = 0;
                foreach (var user in users)
                {
                    // A user at position 0 to 3 with points at or above the limit gets the
                    // subgroup for that position. Everyone else goes to place 5. Example, limit
                    // 10, points 15, 12, 8, 20, 30: these go to places 1, 2, 5, 4 and 5.
                    if (user.user.contestPoints >= contest.limit && index < maxGroupsCount - 1)
                    {
                        // In a prepare round for a prepare-with-role player, the decrement cancels
                        // the increment below. Qualifying users then do not advance index, and
                        // they collect in place 1 while the index < 4 gate still holds.
                        if (_game.playerStats.profile.actionState.actionLeagueState == ActionLeagueStates.PrepareWithRole && contest.isPrepare)
                        {
                            index--;
                            subgroups[0].users.Add(user);
                        }
                        else
                        {
                            subgroups[index].users.Add(user);
                        }
                    }
                    else
                    {
                        subgroups[maxGroupsCount - 1].users.Add(user);
                    }
                    index++;
                }

                // Empty subgroups are dropped, except place 1, which stays even when empty. In the
                // example above, the place 3 subgroup is removed, leaving places 1, 2, 4 and 5.
                subgroups.RemoveAll(subgroup => subgroup.place > 1  && (subgroup.users == null || subgroup.users.Count == 0));
            }

            readonlySubgroups = subgroups.Select(subgroup => new ContestSubgroupReadOnly(subgroup)).ToList();
            return readonlySubgroups;
        }
    }
}
