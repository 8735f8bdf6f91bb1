/*
 * Runs the leagues page behind its view. On showing, it subscribes to pager, x2 league sale and
 * league-status events, and at once paints any league data already cached in player stats. After
 * the screen is shown, it starts a coroutine that requests all leagues and loads league stars in
 * parallel. It then hands the result to the view, caches it in player stats and fires a daily-task
 * trigger. OnHiding removes every subscription made in OnShowing and stops that coroutine.
 * Navigation wraps a UIManager call in a FunctionalTask and runs it through the loading screen.
 */
namespace Kiss.UI.Leagues
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using Mellemex.Utils;
    using Kiss.Config;
    using Kiss.Player;
    using Kiss.Statistics;
    using Kiss.Network;
    using Kiss.Basic;
    using Kiss.Stats;
    using Kiss.Leagues;
    using Kiss.Sales;
    using Kiss.UI.Common;
    using Kiss.UI.Dialogs;
    using Kiss.UI.Room;
    using Kiss.UI.Support;
    using Kiss.Utils;

    [ScreenResource("LeaguesScreen", typeof(LeaguesScreenView))]
    public class LeaguesScreen : AScreenViewModel<LeaguesScreenView>
    {
        /// <summary>
        /// Handle of the fetch coroutine. LoadDataAndInitialize stops the previous handle before
        /// storing a new one, and OnHiding stops it as well.
        /// </summary>
        Coroutine initializeCoroutine = null;

        public override bool canGoBack
        {
            get
            {
                return true;
            }
        }

        public override bool destroyingOnHide
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Each navigation method passes a flag that is the negation of the target screen's cached
        /// state, so an already cached target is shown with the flag false.
        /// </summary>
        public void GoPreviousScreen()
        {
            FunctionalTask task = new FunctionalTask(SingletonMonoBehaviour<UIManager>.instance.ShowPreviousScreen);

            SingletonMonoBehaviour<LoadingScreen>.instance.Show(task, !SingletonMonoBehaviour<UIManager>.instance.IsPreviousScreenCached(1));
        }

        public void GoToRoom()
        {
            FunctionalTask task = new FunctionalTask(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<RoomScreen>);

            SingletonMonoBehaviour<LoadingScreen>.instance.Show(task, !SingletonMonoBehaviour<UIManager>.instance.IsScreenCached<RoomScreen>());
        }

        public void GoToSupport()
        {
            FunctionalTask task = new FunctionalTask(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<FeedbackScreen>);
            
            SingletonMonoBehaviour<LoadingScreen>.instance.Show(task, !SingletonMonoBehaviour<UIManager>.instance.IsScreenCached<FeedbackScreen>());
        }

        /// <summary>
        /// Cached leagues are shown right away, so the page has content before the fresh fetch in
        /// OnPostShowing completes. The status subscription reruns the whole fetch on every league
        /// status change.
        /// </summary>
        public override IEnumerator OnShowing(ProgressState state, object parameter = null)
        {
            _view.scrollPager.onPageChanged += OnPageChanged;

            SingletonMonoBehaviour<SalesController>.instance.x2League.onStarted += OnSaleX2Fired;
            SingletonMonoBehaviour<SalesController>.instance.x2League.onCompleted += OnSaleX2Ended;

            // Set up here as well as on sale start, so a sale already running when the screen
            // opens is reflected.
            _view.saleSticker.Setup();

            if (_game.playerStats.isLeaguesCached)
            {
                _view.Initialize(_game.playerStats.leaguesStats.leagueGroup, _game.playerStats.leaguesStats.leagueTop);
            }

            LeagueReadOnly league = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.league;
            league.onStatusChanged += LoadDataAndInitialize;

            yield break;
        }

        /// <summary>
        /// Mirrors OnShowing subscription for subscription. Stopping the coroutine keeps a pending
        /// fetch from reaching the view after hiding.
        /// </summary>
        public override IEnumerator OnHiding(ProgressState state)
        {
            _view.scrollPager.onPageChanged -= OnPageChanged;
            
            SingletonMonoBehaviour<SalesController>.instance.x2League.onStarted -= OnSaleX2Fired;
            SingletonMonoBehaviour<SalesController>.instance.x2League.onCompleted -= OnSaleX2Ended;

            LeagueReadOnly league = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.league;
            league.onStatusChanged -= LoadDataAndInitialize;

            CoroutinesHost.StopCoroutine(initializeCoroutine);
            
            return base.OnHiding(state);
        }

        /// <summary>
        /// The fetch starts only once the screen is shown. Its response replaces whatever OnShowing
        /// painted from the cache.
        /// </summary>
        protected override IEnumerator OnPostShowing(ProgressState state)
        {
            LoadDataAndInitialize();

            yield break;
        }

        /// <summary>
        /// Stopping the earlier coroutine first means a status change during a fetch restarts it,
        /// instead of leaving two fetches that could initialize the view in either order.
        /// </summary>
        private void LoadDataAndInitialize()
        {
            if (initializeCoroutine != null)
            {
                CoroutinesHost.StopCoroutine(initializeCoroutine);
            }

            initializeCoroutine = CoroutinesHost.StartCoroutine(Initialize(new ProgressState()));
        }

        /// <summary>
        /// Only the leagues request decides success. On failure the view keeps what it already
        /// shows, and both caching and the daily-task trigger are skipped.
        /// </summary>
        private IEnumerator Initialize(ProgressState state)
        {
            FunctionalTaskWithResultAndParameter<LeagueGetAllResponse, LeagueGetAllRequest> leaguesRequestTask = new FunctionalTaskWithResultAndParameter<LeagueGetAllResponse, LeagueGetAllRequest>(_game.backendConnection.SendServerRequestAsync<LeagueGetAllRequest, LeagueGetAllResponse>, new LeagueGetAllRequest());
            FunctionalTask leagueStarsLoadTask = new FunctionalTask(_game.playerStats.LoadLeagueStars);
            ParallelTasks loadingTask = new ParallelTasks(new List<AsyncTask>() { leaguesRequestTask, leagueStarsLoadTask });
            yield return state.SafeContinue(loadingTask.ProcessTask());

            if (leaguesRequestTask.state == AsyncTask.State.Failed)
            {
                Debug.Log("LeaguesScreen: failed to get leagues:" + leaguesRequestTask.error);
                state.Complete();

                yield break;
            }

            // The view is updated before caching, and the cache is what the next OnShowing paints
            // immediately.
            _view.Initialize(leaguesRequestTask.result.group, leaguesRequestTask.result.top);
            _game.playerStats.CacheLeagues(leaguesRequestTask.result.group, leaguesRequestTask.result.top);

            CheckDailyTaskTrigger();

            state.Complete();
        }

        private void CheckDailyTaskTrigger()
        {
            GameConfig config = SingletonMonoBehaviour<GameConfig>.instance;

            if (config.dailyTaskEnabled)
            {
                // Fire-and-forget: the response is neither awaited nor read, and nothing is sent
                // when daily tasks are disabled in config.
                _game.backendConnection.SendServerRequestAsync<DailyTaskTriggerRequest, Newtonsoft.Json.Linq.JObject>(new DailyTaskTriggerRequest() { trigger = "leagues.main" });
            }
        }
        
        private void OnPageChanged(int page)
        {
            // Page 0 is the main league tab and page 1 the common top; any other index sends no
            // statistic.
            switch (page)
            {
                case 0:
                    Statistic.Send(LogKeys.leagueMainTabClick);
                    break;
                case 1:
                    Statistic.Send(LogKeys.leagueCommonTopTabClick);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A sale start reruns Setup so the sticker matches the new sale. A sale end only hides it.
        /// </summary>
        private void OnSaleX2Fired()
        {
            _view.saleSticker.Setup();
        }

        private void OnSaleX2Ended()
        {
            _view.saleSticker.isVisible = false;
        }
    }
}
