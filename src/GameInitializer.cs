/*
 * Boots the game client: on start it wires every controller into one shared Game container, then
 * drives a chain of coroutines that check internet reachability, log into a social network,
 * connect the backend, load options, profile, contest, sale slides and translations in parallel,
 * and finally open the lobby or room screen. Progress flows through ProgressState objects; each
 * step takes a weighted sub-progress, and most failure paths still call Complete so the loading
 * task can end. Two WaitCallback gates coordinate later work: _optionsLoaded opens when GameConfig
 * reports options loaded, and _gameInitializedSync opens when TryConnect finishes. That second
 * gate lets new players start on bundled template data while the real data loads afterwards.
 * Failed connections retry quickly, then show a dialog and keep retrying with growing delays until
 * they succeed or the user responds.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Kiss.ActionItems;
using Kiss.ActionLeague;
using Kiss.Advertisement;
using Kiss.Config;
using Kiss.InGameNotification;
using Kiss.Network;
using Kiss.Player;
using Kiss.Room;
using Kiss.Stats;
using Kiss.Statistics;
using Kiss.UI;
using Kiss.UI.Authorization;
using Kiss.UI.CoinsStore;
using Kiss.UI.Dialogs;
using Kiss.UI.Room;
using Kiss.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Mellemex.EventLog.Utils;
using Mellemex.Socnet;
using Mellemex.Utils;
using UnityEngine;
using Kiss.IAP;
using Kiss.Sales;
using System;
using System.Threading;
using BestHTTP;
using WaitCallback = Mellemex.Utils.WaitCallback;

namespace Kiss
{
    /// <summary>
    /// Unity adds these components to this GameObject automatically, so the GetComponent lookups
    /// for RoomState, UIManager, BackendConnection and MobilePayments in InitializeDependencies
    /// find them. Components fetched there with GetComponent but not listed here, such as
    /// PushNotifications or MagicBoxesController, must be placed on the same GameObject by hand, or
    /// their SetupDependencies calls hit a null reference; SessionStatsHandler is fetched the same
    /// way in TryConnectGameServer.
    /// </summary>
    [RequireComponent(typeof(RoomState))]
    [RequireComponent(typeof(BackendConnection))]
    [RequireComponent(typeof(BackendConnectionSettings))]
    [RequireComponent(typeof(SocialNetwork))]
    [RequireComponent(typeof(UIManager))]
    [RequireComponent(typeof(MobilePayments))]
    [RequireComponent(typeof(KissUI))]
    public sealed class GameInitializer : MonoBehaviour
    {
        /// <summary>
        /// Number of quick retries made by CheckInternet, TryConnectSocialNetwork and
        /// TryConnectBackend before they fall back to a dialog, each one waiting
        /// connectRetryDelay[0] seconds. With 0, CheckInternet skips its first checks and shows the
        /// dialog at once, then still completes on its first loop pass if the network is reachable.
        /// </summary>
        public int connectRetryCount = 5;
        /// <summary>
        /// Delays in seconds for the dialog-phase loops: the index climbs by one per failed attempt
        /// and then stays on the last element, so {1, 3, 5} gives waits of 1, 3, 5, 5, 5 after
        /// successive failures. Element 0 is also the wait for every quick retry and before the
        /// first dialog-phase attempt, so the array needs at least one element.
        /// </summary>
        public int[] connectRetryDelay;

        /// <summary>
        /// Container of controller references; InitializeDependencies fills it, and many
        /// controllers receive it whole through SetupDependencies.
        /// </summary>
        private Game _game = new Game();
        /// <summary>
        /// Closed at the start of TryConnect and in Logout, opened at the end of TryConnect; the
        /// AfterInitialization coroutines and the deferred loads for new players wait on it, so
        /// their real data is fetched only after TryConnect has finished its screen change.
        /// </summary>
        private WaitCallback _gameInitializedSync = new WaitCallback();
        /// <summary>
        /// Opened by GameConfig's optionsLoaded event, subscribed in InitializeDependencies, and
        /// closed in Logout; InitializeIap and InitializeServerTime wait on it.
        /// </summary>
        private WaitCallback _optionsLoaded = new WaitCallback();

        /// <summary>
        /// Set by OnSocialNetworkWasSelected; TryConnect reads it to send the auth statistics and
        /// clears it afterwards, so they are sent once per choice.
        /// </summary>
        private bool _socialNetworkWasSelected;

        /// <summary>
        /// Shape of the JSON error text from a failed backend reconnect, parsed in
        /// TryConnectBackend; only code is read, and only to compare it with bannedCode.
        /// </summary>
        private class ErrorMessage
        {
            public const int bannedCode = 110;
            public int code;
            public string message = string.Empty;
        }

        /// <summary>
        /// Caps rendering at 60 frames per second and keeps the device screen from sleeping while
        /// the game runs.
        /// </summary>
        private void Awake()
        {
            Application.targetFrameRate = 60;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        /// <summary>
        /// Order matters: the one-time prefs cleanup runs before any controller is wired, and
        /// InitializeDependencies must run before InitializeGame or OnServerSelected because both
        /// rely on _game. InitializeServerTime is started here but waits on _optionsLoaded, so it
        /// finishes whenever options first arrive.
        /// </summary>
        private void Start()
        {
            PerformanceStatistics.instance.TrackLoadingTime("Begin");
            CheckUnity2018ClearingPrefs();
            ConfigureBestHTTP();
            InitializeDependencies();
            StartCoroutine(InitializeServerTime());
            // With selectServerOnStart set, nothing loads until OnServerSelected runs the same
            // initialization task.
            if (BackendConnectionSettings.instance.selectServerOnStart)
            {
                DebugUtils.instance.ShowSelectServerDialog();
            }
            else
            {
                var initializationTask = new FunctionalTask(InitializeGame);
                LoadingScreen.instance.Show(initializationTask, true, true);
            }
        }

        /// <summary>
        /// Resumes the path Start skipped when selectServerOnStart was set: runs InitializeGame
        /// under the loading screen, then hides the server dialog.
        /// </summary>
        public void OnServerSelected()
        {
            var initializationTask = new FunctionalTask(InitializeGame);
            LoadingScreen.instance.Show(initializationTask, true, true);
            DebugUtils.instance.HideSelectServerDialog();
        }

        /// <summary>
        /// These public properties forward to static settings in Statistic and KissNotifications;
        /// each setter logs the new value as a remote setting before storing it, and each getter
        /// reads the static value, so every instance sees the same value.
        /// </summary>
        public bool errorsLogginsEnabled
        {
            get { return Statistic.enabledErrorsLogging; }
            set
            {
                Debug.Log("Remote setting: enabledErrorsLogging = " + value);
                Statistic.enabledErrorsLogging = value;
            }
        }

        public int errorsLoggingMaxLength
        {
            get { return Statistic.maxErrorDescriptionLength; }
            set
            {
                Debug.Log("Remote setting: errorsLoggingMaxLength = " + value);
                Statistic.maxErrorDescriptionLength = value;
            }
        }

        public bool trackFBPurchases
        {
            get { return Statistic.trackFBPurchases; }
            set
            {
                Debug.Log("Remote setting: trackFBPurchases = " + value);
                Statistic.trackFBPurchases = value;
            }
        }

        public bool enableOfflineNotifications
        {
            get { return KissNotifications.enableOfflineNotifications; }
            set
            {
                Debug.Log("Remote setting: enableOfflineNotifications = " + value);
                KissNotifications.enableOfflineNotifications = value;
            }
        }

        public bool enablePerformanceLogging
        {
            get { return Statistic.enabledPerformanceLogging; }
            set
            {
                Debug.Log("Remote setting: enablePerformanceLogging = " + value);
                Statistic.enabledPerformanceLogging = value;
            }
        }

        /// <summary>
        /// Collects components from this GameObject with GetComponent and from the scene with
        /// FindObjectOfType, creates the plain controllers, stores them all in _game, and only then
        /// calls SetupDependencies, so every controller receives fully assigned references.
        /// FindObjectOfType gives null when no such object exists, so PlayerStats, GameConfig,
        /// UnityDeeplinks and KissUI must be present in the scene.
        /// </summary>
        private void InitializeDependencies()
        {
            _game.gameInitializer = this;

            // Kept in a local so it can be set up below; it is the same object stored in
            // _game.roomController.
            RoomController roomController = new RoomController();

            _game.roomState = GetComponent<RoomState>();
            _game.uiManager = GetComponent<UIManager>();
            _game.playerStats = FindObjectOfType<PlayerStats>();
            _game.backendConnection = GetComponent<BackendConnection>();
            _game.mobilePayments = GetComponent<MobilePayments>();
            _game.gameConfig = FindObjectOfType<GameConfig>();
            _game.pushNotifications = GetComponent<PushNotifications>();
            _game.roomController = roomController;
            _game.tutorialRoomController = new TutorialRoomController();
            _game.unityDeeplinks = FindObjectOfType<UnityDeeplinks>();
            _game.kissDialogs = FindObjectOfType<KissUI>();
            _game.giftsController = new GiftsController();
            _game.magicBoxesController = GetComponent<MagicBoxesController>();
            _game.salesSliderController = GetComponent<SalesSliderController>();
            _game.offersController = GetComponent<OffersController>();
            _game.niceOffersController = GetComponent<NiceOffersController>();
            _game.offlineRoomController = GetComponent<OfflineRoomController>();
            _game.salesController = GetComponent<SalesController>();
            _game.advertising = GetComponent<Advertising>();
            _game.clans = new ClansController();
            _game.albumsController = new AlbumsController();
            _game.translatorController = new TranslatorController();
            _game.messagesController = new MessagesController();
            _game.actionLeagueController = GetComponent<ActionLeagueController>();
            _game.actionItemsController = GetComponent<ActionItemsController>();
            _game.kingOfTheRoomController = new KingOfTheRoomController();
            _game.dailyTaskController = new DailyTaskController();

            // Subscribed before any options request starts, so the gate opens on the first load;
            // Logout does not unsubscribe, so later loads open the gate again.
            GameConfig.instance.optionsLoaded += _optionsLoaded.Continue;

            // The view must be on this GameObject, since its isVerboseLoggingEnabled is read right
            // away by the builder chain below.
            IInGameNotificationControllerView inGameNotificationControllerView = GetComponent<InGameNotificationControllerView>();
            // Built before the SetupDependencies calls because roomController, giftsController,
            // clans, actionLeagueController and translatorController each receive it. The builder
            // registers one processor per notification kind, and the timing values are passed
            // through as given.
            _game.inGameNotificationController = new InGameNotificationController(InGameNotificationSettingBuilder
                                                 .CreateInGameNotificationSetting(_game, inGameNotificationControllerView)
                                                 .AddMessageNotificationProcessor()
                                                 .AddKissNotificationProcessor()
                                                 .AddGiftNotificationProcessor()
                                                 .AddChatNotificationProcessor()
                                                 .AddRewardNotificationProcessor()
                                                 .AddAlbumStickerNotificationProcessor()
                                                 .AddTextNotificationProcessor()
                                                 .AddRoleNotificationProcessor()
                                                 .AddMentorNotificationProcessor()
                                                 .AddVerboseLogging(inGameNotificationControllerView.isVerboseLoggingEnabled)
                                                 .AddNotificationMoveTime(0.2f)
                                                 .AddNotificationAppearingDelay(7f)
                                                 .AddAlbumStickerFlushDelay(0.2f)
                                                 .AddNotificationCollapsingSwipeMaxTime(0.6f)
                                                 .AddNotificationCollapsingSwipeMinOffset(20f)
                                                 .AddNotificationCollapsingSpeed(10f)
                                                 .Build());

            // Cross-wiring runs only after every field of _game is assigned, since several of
            // these calls receive the whole container.
            roomController.SetupDependencies(_game.roomState, _game.backendConnection, _game.playerStats, _game.inGameNotificationController);
            _game.tutorialRoomController.SetupDependencies(_game.roomState, _game.backendConnection);
            _game.playerStats.SetupDependencies(_game.backendConnection, _game.clans, _game.dailyTaskController);
            _game.backendConnection.SetupDependencies(_game.playerStats);
            _game.mobilePayments.SetupDependencies(_game.backendConnection, _game.uiManager);
            _game.uiManager.SetupDependencies(_game);
            _game.roomState.SetupDependencies(_game.playerStats);
            _game.pushNotifications.SetupDependencies(_game.backendConnection);
            _game.unityDeeplinks.SetupDependencies(_game);
            _game.giftsController.SetupDependencies(_game.backendConnection, _game.playerStats, _game.inGameNotificationController);
            _game.gameConfig.SetupDependencies(_game);
            _game.magicBoxesController.SetupDependencies(_game);
            _game.salesSliderController.SetupDependencies(_game);
            _game.salesController.SetupDependencies(_game);
            _game.offersController.SetupDependencies(_game);
            _game.niceOffersController.SetupDependencies(_game.backendConnection);
            _game.clans.SetupDependencies(_game.backendConnection, _game.playerStats, _game.inGameNotificationController);
            _game.actionLeagueController.SetupDependencies(_game.backendConnection, _game.playerStats, _game.gameConfig, _game.inGameNotificationController);
            _game.albumsController.SetupDependencies(_game);
            _game.translatorController.SetupDependencies(_game.backendConnection, _game.inGameNotificationController);
            _game.messagesController.SetupDependencies(_game);
            _game.actionItemsController.SetupDependencies(_game.backendConnection, _game.gameConfig, _game.playerStats);
            // Any later loss of the backend connection sends the player to the waiting screen
            // through OnConnectionLost.
            _game.backendConnection.onConnectionLost += OnConnectionLost;
            _game.kissDialogs.SetupDependencies(_game);
            _game.advertising.SetupDependencies(_game);
            _game.kingOfTheRoomController.SetupDependencies(_game);
            _game.offlineRoomController.SetupDependencies(_game.backendConnection, _game.roomController);
            _game.dailyTaskController.SetupDependencies(_game.backendConnection, _game.playerStats);

            // Gives the static Statistic the same backend connection the game uses.
            Statistic.backendConnection = _game.backendConnection;
        }

        /// <summary>
        /// Top-level loading task. Progress weights are 0.1 for prelogin data, 0.1 for social
        /// network setup, and 0.9 for either the authorization screen or TryConnect. With no
        /// remembered network the player goes straight to the authorization screen and the
        /// remaining steps are skipped.
        /// </summary>
        private IEnumerator InitializeGame(ProgressState state)
        {
            PerformanceStatistics.instance.TrackLoadingTime("Run initialize task");
            Debug.Log("Initializing game...");

            yield return state.SafeContinue(GameConfig.instance.PreloginData(state.SubProgress(0.1f)));

            yield return state.SafeContinue(SocialNetwork.instance.Initialize(state.SubProgress(0.1f)));
            PerformanceStatistics.instance.TrackLoadingTime("Socnet initialized");
            Statistic.Send(LogKeys.loadingProgress, LoadingProgressPhases.primaryInitialization.ToString(), string.Empty);

            // Empty means no network was stored from an earlier session.
            SocnetType lastLogged = SocialNetwork.instance.GetLastLoggedNetwork();
            if (lastLogged == SocnetType.Empty)
            {
                Debug.Log("No last logged socnet stored in prefs, showing select socnet screen");
                yield return state.SafeContinue(UIManager.instance.ShowScreenAsync<AuthorizationScreen>(state.SubProgress(0.9f)));
                PerformanceStatistics.instance.TrackLoadingTime("Gone to authorization");
                state.Complete();
                yield break;
            }

            yield return state.SafeContinue(TryConnect(state.SubProgress(0.9f), lastLogged));
            PerformanceStatistics.instance.TrackLoadingTime("Connected");

            // TryConnect's outcome is not checked here; bank icons, the bank dialog and the
            // advertising ID request run whether or not connecting succeeded.
            BankPackIconsData.Preload();
            PerformanceStatistics.instance.TrackLoadingTime("Text images loaded");

            _game.uiManager.PreloadDialog<BankDialog>();
            PerformanceStatistics.instance.TrackLoadingTime("Bank dialog loaded and all done");
            TrySendAdvertisingId();
            Debug.Log("Game initialized!");
        }

        /// <summary>
        /// Marks that the coming TryConnect follows an explicit network choice, so it reports
        /// authSuccess and authSuccessAndLoad.
        /// </summary>
        public void OnSocialNetworkWasSelected()
        {
            _socialNetworkWasSelected = true;
        }

        /// <summary>
        /// Closes _gameInitializedSync at its start and reopens it only at its end. The early exits
        /// on no internet or on a failed social login return without reopening it, so deferred
        /// loads keep waiting until a later TryConnect completes. A logged-in network leads on to
        /// TryConnectGameServer; a current network still Empty after login leads to the
        /// authorization screen.
        /// </summary>
        public IEnumerator TryConnect(ProgressState state, SocnetType socnet)
        {
            Debug.Log("Try connect game");
            _gameInitializedSync.Reset();

            // A near-zero weight: the reachability check adds almost nothing to the reported
            // progress.
            yield return state.SafeContinue(CheckInternet(state.SubProgress(0.001f), true));
            PerformanceStatistics.instance.TrackLoadingTime("Checked internet");
            if (state.isFailed)
            {
                Statistic.SendError(ErrorsKeys.noInternet, string.Empty);
                state.Complete();
                yield break;
            }

            yield return state.SafeContinue(TryConnectSocialNetwork(state.SubProgress(0.1f), socnet));
            PerformanceStatistics.instance.TrackLoadingTime("Socnet connected");
            if (state.isFailed)
            {
                Statistic.SendError(ErrorsKeys.cantConnectSocnet, socnet.ToString(), new Dictionary<string, IntOrString>{ { "reason", state.error.Truncate(200) } });
                state.Complete();
                yield break;
            }
            // Times game loading from a successful social login; the interval is cancelled if the
            // game server connection fails and completed otherwise. On the authorization-screen
            // branch it is neither completed nor cancelled here.
            PerformanceStatistics.instance.StartInterval(PerformanceKeys.gameLoadingTime);

            PushNotifications.instance.InitEvents();
            if (SocialNetwork.instance.currentSocnet == SocnetType.Empty)
            {
                Debug.Log("Social networks isn't logged, showing select socnet screen");
                yield return state.SafeContinue(UIManager.instance.ShowScreenAsync<AuthorizationScreen>(state.SubProgress(0.7f)));
                PerformanceStatistics.instance.TrackLoadingTime("Gone to authorization");
            }
            else
            {
                Statistic.Send(LogKeys.loadingProgress, LoadingProgressPhases.socnetLogin.ToString(), string.Empty);
                // authSuccess goes out only when the player picked the network in this session;
                // authSuccessAndLoad follows after the game server attempt.
                if (_socialNetworkWasSelected)
                {
                    Statistic.Send(LogKeys.authSuccess, socnet.ToString(), string.Empty);
                }

                yield return state.SafeContinue(TryConnectGameServer(state.SubProgress(0.9f), true));
                PerformanceStatistics.instance.TrackLoadingTime("Connected game server");
                if (state.isFailed)
                {
                    PerformanceStatistics.instance.CancelInterval(PerformanceKeys.gameLoadingTime);
                    Statistic.SendError(ErrorsKeys.cantConnectGameServer, state.error);
                    Debug.LogException(new Exception("Failed to connect game server: " + state.error));
                    // On a failed server connection the player lands on the authorization screen
                    // instead of the lobby or room.
                    yield return state.SafeContinue(UIManager.instance.ShowScreenAsync<AuthorizationScreen>(state.SubProgress(0.1f)));
                }
                else
                {
                    PerformanceStatistics.instance.CompleteInterval(PerformanceKeys.gameLoadingTime);
                }
            }

            state.Complete();
            KissUI.instance.CheckStartupDialogs(false);
            PerformanceStatistics.instance.TrackLoadingTime("Checked startup dialogs");

            if (_socialNetworkWasSelected)
            {
                Statistic.Send(LogKeys.authSuccessAndLoad, socnet.ToString(), string.Empty);
                _socialNetworkWasSelected = false;
            }

            Statistic.Send(LogKeys.loadingProgress, LoadingProgressPhases.connectComplete.ToString(), string.Empty);
            Debug.Log("Game connected");
            // Reached on every path past the social login, including a failed game server
            // connection, so deferred loads for new players start even then.
            _gameInitializedSync.Continue();
        }

        /// <summary>
        /// Logs in over three phases: one attempt, then up to connectRetryCount quick retries each
        /// after connectRetryDelay[0] seconds, skipped when the user cancelled the login, then an
        /// error dialog. After the dialog, a cancelled login only waits for the user to choose
        /// another network; any other failure keeps retrying on the escalating connectRetryDelay
        /// schedule until a login succeeds or the user chooses another network. state.error records
        /// a stop caused by the user.
        /// </summary>
        public IEnumerator TryConnectSocialNetwork(ProgressState state, SocnetType socnet)
        {
            ProgressState loginState = state.SeparateSubProgress(1.0f);
            yield return state.SafeContinue(SocialNetwork.instance.LoginAsync(socnet, loginState));
            if (loginState.isSuccess)
            {
                state.Complete();
                yield break;
            }
            // Sent once after the first failed attempt, before any retry.
            Statistic.SendError(ErrorsKeys.cantConnectSocnetBeforeRetry, socnet.ToString());

            if (!loginState.isCanceled)
            {
                for (int i = 0; i < connectRetryCount; ++i)
                {
                    Debug.LogError("Failed to login social network, retrying...");
                    yield return new WaitForSeconds(connectRetryDelay[0]);
                    loginState = new ProgressState();
                    yield return state.SafeContinue(SocialNetwork.instance.LoginAsync(socnet, loginState));
                    if (loginState.isSuccess)
                    {
                        state.Complete();
                        yield break;
                    }
                }
            }
            Debug.LogError("Failed to connect social network! " + loginState.error);

            // Set by the dialog's choose-other-network callback; both wait loops below poll it.
            bool choosingOtherSocnet = false;
            var showParams = new SocnetConnectionErrorDialog.ShowParameters {
                description = loginState.error,
                onChooseOtherSocnet = () => choosingOtherSocnet = true
            };
            UIManager.instance.ShowDialog<SocnetConnectionErrorDialog>(showParams);
            if (loginState.isCanceled)
            {
                // Polls once per frame with no timeout, so the coroutine stays here until the user
                // picks another network.
                while (!choosingOtherSocnet)
                {
                    yield return new WaitForEndOfFrame();
                }
                state.error = "Cancelled by user";
                state.Complete();
                yield break;
            }

            yield return new WaitForSeconds(connectRetryDelay[0]);
            int retryCount = 0;
            while (!choosingOtherSocnet)
            {
                loginState = new ProgressState();
                yield return state.SafeContinue(SocialNetwork.instance.LoginAsync(socnet, loginState));
                // The dialog is hidden only when a retry gets through; the loop condition is
                // rechecked after each wait.
                if (!loginState.isFailed)
                {
                    UIManager.instance.HideDialog<SocnetConnectionErrorDialog>();
                    state.Complete();
                    yield break;
                }
                Debug.LogError("Still failed to login social network, retrying...");

                yield return new WaitForSeconds(connectRetryDelay[retryCount]);
                // Stops climbing at the last index, so the array is never read past its end.
                if (retryCount < connectRetryDelay.Length - 1)
                {
                    retryCount++;
                }
            }

            state.error = "Stopping retrying because user going to change socnet";
            state.Complete();
        }

        /// <summary>
        /// Connects to the game server and loads startup data: a reachability check, the backend
        /// connection, then five requests in parallel under a 0.7 weight. A failed options, user,
        /// contest or sale slides task ends the method with that error sent to statistics;
        /// translation failures are handled inside GetTranslationsNow instead. On success it starts
        /// background loads and services, then picks the first screen.
        /// </summary>
        public IEnumerator TryConnectGameServer(ProgressState state, bool showErrors = true)
        {
            // With showErrors false, CheckInternet and TryConnectBackend show no dialog, so their
            // retry button never appears and their loops can only end by connecting.
            yield return state.SafeContinue(CheckInternet(state.SubProgress(0.001f), showErrors));
            if (state.isFailed)
            {
                Statistic.SendError(ErrorsKeys.noInternet, string.Empty);
                state.Complete();
                yield break;
            }
            PerformanceStatistics.instance.TrackLoadingTime("Checked internet");

            yield return state.SafeContinue(TryConnectBackend(state.SubProgress(0.1f), showErrors));
            if (state.isFailed)
            {
                Statistic.SendError(ErrorsKeys.cantConnectBackend, state.error);
                state.Complete();
                yield break;
            }
            PerformanceStatistics.instance.TrackLoadingTime("Connected backend");
            Statistic.Send(LogKeys.loadingProgress, LoadingProgressPhases.backendConnect.ToString(), string.Empty);

            // Each onCompleted handler records a loading-progress phase as its own task finishes.
            FunctionalTask getOptionsTask = new FunctionalTask(GetOptions);
            getOptionsTask.onCompleted += () => Statistic.Send(LogKeys.loadingProgress, LoadingProgressPhases.getOptions.ToString(), string.Empty);

            FunctionalTask getUserTask = new FunctionalTask(GetUser);
            getUserTask.onCompleted += () => Statistic.Send(LogKeys.loadingProgress, LoadingProgressPhases.getUser.ToString(), string.Empty);

            FunctionalTask getContestTask = new FunctionalTask(GetContest);
            getContestTask.onCompleted += () => Statistic.Send(LogKeys.loadingProgress, LoadingProgressPhases.getContest.ToString(), string.Empty);

            FunctionalTask loadSaleSlidesTask = new FunctionalTask(LoadSaleSlidesList);
            loadSaleSlidesTask.onCompleted += () => Statistic.Send(LogKeys.loadingProgress, LoadingProgressPhases.getSaleSlides.ToString(), string.Empty);

            FunctionalTask getTranslationsTask = new FunctionalTask(GetTranslations);

            // Preload lobby screen
            UIManager.instance.PreloadScreen<LobbyScreen>();
            // The lobby screen is asked to preload just before these start; the five tasks are
            // grouped so they run side by side under one 0.7 share of progress.
            ParallelTasks parallelTasks = new ParallelTasks(new List<AsyncTask>
            {
                getOptionsTask,
                getUserTask,
                getContestTask,
                loadSaleSlidesTask,
                getTranslationsTask
            });
            yield return state.SafeContinue(parallelTasks.ProcessTask(state.SubProgress(0.7f)));
            PerformanceStatistics.instance.TrackLoadingTime("Parallel immediate tasks finished");

            // Checked in a fixed order and stops at the first failure, so only that one is
            // reported even when several tasks failed.
            if (getOptionsTask.state == AsyncTask.State.Failed)
            {
                Statistic.SendError(ErrorsKeys.cantGetOptions, getOptionsTask.error);
                state.Complete();
                yield break;
            }

            if (getUserTask.state == AsyncTask.State.Failed)
            {
                Statistic.SendError(ErrorsKeys.cantGetUser, getUserTask.error);
                state.Complete();
                yield break;
            }

            if (getContestTask.state == AsyncTask.State.Failed)
            {
                Statistic.SendError(ErrorsKeys.cantGetContest, getContestTask.error);
                state.Complete();
                yield break;
            }

            if (loadSaleSlidesTask.state == AsyncTask.State.Failed)
            {
                Statistic.SendError(ErrorsKeys.cantGetSaleSlides, loadSaleSlidesTask.error);
                state.Complete();
                yield break;
            }

            // Inventory, contacts, albums, magic boxes and purchases load in the background from
            // here; for new players they wait until TryConnect reopens _gameInitializedSync.
            RunParallelLoadsTasks();
            _game.actionLeagueController.Initialize();
            PerformanceStatistics.instance.TrackLoadingTime("Ran parallel tasks");

            // Subscribed before CheckInitialization, so the startup notification schedule is
            // checked once push notifications report they are initialized.
            PushNotifications.instance.onInitialized += KissNotifications.CheckStartupNotificationsSchedule;
            PushNotifications.instance.CheckInitialization();
            Advertising.instance.Initialize();
            GetComponent<SessionStatsHandler>().NewSessionBegin();
            PerformanceStatistics.instance.TrackLoadingTime("Advertisement initialized");

            // A deep link that opened another screen takes precedence; otherwise RoomStatus.Meta
            // sends the player to the lobby and any other status to the room.
            bool linkedToOtherScreen = _game.unityDeeplinks.CheckLinkingToScreen();
            if (!linkedToOtherScreen && _game.playerStats.state == RoomStatus.Meta)
            {
                Debug.Log("Game logged to:" + SocialNetwork.instance.currentSocnet + ", going to lobby");
                yield return state.SafeContinue(UIManager.instance.ShowScreenAsync<LobbyScreen>(state.SubProgress(0.2f), false));
                PerformanceStatistics.instance.TrackLoadingTime("Gone to lobby");
            }
            else if (!linkedToOtherScreen)
            {
                Debug.Log("Game logged to:" + SocialNetwork.instance.currentSocnet + ", going to room");
                yield return state.SafeContinue(UIManager.instance.ShowScreenAsync<RoomScreen>(state.SubProgress(0.2f), false));
                PerformanceStatistics.instance.TrackLoadingTime("Gone to room");
            }
            // Sent on every path past the task checks, including when a deep link chose the
            // screen.
            Statistic.Send(LogKeys.loadingProgress, LoadingProgressPhases.successfullyLoaded.ToString(), string.Empty);
        }

        /// <summary>
        /// One-time prefs cleanup guarded by a marker key: once the marker exists the method
        /// returns at once, so the listed keys are deleted at most once per prefs store. The marker
        /// is written first, and Start calls this before InitializeDependencies wires any
        /// controller.
        /// </summary>
        private void CheckUnity2018ClearingPrefs()
        {
            const string passedKey = "unity2018_prefs_cleared";
            if (PlayerPrefs.HasKey(passedKey))
            {
                return;
            }

            PlayerPrefs.SetInt(passedKey, 1);
            PlayerPrefs.DeleteKey(PlayerPrefsKeys.taskRewardAdsRepeatTime);
            PlayerPrefs.DeleteKey(PlayerPrefsKeys.magicBoxEnableTime);
            PlayerPrefs.DeleteKey(PlayerPrefsKeys.magicalKissShownDate);
            PlayerPrefs.DeleteKey(PlayerPrefsKeys.coinsBonusSalePromoShownDate);
            PlayerPrefs.DeleteKey(PlayerPrefsKeys.christmasPromoShownDate);
            PlayerPrefs.DeleteKey(PlayerPrefsKeys.magicBoxLastShowingTime);
            PlayerPrefs.DeleteKey(PlayerPrefsKeys.coinsSalePromoShownDate);
            PlayerPrefs.DeleteKey(PlayerPrefsKeys.registeredTime);
            PlayerPrefs.DeleteKey(PlayerPrefsKeys.rateUsShowedDate);
            PlayerPrefs.DeleteKey(PlayerPrefsKeys.rateUsShowedDate);
        }

        /// <summary>
        /// New players defer these loads until _gameInitializedSync opens after TryConnect;
        /// returning players start them at once.
        /// </summary>
        private void RunParallelLoadsTasks()
        {
            if (_game.playerStats.isNewPlayer)
            {
                CoroutinesHost.StartCoroutine(RunParallelLoadsTasksAfterInitialization());
            }
            else
            {
                RunParallelLoadsTasksNow();
            }
        }

        private IEnumerator RunParallelLoadsTasksAfterInitialization()
        {
            yield return _gameInitializedSync;
            RunParallelLoadsTasksNow();
        }

        /// <summary>
        /// Starts the six loads together and returns without waiting for them or checking their
        /// results; InitializeIap inside also waits on _optionsLoaded.
        /// </summary>
        private void RunParallelLoadsTasksNow()
        {
            ParallelTasks parallelTasks = new ParallelTasks(new List<AsyncTask>
            {
                new FunctionalTask(InitializeIap),
                new FunctionalTask(_game.magicBoxesController.Initialize),
                new FunctionalTask(_game.playerStats.contacts.Load),
                new FunctionalTask(_game.playerStats.LoadInventory),
                new FunctionalTask(_game.playerStats.LoadEffectsInventory),
                new FunctionalTask(_game.playerStats.albums.Load),
            });
            parallelTasks.Start();
        }

        /// <summary>
        /// Resets config, player, payment, dialog and sales state and closes both gates, so
        /// anything that waits on them blocks until the next connect and options load. With
        /// reloginType Empty the social network is logged out first; with a concrete type the
        /// logout is skipped and the type is handed to the authorization screen as its target.
        /// Screens are unloaded only after the authorization screen is shown.
        /// </summary>
        public IEnumerator Logout(ProgressState state, SocnetType reloginType)
        {
            _game.gameConfig.Reset();
            _game.playerStats.Reset();
            _game.mobilePayments.Reset();
            _game.kissDialogs.Reset();
            _game.magicBoxesController.Reset();
            _game.salesSliderController.Reset();
            _game.salesController.Reset();

            if (_gameInitializedSync != null)
            {
                _gameInitializedSync.Reset();
            }
            if (_optionsLoaded != null)
            {
                _optionsLoaded.Reset();
            }

            if (reloginType == SocnetType.Empty)
            {
                yield return state.SafeContinue(SocialNetwork.instance.LogoutAsync(state.SubProgress(0.5f)));
            }

            yield return state.SafeContinue(UIManager.instance.ShowScreenAsync<AuthorizationScreen>(state.SubProgress(0.5f), new AuthSocnetParameter { targetType = reloginType }));

            UIManager.instance.UnloadAllScreens();
        }

        /// <summary>
        /// Checks reachability up to connectRetryCount times, connectRetryDelay[0] seconds apart;
        /// BackendConnectionSettings.testNoInternet makes every check fail. After that it shows
        /// NoInternetDialog only when showErrors is set, and keeps polling on the escalating
        /// schedule until the network returns or the user presses retry, which ends the method with
        /// state.error set.
        /// </summary>
        private IEnumerator CheckInternet(ProgressState state, bool showErrors = true)
        {
            for (int i = 0; i < connectRetryCount; ++i)
            {
                if (Application.internetReachability != NetworkReachability.NotReachable && !BackendConnectionSettings.instance.testNoInternet)
                {
                    state.Complete();
                    yield break;
                }
                yield return new WaitForSeconds(connectRetryDelay[0]);
            }
            Debug.LogError("No internet!");

            // Flipped by the dialog's retry button; the wait loop reads it at the top of each
            // pass.
            bool reconnectinByUser = false;

            var showParams = new NoInternetDialog.ShowParameters
            {
                description = "No internet",
                onRetry = () => reconnectinByUser = true
            };
            if (showErrors)
            {
                UIManager.instance.ShowDialog<NoInternetDialog>(showParams);
            }

            yield return new WaitForSeconds(connectRetryDelay[0]);
            int retryCount = 0;
            while (!reconnectinByUser)
            {
                if (Application.internetReachability != NetworkReachability.NotReachable && !BackendConnectionSettings.instance.testNoInternet)
                {
                    // Hidden here even when showErrors kept the dialog from being shown.
                    UIManager.instance.HideDialog<NoInternetDialog>();
                    state.Complete();
                    yield break;
                }
                Debug.LogError("Still no internet...");

                yield return new WaitForSeconds(connectRetryDelay[retryCount]);
                if (retryCount < connectRetryDelay.Length - 1)
                {
                    retryCount++;
                }
            }

            state.error = "Stopping retrying because user pressed retry";
            state.Complete();
        }

        /// <summary>
        /// Unity returns the advertising identifier later through the SendAdvertisingId callback.
        /// </summary>
        private void TrySendAdvertisingId()
        {
            Debug.LogWarning("TrySendAdvertisingId");
            Application.RequestAdvertisingIdentifierAsync(SendAdvertisingId);
        }

        /// <summary>
        /// Callback for Application.RequestAdvertisingIdentifierAsync. The ID is sent only when
        /// trackingEnabled is true; the request is fired without a progress state and its reply is
        /// not read here.
        /// </summary>
        void SendAdvertisingId(string advertisingId, bool trackingEnabled, string error)   
        {
            Debug.LogWarning("advertisingId " + advertisingId + "trackingEnabled" + trackingEnabled + "error:" + error);
            if (trackingEnabled)
            {
                AdvertisingIdSaveRequest requestParams = new AdvertisingIdSaveRequest() { adId = advertisingId };
                _game.backendConnection.SendServerRequestAsync<AdvertisingIdSaveRequest, JObject>(requestParams);
            }
        }

        /// <summary>
        /// Reconnects the backend with the same three phases as the other connectors: one attempt,
        /// connectRetryCount quick retries, then a dialog with escalating retries until success or
        /// the user presses retry. Before retrying, the error text is parsed as ErrorMessage; when
        /// its code equals bannedCode the banned dialog is shown and the coroutine yields on a new
        /// WaitCallback that nothing in this method continues, so it stops at that point.
        /// </summary>
        private IEnumerator TryConnectBackend(ProgressState state, bool showErrors = true)
        {
            ProgressState connectState = state.SeparateSubProgress(1.0f);
            yield return connectState.SafeContinue(_game.backendConnection.Reconnect(connectState));
            if (connectState.isSuccess)
            {
                state.Complete();
                yield break;
            }

            ErrorMessage errorMsg = null;
            try
            {
                // CheckAdditionalContent = false lets Json.NET ignore any text after the first
                // JSON value. A parse failure is only logged; errorMsg then stays null and the
                // retries below run as usual.
                errorMsg = JsonConvert.DeserializeObject<ErrorMessage>(connectState.error, new JsonSerializerSettings { CheckAdditionalContent = false });
            }
            catch (Exception e)
            {
                Debug.Log("Failed to parse backend connection error: " + e);
            }

            if (errorMsg != null && errorMsg.code == ErrorMessage.bannedCode)
            {
                KissUI.instance.ShowYouBannedDialog();

                WaitCallback bannedCallback = new WaitCallback();
                yield return bannedCallback;
            }

            for (int i = 0; i < connectRetryCount; ++i)
            {
                Debug.LogError("Failed to connect backend, retrying...");
                yield return new WaitForSeconds(connectRetryDelay[0]);
                connectState = new ProgressState();
                yield return connectState.SafeContinue(_game.backendConnection.Reconnect(connectState));
                if (connectState.isSuccess)
                {
                    state.Complete();
                    yield break;
                }
            }

            Debug.LogError("Failed to connect backend! " + connectState.error);
            bool reconnectinByUser = false;
            var showParams = new BackendConnectionErrorDialog.ShowParameters {
                description = connectState.error,
                onRetry = () => reconnectinByUser = true
            };
            if (showErrors)
            {
                UIManager.instance.ShowDialog<BackendConnectionErrorDialog>(showParams);
            }

            yield return new WaitForSeconds(connectRetryDelay[0]);
            int retryCount = 0;
            while (!reconnectinByUser)
            {
                connectState = new ProgressState();
                yield return _game.backendConnection.Reconnect(connectState);
                if (connectState.isSuccess)
                {
                    UIManager.instance.HideDialog<BackendConnectionErrorDialog>();
                    state.Complete();
                    yield break;
                }
                Debug.LogError("Still failed to connect backend, retrying...");

                yield return new WaitForSeconds(connectRetryDelay[retryCount]);
                if (retryCount < connectRetryDelay.Length - 1)
                {
                    retryCount++;
                }
            }

            state.error = "Stopping retrying because user pressed retry";
            state.Complete();
        }

        /// <summary>
        /// New players get options from a bundled template at once, with the real options fetched
        /// after TryConnect finishes; returning players load them from the server now.
        /// </summary>
        private IEnumerator GetOptions(ProgressState state)
        {
            if (_game.playerStats.isNewPlayer)
            {
                yield return state.SafeContinue(GetFakeOptions(state));
            }
            else
            {
                yield return state.SafeContinue(_game.gameConfig.Load(state));
            }
        }

        /// <summary>
        /// Parses the template on a worker thread and polls IsAlive once per frame, so frames keep
        /// running during the parse; data is read only after the thread has ended. LoadData and the
        /// gift localization step then run in the coroutine. A missing template skips straight to
        /// scheduling the real load, which waits on _gameInitializedSync while state completes
        /// without waiting for it.
        /// </summary>
        private IEnumerator GetFakeOptions(ProgressState state)
        {
            var templateTextData = (TextAsset)Resources.Load("Tutorial/OptionsTemplate", typeof(TextAsset));
            if (templateTextData != null)
            {
                PerformanceStatistics.instance.TrackLoadingTime("Fake options data loaded");
                var textData = templateTextData.text;
                OptionsGetResponse data = null;
                var thread = new Thread(() =>
                {
                    data = JsonConvert.DeserializeObject<OptionsGetResponse>(textData);
                });
                thread.Start();
                while (thread.IsAlive)
                {
                    yield return new WaitForEndOfFrame();
                }
                PerformanceStatistics.instance.TrackLoadingTime("Fake options deserialized");
                yield return _game.gameConfig.LoadData(data);
                PerformanceStatistics.instance.TrackLoadingTime("Loaded fake options data");

                _game.gameConfig.gifts.InjectGroupLocalizationsData();
                PerformanceStatistics.instance.TrackLoadingTime("Injected social data");

                Debug.Log("----- Loaded fake options");
            }

            var loadRealDataTask = new FunctionalTask(GetRealOptionsAfterInitialization);
            loadRealDataTask.Start();
            state.Complete();
        }

        /// <summary>
        /// Waits for TryConnect to finish, then replaces the template options with the server's.
        /// </summary>
        private IEnumerator GetRealOptionsAfterInitialization(ProgressState state)
        {
            yield return _gameInitializedSync;
            yield return state.SafeContinue(_game.gameConfig.Load(state));
        }

        /// <summary>
        /// After the profile loads, a Google or MobileDevice login whose profile has needConfirm
        /// opens SexSelectDialog and waits on its callback, so this task stays open until the
        /// dialog continues the callback.
        /// </summary>
        private IEnumerator GetUser(ProgressState state)
        {
            if (_game.playerStats.isNewPlayer)
            {
                yield return state.SafeContinue(GetFakeUser(state));
            }
            else
            {
                yield return state.SafeContinue(GetRealUser(state));
            }

            if (SocialNetwork.instance.currentSocnet == SocnetType.Google || SocialNetwork.instance.currentSocnet == SocnetType.MobileDevice)
            {
                if (PlayerStats.readOnly.profile.needConfirm)
                {
                    WaitCallback googleCb = new WaitCallback();
                    UIManager.instance.ShowDialog<SexSelectDialog>(googleCb);
                    yield return googleCb;
                }
            }
        }

        /// <summary>
        /// Same worker-thread parse as GetFakeOptions, for the profile template; the parsed profile
        /// is then combined with the backend session user ID and the logged-in social user. The
        /// real profile fetch is scheduled behind _gameInitializedSync and state completes at once.
        /// </summary>
        private IEnumerator GetFakeUser(ProgressState state)
        {
            var templateTextData = (TextAsset)Resources.Load("Tutorial/MeTemplate", typeof(TextAsset));
            if (templateTextData != null)
            {
                var textData = templateTextData.text;
                JToken jsonData = null;
                var thread = new Thread(() =>
                {
                    jsonData = JsonConvert.DeserializeObject<JToken>(textData);
                });
                thread.Start();
                while (thread.IsAlive)
                {
                    yield return new WaitForEndOfFrame();
                }

                _game.playerStats.Load(jsonData);
                _game.playerStats.InjectSocialUserData(_game.backendConnection.sessionUserId, SocialNetwork.instance.meUser);
                Debug.Log("----- Loaded fake profile");
            }
            var loadRealDataTask = new FunctionalTask(GetRealUserAfterInitialization);
            loadRealDataTask.Start();
            state.Complete();
        }

        private IEnumerator GetRealUserAfterInitialization(ProgressState state)
        {
            yield return _gameInitializedSync;
            yield return state.SafeContinue(GetRealUser(state));
        }

        /// <summary>
        /// Requests the profile; on success it loads it into PlayerStats, refreshes the room's copy
        /// of the user profile, then requests the clan for the profile's clanId, whose reply is not
        /// read here. state completes on both paths, so a failed profile request loads nothing.
        /// </summary>
        private IEnumerator GetRealUser(ProgressState state)
        {
            MeGetRequest requestParams = new MeGetRequest();
            var requestState = state.SubProgressWithResult<JObject>(1.0f);
            yield return state.SafeContinue(_game.backendConnection.SendServerRequestAsync<MeGetRequest, JObject>(requestState, requestParams));
            if (requestState.isSuccess)
            {
                _game.playerStats.Load(requestState.result);
                _game.roomState.UpdateUserProfile();

                var req = new ProgressWithResultState<JObject>();
                yield return _game.backendConnection.SendServerRequestAsync<GetClanRequest, JObject>(req, new GetClanRequest { id = _game.playerStats.profile.clanId });
            }
            state.Complete();
        }

        /// <summary>
        /// New players start the translation fetch behind _gameInitializedSync and complete at
        /// once; returning players wait for it.
        /// </summary>
        private IEnumerator GetTranslations(ProgressState state)
        {
            if (_game.playerStats.isNewPlayer)
            {
                var loadRealDataTask = new FunctionalTask(GetTranslationsAfterInitialization);
                loadRealDataTask.Start();
            }
            else
            {
                yield return state.SafeContinue(GetTranslationsNow(state));
            }
            state.Complete();
        }

        private IEnumerator GetTranslationsAfterInitialization(ProgressState state)
        {
            yield return _gameInitializedSync;
            yield return state.SafeContinue(GetTranslationsNow(state));
        }

        /// <summary>
        /// A failed request is reported and logged but never stops loading; LocalizationData is
        /// left untouched in that case.
        /// </summary>
        private IEnumerator GetTranslationsNow(ProgressState state)
        {
            var requestState = state.SeparateSubProgressWithResult<Dictionary<string, string>>(1.0f);
            yield return state.SafeContinue(_game.backendConnection.SendServerRequestAsync<GetTranslationsRequest, Dictionary<string, string>>(requestState, new GetTranslationsRequest()));
            if (requestState.isSuccess)
            {
                LocalizationData.instance.LoadStrings(requestState.result);
            }
            else
            {
                Statistic.SendError(ErrorsKeys.cantGetTranslations, string.Empty);
                Debug.LogError("Failed to load translates!");
            }
            state.Complete();
        }

        /// <summary>
        /// Handler for backendConnection.onConnectionLost, subscribed in InitializeDependencies:
        /// disconnects explicitly, switches to WaitingConnectionScreen and hides the loading
        /// screen.
        /// </summary>
        private void OnConnectionLost()
        {
            Debug.LogWarning("Backend connection lost!!");
            _game.backendConnection.Disconnect();

            UIManager.instance.ShowScreen<WaitingConnectionScreen>();

            LoadingScreen.instance.Hide();
        }

        /// <summary>
        /// Waits until options are loaded, then builds each SKU list for purchasing, falling back
        /// to an empty list, or an empty string for the trial, whenever that config part is
        /// missing. Coin and magic box SKUs prefer the flat purchasesSkus lists when they hold
        /// entries and otherwise take the sku of each configured pack. For example, with
        /// purchasesSkus empty and three coin packs, skuArray holds those three pack SKUs.
        /// </summary>
        private IEnumerator InitializeIap(ProgressState state)
        {
            yield return _optionsLoaded;

            IEnumerable<string> skuArray = new List<string>();
            if (GameConfig.instance.purchasesSkus != null && GameConfig.instance.purchasesSkus.Count > 0)
            {
                skuArray = GameConfig.instance.purchasesSkus;
            }
            else if (GameConfig.instance.products != null && GameConfig.instance.products.productsIaps != null && GameConfig.instance.products.productsIaps.coinsPacks != null && GameConfig.instance.products.productsIaps.coinsPacks.packs != null)
            {
                // Select is lazy, so the pack SKUs are read when InitializePurchasing enumerates
                // the sequence, not at this line.
                skuArray = GameConfig.instance.products.productsIaps.coinsPacks.packs.Select(pack => pack.sku);
            }

            IEnumerable<string> skuVipArray = new List<string>();
            if (GameConfig.instance.products != null && GameConfig.instance.products.productsIaps != null && GameConfig.instance.products.productsIaps.vipPacks != null)
            {
                skuVipArray = GameConfig.instance.products.productsIaps.vipPacks.Select(pack => pack.sku);
            }

            IEnumerable<string> skuSuperVipArray = new List<string>();
            if (GameConfig.instance.products != null && GameConfig.instance.products.productsIaps != null && GameConfig.instance.products.productsIaps.superVipPacks != null)
            {
                skuSuperVipArray = GameConfig.instance.products.productsIaps.superVipPacks.Select(pack => pack.sku);
            }
            string skuSuperVipTrial = string.Empty;
            if (GameConfig.instance.products != null && GameConfig.instance.products.productsIaps != null && GameConfig.instance.products.productsIaps.superVipTrialPack != null)
            {
                skuSuperVipTrial = GameConfig.instance.products.productsIaps.superVipTrialPack.sku;
            }

            IEnumerable<string> skuMagicBoxArray = new List<string>();
            if (GameConfig.instance.purchasesSkusMagicbox != null && GameConfig.instance.purchasesSkusMagicbox.Count > 0)
            {
                skuMagicBoxArray = GameConfig.instance.purchasesSkusMagicbox;
            }
            else if (GameConfig.instance.magicBoxesConfig != null && GameConfig.instance.magicBoxesConfig.magicBoxPacks != null)
            {
                skuMagicBoxArray = GameConfig.instance.magicBoxesConfig.magicBoxPacks.Select(pack => pack.sku);
            }

            // Flattens every item of every nice offer into one SKU list, keeping any duplicates.
            List<string> niceOffers = new List<string>();
            if (GameConfig.instance.niceOffersConfig != null && GameConfig.instance.niceOffersConfig.niceOffers != null)
            {
                foreach (var niceOffer in GameConfig.instance.niceOffersConfig.niceOffers)
                {
                    foreach (var niceOfferItem in niceOffer.niceOfferItems)
                    {
                        niceOffers.Add(niceOfferItem.sku);
                    }
                }
            }
            yield return state.SafeContinue(MobilePayments.instance.InitializePurchasing(skuArray, skuVipArray, skuSuperVipArray, skuSuperVipTrial, skuMagicBoxArray, niceOffers));
        }

        /// <summary>
        /// Same pattern as GetContest: new players defer the slide list behind _gameInitializedSync
        /// and complete at once, returning players load it now.
        /// </summary>
        private IEnumerator LoadSaleSlidesList(ProgressState state)
        {
            if (_game.playerStats.isNewPlayer)
            {
                var loadRealDataTask = new FunctionalTask(LoadSaleSlidesListAfterInitialization);
                loadRealDataTask.Start();
            }
            else
            {
                yield return state.SafeContinue(_game.salesSliderController.LoadSaleSlidesList(state));
            }
            state.Complete();
        }

        private IEnumerator LoadSaleSlidesListAfterInitialization(ProgressState state)
        {
            yield return _gameInitializedSync;
            yield return state.SafeContinue(_game.salesSliderController.LoadSaleSlidesList(state));
        }

        /// <summary>
        /// New players defer the contest load behind _gameInitializedSync and complete at once;
        /// returning players load it now, and a failure here ends TryConnectGameServer.
        /// </summary>
        private IEnumerator GetContest(ProgressState state)
        {
            if (_game.playerStats.isNewPlayer)
            {
                var loadRealDataTask = new FunctionalTask(GetContestAfterInitialization);
                loadRealDataTask.Start();
            }
            else
            {
                yield return state.SafeContinue(_game.playerStats.LoadContest(state));
            }
            state.Complete();
        }

        private IEnumerator GetContestAfterInitialization(ProgressState state)
        {
            yield return _gameInitializedSync;
            yield return state.SafeContinue(_game.playerStats.LoadContest(state));
        }

        /// <summary>
        /// Global BestHTTP defaults: idle connections are dropped after 10 seconds, and new
        /// requests default to no keep-alive and to not using the alternate SSL handler.
        /// </summary>
        private void ConfigureBestHTTP()
        {
            HTTPManager.MaxConnectionIdleTime = TimeSpan.FromSeconds(10);
            HTTPManager.KeepAliveDefaultValue = false;
            HTTPManager.UseAlternateSSLDefaultValue = false;
        }

        /// <summary>
        /// Started in Start before initialization; waits for the first options load, then seeds
        /// ServerTime from the config's server_time. It runs once, so later option reloads do not
        /// update ServerTime here.
        /// </summary>
        private IEnumerator InitializeServerTime()
        {
            yield return _optionsLoaded;
            ServerTime.Initialize(GameConfig.instance.server_time);
        }
    }
}
