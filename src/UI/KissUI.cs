/*
 * Coordinates the game's pop-up dialogs and a few shared UI pieces from one scene-wide component.
 * SetupDependencies wires in the Game and subscribes to backend events, sales, star updates and
 * screen changes. Checks such as CheckStartupDialogs then decide which dialogs apply and put each
 * into one of two holding collections: a FIFO queue that releases at most one entry each time the
 * lobby or room screen is entered, and a deduplicated list that is shown on the next frame. Update
 * drains both through CheckDialogsShowing while no loading screen is visible, and also sends the
 * Escape key through a fixed chain of back actions. Other methods open message dialogs, the gifts
 * shop, web pages and legal links directly.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using Kiss.Basic;
using Kiss.Config;
using Kiss.Player;
using Kiss.UI.Shop;
using Kiss.Advertisement;
using Kiss.UI.Dialogs;
using Kiss.UI.Dialogs.MagicBoxes;
using Kiss.Sales;
using Kiss.Stats;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Kiss.Network;
using Kiss.Network.Events;
using Kiss.IAP;
using Kiss.Room;
using Kiss.UI.ActionLeague;
using Kiss.Statistics;
using Mellemex.Utils;

namespace Kiss.UI
{
    public class KissUI : SingletonMonoBehaviour<KissUI>
    {
        #region Private consts

        /// <summary>
        /// Hours that must pass after the league pass dialog was last shown before CheckLeaguePass
        /// shows it again in non-debug builds; debug builds use 1 hour instead.
        /// </summary>
        private const int showLeaguePassDelayHours = 24;

        #endregion

        #region Inspector properties

        [SerializeField, DontValidate]
        private GiftsAndCollectionsShopView _giftsAndCollectionsShopView;
        [SerializeField, DontValidate]
        private WebPage _webPage;
        [SerializeField, DontValidate]
        private LoadingScreen _loadingScreen;
        [SerializeField, DontValidate]
        private FooterInfoMessage _footerInfoMessage;

        #endregion

        #region Public properties

        /// <summary>
        /// Created in SetupDependencies around the serialized shop view and null until then, so the
        /// shop methods, Reset and the shop step of the Escape chain depend on that call having
        /// happened.
        /// </summary>
        public GiftsAndCollectionsShop giftsAndCollectionsShop { get; private set; }

        public FooterInfoMessage footerInfoMessage
        {
            get
            {
                return _footerInfoMessage;
            }
        }

        public LoadingScreen loadingScreen
        {
            get
            {
                return _loadingScreen;
            }
        }

        #endregion

        #region Private data

        /// <summary>
        /// Set when the lobby or room screen becomes current, and cleared by CheckDialogsShowing
        /// after it releases queued dialogs, so queued dialogs appear only on those screen entries
        /// and not on every frame.
        /// </summary>
        private bool _isShowPopup = false;
        
        /// <summary>
        /// Upper bound on queued dialogs released per screen entry; null queue entries do not count
        /// toward it.
        /// </summary>
        private int maxPopupCounter = 1;

        private Game _game;
        /// <summary>
        /// Dialogs that wait for the next lobby or room screen entry, kept in request order;
        /// duplicates are allowed.
        /// </summary>
        private Queue<DialogShowInfo> _requiredToShowDialogs = new Queue<DialogShowInfo>();
        /// <summary>
        /// Dialogs shown on the next frame in which the loading screen is hidden;
        /// ShowDialogImmediately keeps at most one entry per dialog type and equal parameter.
        /// </summary>
        private List<DialogShowInfo> _requiredToShowDialogsImmediately = new List<DialogShowInfo>();
        /// <summary>
        /// One-shot Escape action: CheckBackButtonPressed invokes it once and then clears it.
        /// </summary>
        private Action _backButtonHandler;

        /// <summary>
        /// Held so that a repeated startup check can stop the previous store wait and keep only one
        /// running.
        /// </summary>
        private Coroutine _checkStoreDialogsCoroutine;

        #endregion

        #region Public methods

        /// <summary>
        /// Must run before the check and show methods, which read _game and
        /// giftsAndCollectionsShop. Star updates re-run the league stars check, magic kiss
        /// completion hides its dialog, and screen changes arm the queued-dialog release. Calling
        /// this again adds these C# event handlers a second time.
        /// </summary>
        public void SetupDependencies(Game game)
        {
            _game = game;
            _game.playerStats.onStarsUpdated += CheckLeagueStarDialogAsync;
            giftsAndCollectionsShop = new GiftsAndCollectionsShop(game, _giftsAndCollectionsShopView);
            BackendConnection.AddEventsListener<PackBonusRewards>(OnBonusPopupReceived);
            BackendConnection.AddEventsListener<PopupSimpleShow>(OnUniversalPopupReceived);
            BackendConnection.AddEventsListener<Kiss.Network.Events.KissPointsLimit>(OnKissPointsLimitReceived);
            BackendConnection.AddEventsListener<SpecialOfferShow>(OnSpecialOfferShowed);
            SalesController.instance.magicKiss.onStarted += OnMagicKissStarted;
            SalesController.instance.magicKiss.onCompleted += OnMagicKissCompleted;
            UIManager.instance.onScreenChanged += OnScreenChanged;
        }

        /// <summary>
        /// Posts an in-game mentor notification that names the player's own profile as the sender.
        /// </summary>
        public void TestOnMentorOnline()
        {
            _game.inGameNotificationController.notificationCreator.CreateNotification(
                Kiss.InGameNotification.NotificationBuilder.CreateNotificationSetting()
                .AddSenderProfile(_game.playerStats.profile)
                .AddType(Kiss.InGameNotification.NotificationType.mentor)
                .Build()
            );
        }

        /// <summary>
        /// Only the lobby and room screens arm the release. Leaving them does not clear the flag,
        /// so an armed release still waits until the loading screen is hidden.
        /// </summary>
        private void OnScreenChanged(Type screenType)
        {
            if (screenType == typeof(LobbyScreen) || screenType == typeof(Kiss.UI.Room.RoomScreen))
            {
                _isShowPopup = true;
            }
        }

        /// <summary>
        /// Rebuilds the queue from every entry of another type and keeps their relative order; all
        /// entries of the given type are dropped, whatever their parameter.
        /// </summary>
        public void RemoveDialogFromQueue(Type dialogType)
        {
            _requiredToShowDialogs = new Queue<DialogShowInfo>
            (
                _requiredToShowDialogs.Where(s => s.dialogType != dialogType)
            );            
        }
        
        /// <summary>
        /// Does nothing unless the backend is connected and the tutorial room is not active. The
        /// call order below is the order in which queued dialogs are later released, one per lobby
        /// or room entry. With fromTutorial set, the league pass check is skipped and the magic
        /// boxes dialog is not opened directly, though its initialized handler is still attached.
        /// </summary>
        public void CheckStartupDialogs(bool fromTutorial = false)
        {
            if (_game.backendConnection.currentState != Network.BackendConnection.State.Connected || _game.tutorialRoomController.isTutorial)
                return;

            SubscribeOnTaskUpdates();
            CheckFreeNoviceCoinsDialog();
            CheckPromoDialogs();
            SubscribeAndCheckChestDialog(fromTutorial);
            CheckMagicalKissDialog("startup");
            CheckAdsReward();
            CheckSalesX2Dialogs("startup");
            CheckSaleX2StrickersDialog("startup");
            if (!fromTutorial)
            {
                CheckLeaguePass("startup");
            }
            CheckLeagueStarDialogAsync();
            CheckActionLeagueStarDialogAsync();
            CheckActionLeagueMainDialogAsync();
            CheckSuperVipDialog();
            CheckTasksDialog();
            CheckTemporarySalesDialogs();
            
            // Stopping the earlier run keeps a repeated startup check from queuing the coin sale
            // dialog twice once the store finishes initializing.
            if (_checkStoreDialogsCoroutine != null)
            {
                StopCoroutine(_checkStoreDialogsCoroutine);
            }
            _checkStoreDialogsCoroutine = StartCoroutine(CheckStoreDialogs());
        }

        /// <summary>
        /// Shows the temporary album sale dialog only when both its date window and its repeat
        /// delay allow it.
        /// </summary>
        [Obsolete("Be sure to remove it after the sale!")]
        private void CheckTemporarySalesDialogs()
        {
            if (SaleAlbumTemporaryDialog.canShowByDate &&
                SaleAlbumTemporaryDialog.canShowByDelay)
            {
                ShowDialogImmediately<SaleAlbumTemporaryDialog>();
            }
        }

        /// <summary>
        /// Shows the daily reward dialog when super VIP is enabled and configured, and its config
        /// reports a reward.
        /// </summary>
        private void CheckSuperVipDialog()
        {
            if (GameConfig.instance.superVipEnabled &&
                GameConfig.instance.superVipConfig != null &&
                GameConfig.instance.superVipConfig.reward)
            {
                ShowDialogImmediately<SuperVipDailyRewardDialog>();
            }
        }

        /// <summary>
        /// Runs on this component, so it can be stopped through _checkStoreDialogsCoroutine; other
        /// checks use CoroutinesHost instead. If the store is not ready, it yields on store
        /// initialization first. It then tests the sale, the Christmas flag and the repeat delay
        /// before queuing the coin bonus dialog.
        /// </summary>
        private IEnumerator CheckStoreDialogs()
        {
            if (!MobilePayments.instance.isInitialized)
            {
                yield return MobilePayments.instance.storeInitialized;
            }

            if (MobilePayments.instance.isSaleActive &&
                PlayerStats.readOnly.christmasEnabled &&
                CoinsBonusSalePromoDialog.canShowByDelay)
            {
                ShowDialogWhenPossible<CoinsBonusSalePromoDialog>();
            }
        }

        /// <summary>
        /// Target of the magic boxes initialized event, and also called directly at startup; the
        /// visibility check keeps the dialog from being opened on top of itself when both happen.
        /// </summary>
        private void MagicBoxesInitialized()
        {
            if (UIManager.instance.IsDialogVisible<MagicBoxesDialog>())
                return;

            MagicBoxesController.instance.ShowMagicBoxesDialog("fromInitialize", true);
        }

        /// <summary>
        /// Attaches OnTaskFinished to the player's task list if one exists; it runs on every
        /// startup check.
        /// </summary>
        public void SubscribeOnTaskUpdates()
        {
            if (PlayerStats.readOnly.userTasks != null)
            {
                PlayerStats.readOnly.userTasks.onTaskFinished += OnTaskFinished;
            }
        }

        /// <summary>
        /// Adds an entry to the end of the waiting queue with no duplicate check, so two calls for
        /// the same type give two dialogs on two separate screen entries.
        /// </summary>
        public void ShowDialogWhenPossible<T>(object parameter = null)
        {
            _requiredToShowDialogs.Enqueue(
                new DialogShowInfo
                {
                    dialogType = typeof(T),
                    parameter = parameter
                });
        }

        /// <summary>
        /// The entry is skipped if the list already holds the same dialog type with a parameter
        /// equal under object.Equals, which treats two nulls as equal. For example,
        /// MagicalKissDialog requested with "startup" twice in one frame yields one dialog, while
        /// "startup" and a different origin string yield two.
        /// </summary>
        public void ShowDialogImmediately<T>(object parameter = null)
        {
            DialogShowInfo dialogShowInfo = new DialogShowInfo
            {
                dialogType = typeof(T),
                parameter = parameter
            };

            if (_requiredToShowDialogsImmediately.All(x => x.dialogType != dialogShowInfo.dialogType || !Equals(x.parameter, dialogShowInfo.parameter)))
            {
                _requiredToShowDialogsImmediately.Add(dialogShowInfo);
            }
        }

        /// <summary>
        /// The overloads differ only in what they pass to the shop: a list of free gift ids with a
        /// player icon, a player icon alone, or a RectTransform used as the animation target.
        /// </summary>
        public void ShowGiftAndCollectionsShop(Profile profile, PlayerIcon icon, List<uint> freeGifts, string placeFrom, bool blurBackground = true, Action<ulong, List<GiftPack>> onGiftsSent = null, Action<ulong, List<GiftPack>> onGiftSendFailed = null)
        {
            giftsAndCollectionsShop.ShowFreeGifts(profile, icon, freeGifts, placeFrom, blurBackground, onGiftsSent, onGiftSendFailed);
        }

        public void ShowGiftAndCollectionsShop(Profile profile, PlayerIcon icon, string placeFrom, bool blurBackground = true, Action<ulong, List<GiftPack>> onGiftsSent = null, Action<ulong, List<GiftPack>> onGiftSendFailed = null)
        {
            giftsAndCollectionsShop.Show(profile, icon, placeFrom, blurBackground, onGiftsSent, onGiftSendFailed);
        }

        public void ShowGiftAndCollectionsShop(Profile profile, RectTransform animationTarget, string placeFrom, bool blurBackground = true, Action<ulong, List<GiftPack>> onGiftsSent = null, Action<ulong, List<GiftPack>> onGiftSendFailed = null)
        {
            giftsAndCollectionsShop.Show(profile, animationTarget, placeFrom, blurBackground, onGiftsSent, onGiftSendFailed);
        }

        /// <summary>
        /// When the V2 shop is off, the shop rect is moved to anchored position (0, -15) after
        /// ShowMultiple, which is 15 units below its anchor; with V2 enabled, the position the shop
        /// set is left as it is.
        /// </summary>
        public void ShowGiftAndCollectionsShopMultiple(bool blurBackground = true, Action<ulong, List<GiftPack>> onGiftsSent = null, Action<ulong, List<GiftPack>> onGiftSendFailed = null, string category = null)
        {
            giftsAndCollectionsShop.ShowMultiple(blurBackground, onGiftsSent, onGiftSendFailed, category);

            if (!GameConfig.instance.giftsShopV2Enabled)
            {
                Vector2 offset = new Vector2(0, -15);
                giftsAndCollectionsShop.rectTransform.anchoredPosition = offset;
            }
        }

        public void HideGiftAndCollectionsShop()
        {
            giftsAndCollectionsShop.Hide();
        }

        /// <summary>
        /// Replaces any earlier handler; CheckBackButtonPressed calls it once on Escape and then
        /// clears it.
        /// </summary>
        public void SetBackButtonHandler(Action handler)
        {
            _backButtonHandler = handler;
        }

        /// <summary>
        /// Used when the bank dialog cannot be shown. Replace fills any {amount} placeholder left
        /// in the localized text with the raw amount, so 150 gives "You are short of 150 Coins",
        /// and the appendix is joined after a blank line. Convert.ToInt64 throws OverflowException
        /// for amounts above long.MaxValue.
        /// </summary>
        public void ShowMsgDialogInsufficientMoneyWithoutBank(ulong amount)
        {
            string message = LocalizationData.instance.GetString("not_enought_money", "You are short of {amount} Coins", Convert.ToInt64(amount));
            message = message.Replace("{amount}", amount.ToString());

            string messageAppendix = LocalizationData.instance.GetString("iap_not_initialized_description", "Sorry, but we can't show the coins store now, try later");

            UIManager.instance.ShowDialog<MessageDialog>(new MessageDialogData
            {
                title = LocalizationData.instance.GetString("moneybuying", "Buy coins"),
                description = string.Format("{0}\n\n{1}", message, messageAppendix),
                button = LocalizationData.instance.GetString("ok", "Ok")
            });
        }

        /// <summary>
        /// Confirmation dialog with only the yes callback wired.
        /// </summary>
        public void ShowTaskConfirmationPopup(Action yesAction)
        {
            UIManager.instance.ShowDialog<MessageConfirmationDialog>(new MessageConfirmationDialogData
            {
                title = LocalizationData.instance.GetString("unity_task_deletion_title", "Attention!"),
                description = LocalizationData.instance.GetString("unity_task_deletion_description", "Do you really want to permanently delete the task?"),
                onButtonYesPressed = yesAction
            });
        }

        /// <summary>
        /// Returns early if either task list dialog is already visible, before the click statistic
        /// is sent, so repeated taps are neither counted nor shown twice. The daily dialog is
        /// chosen when daily tasks are enabled; otherwise the classic list gets the button canvas
        /// as its parameter.
        /// </summary>
        public void ShowTaskListDialog(Canvas buttonCanvas = null, string placeStatistic = null)
        {
            if (UIManager.instance.IsDialogVisible<DailyTasksListDialog>() || UIManager.instance.IsDialogVisible<TasksListDialog>())
                return;

            Statistic.Send(LogKeys.tasksPopupClick, string.Empty, placeStatistic);

            if (GameConfig.instance.dailyTaskEnabled)
            {
                ShowDialogImmediately<DailyTasksListDialog>();
            }
            else
            {
                ShowDialogImmediately<TasksListDialog>(buttonCanvas);
            }
        }

        public void ShowSuperVipCongratsDialog()
        {
            ShowDialogImmediately<SuperVipCongratsDialog>();
        }

        /// <summary>
        /// The yes and no callbacks come from the caller, and statKey is forwarded as the dialog's
        /// shown-statistic key.
        /// </summary>
        public void ShowSuperVipTrialOffer(Action yesAction, Action noAction, string statKey)
        {
            UIManager.instance.ShowDialog<MessageConfirmationDialog>(new MessageConfirmationDialogData
            {
                title = LocalizationData.instance.GetString("unity_super_vip_reject_title", "Ready to lose free VIP status?"),
                description = LocalizationData.instance.GetString("unity_super_vip_reject_description", "With VIP status you can receive additional :heart: and watch all your guests"),
                buttonTextYes = LocalizationData.instance.GetString("unity_super_vip_try_free_button", "Try for free"),
                buttonTextNo = LocalizationData.instance.GetString("unity_super_vip_refuse", "Refuse"),
                onButtonYesPressed = yesAction,
                onButtonNoPressed = noAction,
                hideAnyway = true,
                onShownStatisticKey = statKey
            });
        }

        /// <summary>
        /// The nice-offer trigger runs before the bank check, so it fires even when the fallback
        /// message is shown. If BankDialog.CanShow fails, the plain message is shown instead of the
        /// dialog and the method returns.
        /// </summary>
        public void ShowNotEnoughMoneyDialog(NotEnoughMoneyReason reason, ulong amount)
        {
            if (GameConfig.instance.niceOffersEnabled)
            {
                NiceOffersController.instance.TriggerOffer();
            }

            if (!BankDialog.CanShow())
            {
                ShowMsgDialogInsufficientMoneyWithoutBank(amount);

                return;
            }

            UIManager.instance.ShowDialog<NotEnoughMoneyDialog>(new NotEnoughMoneyDialog.Parameters
                {
                    reason = reason,
                    value = amount
                }
            );
        }

        /// <summary>
        /// Returns silently on operating systems that SystemInfoEx rejects, so callers get no
        /// feedback there.
        /// </summary>
        public void ShowWebView(string url)
        {
            if (!SystemInfoEx.isAllowedOperatingSystem())
            {
                return;
            }

            _webPage.Show(url);
        }

        /// <summary>
        /// After the dialog is opened, the iOS popup cooldown is started and push setup runs again
        /// with false.
        /// </summary>
        public void ShowPushPetitionDialog()
        {
            UIManager.instance.ShowDialog<MessageDialog>(new MessageDialogData
                {
                    title = LocalizationData.instance.GetString("push_title", "Enable notifications?"),
                    description = LocalizationData.instance.GetString("push_petition", "Unfortunately, the current settings do not allow the application to send you notifications. Please enable this feature in your device's settings."),
                    button = LocalizationData.instance.GetString("ok", "Ok")
                }
            );
            PushNotifications.instance.iOSPopupsCooldownStart();
            PushNotifications.instance.InitializePush(false);
        }

        public void ShowGalleryPetitionDialog()
        {
            UIManager.instance.ShowDialog<MessageDialog>(new MessageDialogData
                {
                    title = LocalizationData.instance.GetString("unity_need_gallery_permission_title", "Need permission"),
                    description = LocalizationData.instance.GetString("unity_need_gallery_permission", "We need permission to access the gallery, turn it on manually in the phone settings"),
                    button = LocalizationData.instance.GetString("ok", "Ok")
                }
            );
        }

        /// <summary>
        /// The dialog's button quits the application through Application.Quit.
        /// </summary>
        public void ShowYouBannedDialog()
        {
            UIManager.instance.ShowDialog<MessageDialog>(new MessageDialogData
                {
                    title = LocalizationData.instance.GetString("error", "Error"),
                    description = LocalizationData.instance.GetString("banned_title", "You have been banned"),
                    button = LocalizationData.instance.GetString("exit_game", "Exit"),
                    onButtonPressed = Application.Quit,
                    isSameLogicForHideButton = true
                }
            );
        }

        public void ShowClanCooldownErrorDialog()
        {
            UIManager.instance.ShowDialog<MessageDialog>(new MessageDialogData
                {
                    title = LocalizationData.instance.GetString("error", "Error"),
                    description = LocalizationData.instance.GetString("clan_create_error_cooldown", "You cannot join a club or create a new one for two days after leaving the previous one!"),
                    button = LocalizationData.instance.GetString("ok", "OK")
                }
            );
        }

        public void ShowJoinFriendQuedeDialog()
        {
            UIManager.instance.ShowDialog<MessageDialog>(new MessageDialogData
                {
                    title = LocalizationData.instance.GetString("join_to_friend_queue_start", "You are in the queue"),
                    description = LocalizationData.instance.GetString("join_to_friend_queue_start_description", "All the seats at the table are occupied. As soon as the space becomes available, we will immediately switch you on."),
                    button = LocalizationData.instance.GetString("close", "Close")
                }
            );
        }

        public void ShowVipKissLimitReachedDialog()
        {
            UIManager.instance.ShowDialog<MessageDialog>(new MessageDialogData
                {
                    title = LocalizationData.instance.GetString("vip_kiss_limit_title", "Limit the bonus of kisses for VIP"),
                    description = LocalizationData.instance.GetString("vip_kiss_limit_description", "You have reached the established limit for doubling points for kisses for VIP. The restriction will be lifted at midnight."),
                    button = LocalizationData.instance.GetString("close", "Close")
                }
            );
        }

        /// <summary>
        /// Reports the dialog as shown through a started FunctionalTask before queuing it; the
        /// message's {count} is replaced with timeLeft formatted by FormatTimeLeft(2).
        /// </summary>
        public void ShowActionLeagueMainStageStartedDialog(TimeSpan timeLeft)
        {
            FunctionalTask showMainStageDialogTask = new FunctionalTask(_game.actionLeagueController.ReportMainStageDialogShown);
            showMainStageDialogTask.Start();

            ShowDialogWhenPossible<MessageDialog>(new MessageDialogData
                {
                    title = LocalizationData.instance.GetString("unity_profile_actions_participate_me_not", "You are not participating in the Action League"),
                    description = LocalizationData.instance.GetString("unity_goto_actions_league_popup_mine_no", "You did not go to the main stage of the competition. Try again through: {count}.").Replace("{count}", timeLeft.FormatTimeLeft(2)),
                    button = LocalizationData.instance.GetString("close", "Close")
                }
            );
        }

        /// <summary>
        /// Reports the dialog as shown even when nothing is queued afterwards. The league is found
        /// by removing "_prepare" from the player's action event name and matching the result
        /// against league codes; a null league list or no match means no dialog.
        /// </summary>
        public void ShowActionLeagueMainStageStartedDialog()
        {
            FunctionalTask showMainStageDialogTask = new FunctionalTask(_game.actionLeagueController.ReportMainStageDialogShown);
            showMainStageDialogTask.Start();

            if (_game.gameConfig.contestAction.leagues == null)
                return;

			Kiss.Config.Leagues league = _game.gameConfig.contestAction.leagues.Find(x => x.code == _game.playerStats.profile.actionState.actionEventName.Replace("_prepare", string.Empty));
            if (league == null)
                return;
            ShowDialogWhenPossible<MessageDialog>(new MessageDialogData
                {
                    title = LocalizationData.instance.GetString("unity_profile_actions_participate_me_yes", "You are participating in the \"{leaguetitle}\"").Replace("{leaguetitle}", league.namePrepositional),
                    description = LocalizationData.instance.GetString("unity_goto_actions_league_popup_mine_yes", "Congratulations, you went to the main stage of the competition!"),
                    button = LocalizationData.instance.GetString("close", "Close")
                }
            );
        }

        public void ShowMergeDeniedDialog()
        {
            UIManager.instance.ShowDialog<MessageDialog>(new MessageDialogData
                {
                    title = LocalizationData.instance.GetString("unity_autoreg_authorization", "Authorization"),
                    description = LocalizationData.instance.GetString("unity_autoreg_conflict_message", "You already have an account associated with this social network. Select another social network to register. If you no longer need this account, contact our technical support to delete your account."),
                    button = LocalizationData.instance.GetString("close", "Close")
                }
            );
        }

        public void ShowMergeConflictDialog()
        {
            UIManager.instance.ShowDialog<MergeConflictDialog>();
        }

        /// <summary>
        /// The origin string becomes the dialog parameter, so it also takes part in the immediate
        /// list's duplicate check.
        /// </summary>
        public void CheckMagicalKissDialog(string from)
        {
            if (SalesController.instance.magicKiss.isActive &&
                    MagicalKissDialog.canShowByDelay)
            {
                ShowDialogImmediately<MagicalKissDialog>(from);
            }
        }

        /// <summary>
        /// Opens a LeagueFinishDialog for each lootbox reward; other rewards are left to
        /// CheckLeaguesReward.
        /// </summary>
        public void ShowLootboxGetRewardDialog()
        {
            if (_game.playerStats.league == null)
                return;

            foreach (var reward in _game.playerStats.league.rewards)
            {
                if (!reward.isLootBoxReward)
                    continue;

                ShowDialogImmediately<LeagueFinishDialog>(reward);
            }
        }

        /// <summary>
        /// Each active sale queues its own dialog independently, so up to three may wait, each
        /// released on a separate screen entry.
        /// </summary>
        public void CheckSalesX2Dialogs(string from)
        {
            if (SalesController.instance.x2League.isActive)
            {
                ShowDialogWhenPossible<SalesX2Dialog>(from);
            }

            if (SalesController.instance.x2ClanLeague.isActive)
            {
                ShowDialogWhenPossible<X2ClanDialog>(from);
            }

            if (SalesController.instance.x2Contest.isActive)
            {
                ShowDialogWhenPossible<X2ContestDialog>(from);
            }
        }

        /// <summary>
        /// Queues the stickers dialog only when the sales config, its stickers entry and the active
        /// flag are all present.
        /// </summary>
        public void CheckSaleX2StrickersDialog(string from)
        {
            if (GameConfig.instance.sales != null && GameConfig.instance.sales.stickers != null && GameConfig.instance.sales.stickers.isActive)
            {
                ShowDialogWhenPossible<X2StickersDialog>(from);
            }
        }

        #region Dialogs

        /// <summary>
        /// Shows the league pass at most once per delay, and only until a cutoff derived from the
        /// league. The window length is 1 day when lastPlace is below 6 and 3 days otherwise,
        /// counted back from leagueEnd, and the dialog stays allowed until one day after that
        /// start. Example: lastPlace 3 gives start = leagueEnd - 1 day, so it is allowed until
        /// leagueEnd; lastPlace 8 gives start = leagueEnd - 3 days, so it stops at leagueEnd - 2
        /// days.
        /// </summary>
        private void CheckLeaguePass(string from)
        {
            DateTime currentTime = DateTime.Now;

            var league = PlayerStats.readOnly.league;
            TimeSpan originalDaysForTask = TimeSpan.FromDays(league.lastPlace < 6 ? 1 : 3);
            DateTime leagueEnd = GameConfig.instance.referenceTime + TimeSpan.FromSeconds(league.expire);
            DateTime leaguePassStarts;
            // DateTime subtraction throws ArgumentOutOfRangeException if the result falls below
            // DateTime.MinValue; in that case the method only logs a warning and skips the dialog.
            try
            {
                leaguePassStarts = leagueEnd - originalDaysForTask;
            }
            catch (Exception ex)
            {
                Debug.LogWarning("Exception in DataTime class: " + ex);
                return;
            }

            if (currentTime > leaguePassStarts + TimeSpan.FromDays(1))
            {
                return;
            }

            // The last show time is stored and parsed as a culture-dependent string. If it is
            // missing or cannot be parsed, the delay check is skipped and the dialog may show.
            // Example: a dialog shown 20 hours ago in a release build is under 24 hours, so the
            // method returns.
            DateTime lastShownDate;
            if (PlayerPrefs.HasKey(PlayerPrefsKeys.leaguePassShownDate) && DateTime.TryParse(PlayerPrefs.GetString(PlayerPrefsKeys.leaguePassShownDate), out lastShownDate))
            {
                var timeElapsedFromLast = (currentTime - lastShownDate).TotalHours;
                if (timeElapsedFromLast < (Debug.isDebugBuild ? 1 : showLeaguePassDelayHours))
                {
                    return;
                }
            }

            // The timestamp is saved only when the magic boxes controller reports that the dialog
            // was actually shown, so a refused show does not start the delay.
            if (_game.magicBoxesController.ShowLeaguePassDialog(from))
            {
                PlayerPrefs.SetString(PlayerPrefsKeys.leaguePassShownDate, currentTime.ToString());
            }
        }

        /// <summary>
        /// Also the handler for star updates, so every star change sends a fresh stars group
        /// request through the shared coroutine host.
        /// </summary>
        public void CheckLeagueStarDialogAsync()
        {
            CoroutinesHost.StartCoroutine(CheckLeagueStarDialog());
        }

        /// <summary>
        /// Runs synchronously: when an action state exists and the dialog allows showing, it queues
        /// the contest dialog with "startup" as its parameter.
        /// </summary>
        private void CheckActionLeagueStarDialogAsync()
        {
            if (_game.playerStats.profile.actionState != null && ActionLeagueContestDialog.canShow)
            {
                ShowDialogWhenPossible<ActionLeagueContestDialog>("startup");
            }
        }

        private void CheckActionLeagueMainDialogAsync()
        {
            if (_game.playerStats.profile.actionState != null)
            {
                CoroutinesHost.StartCoroutine(CheckActionLeagueMainDialog());
            }
        }

        /// <summary>
        /// Fetches the contest state and shows the success popup only when the request succeeded,
        /// the contest is past its prepare stage, and the prepare-tour-finished notification has
        /// not been sent.
        /// </summary>
        private IEnumerator CheckActionLeagueMainDialog()
        {
            ProgressWithResultState<ContestStatsReadOnly> requestState = new ProgressWithResultState<ContestStatsReadOnly>();
            yield return _game.actionLeagueController.GetActionContestState(requestState);

            if (requestState.isSuccess && requestState.result != null && requestState.result.contest != null && !requestState.result.contest.isPrepare && !requestState.result.contest.isActionPrepareTourFinishedNotified)
            {
                _game.actionLeagueController.ShowSuccessPopup();
            }
        }

        /// <summary>
        /// The server's stars group becomes the dialog parameter; a failed request, a null result
        /// or an empty group queues nothing.
        /// </summary>
        public IEnumerator CheckLeagueStarDialog()
        {
            ProgressWithResultState<GetLeagueStarsGroupResponse> requestState = new ProgressWithResultState<GetLeagueStarsGroupResponse>();
            yield return requestState.SafeContinue(_game.backendConnection.SendServerRequestAsync<GetLeagueStarsGroupRequest, GetLeagueStarsGroupResponse>(requestState, new GetLeagueStarsGroupRequest()));

            if (requestState.isSuccess && requestState.result != null && requestState.result.group != null && requestState.result.group.Count > 0)
            {
                ShowDialogWhenPossible<LeagueStarsDialog>(requestState.result.group);
            }
        }

        /// <summary>
        /// Non-lootbox rewards each get a LeagueRewardDialog, and ShowLootboxGetRewardDialog then
        /// covers the lootbox ones, so each reward goes to one of two dialog types.
        /// </summary>
        public void CheckLeaguesReward()
        {
            if (_game.playerStats.league != null && _game.playerStats.league.rewards != null)
            {
                foreach (Kiss.Leagues.Reward reward in _game.playerStats.league.rewards)
                {
                    if (!reward.isLootBoxReward)
                        ShowDialogImmediately<LeagueRewardDialog>(reward);
                }
                ShowLootboxGetRewardDialog();
            }
        }

        /// <summary>
        /// A reward whose contestId matches an action league code opens ActionLeagueRewardsDialog,
        /// and any other pending reward opens ContestRewardsDialog. Missing stats, rewards, contest
        /// config or league list skip all of them.
        /// </summary>
        public void CheckContestRewards()
        {
            if (_game.playerStats.contestStats != null
                && _game.playerStats.contestStats.rewards != null
                && GameConfig.instance.contestAction != null
                && GameConfig.instance.contestAction.leagues != null)
            {
                foreach (var pendingContestReward in _game.playerStats.contestStats.rewards)
                {
                    var contest = 
                        GameConfig.instance.contestAction.leagues.Find(league => league.code == pendingContestReward.contestId);

                    if (contest != null)
                        ShowDialogImmediately<ActionLeagueRewardsDialog>(pendingContestReward);
                    else
                        ShowDialogImmediately<ContestRewardsDialog>(pendingContestReward);
                }
            }
        }

        /// <summary>
        /// The page language is "ru" when the system language is Russian and "en" for every other
        /// language.
        /// </summary>
        public void OpenTermsAndConditions()
        {
            string language = "en";

            if (Application.systemLanguage == SystemLanguage.Russian)
                language = "ru";

            string url = string.Format("http://legal-pages.example/agreement/{0}", language);

            Application.OpenURL(url);
        }

        /// <summary>
        /// Uses the same language choice as the terms page.
        /// </summary>
        public void OpenConfidentialityPolicy()
        {
            string language = "en";

            if (Application.systemLanguage == SystemLanguage.Russian)
                language = "ru";

            string url = string.Format("http://legal-pages.example/privacy/{0}", language);

            Application.OpenURL(url);
        }

        public void OpenHowToGetEffectsDialog()
        {
            var data = new MessageDialogData();
            data.title = LocalizationData.instance.GetString("unity_effects_howtoget_title", "How to get?");
            data.description = LocalizationData.instance.GetString("unity_effects_howtoget_common", "To get Effects compete and win in leagues");
            data.button = LocalizationData.instance.GetString("ok", "ok");
            UIManager.instance.ShowDialog<MessageDialog>(data);
        }

        public void OpenHowToGetActionFramesDialog()
        {
            var data = new MessageDialogData();
            data.title = LocalizationData.instance.GetString("unity_effects_howtoget_title", "How to get?");
            data.description = LocalizationData.instance.GetString("unity_actionframes_howtoget_purchase_collection", "You may purchase this frame in collections shop");
            data.button = LocalizationData.instance.GetString("ok", "ok");
            UIManager.instance.ShowDialog<MessageDialog>(data);
        }
        #endregion
        #endregion


        /// <summary>
        /// Delegates to the shop, so SetupDependencies must already have created it.
        /// </summary>
        public void Reset()
        {
            giftsAndCollectionsShop.Reset();
        }

        #region Unity events

        /// <summary>
        /// Escape handling runs before dialog release, so a dialog released in this frame is not
        /// hidden by the same key press.
        /// </summary>
        private void Update()
        {
            CheckBackButtonPressed();
            CheckDialogsShowing();
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// In daily task mode, the task list opens on its novice tab instead of a per-task dialog.
        /// </summary>
        private void OnTaskFinished(Kiss.Player.TaskReadOnly task)
        {
            if (GameConfig.instance.dailyTaskEnabled)
            {
                ShowNoviceTaskFinishedState();
            }
            else
            {
                ShowTaskFinishedPopup(task);
            }
        }

        /// <summary>
        /// The finished task is the dialog parameter, so different tasks finishing in one frame
        /// each get a dialog, while a task passed again with an equal value collapses into one
        /// entry.
        /// </summary>
        private void ShowTaskFinishedPopup(Kiss.Player.TaskReadOnly finishedTask)
        {
            if (finishedTask != null)
            {
                ShowDialogImmediately<TaskFinishedDialog>(finishedTask);
            }
        }

        private void ShowNoviceTaskFinishedState()
        {
            ShowDialogImmediately<DailyTasksListDialog>(DailyTaskTabPanel.NoviceTasks);
        }

        /// <summary>
        /// Shown through a coroutine so that the bank's coin animation can finish first.
        /// </summary>
        private void OnBonusPopupReceived(PackBonusRewards reward)
        {
            CoroutinesHost.StartCoroutine(ShowBankGiftsDialog(reward));
        }

        /// <summary>
        /// Opens directly, bypassing both holding collections and the loading screen check.
        /// </summary>
        private void OnUniversalPopupReceived(PopupSimpleShow data)
        {
            UIManager.instance.ShowDialog<UniversalDialog>(data);
        }

        private void OnMagicKissStarted()
        {

        }

        /// <summary>
        /// Closes the magical kiss dialog once the sale completes.
        /// </summary>
        private void OnMagicKissCompleted()
        {
            UIManager.instance.HideDialog<MagicalKissDialog>();
        }

        /// <summary>
        /// Polls once per frame while a bank dialog is visible and animating coins, then waits one
        /// more second before opening the gifts dialog. With no bank dialog visible, it only waits
        /// the second.
        /// </summary>
        private IEnumerator ShowBankGiftsDialog(PackBonusRewards reward)
        {
            while (BankDialog.currentVisible != null && BankDialog.currentVisible.isCoinsAnimating)
            {
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForSeconds(1f);

            UIManager.instance.ShowDialog<BankGiftsDialog>(reward);
        }

        #endregion

        #region System private methods

        /// <summary>
        /// Nothing is shown while the loading screen is visible; both collections keep their
        /// entries and the armed flag stays set until it is hidden. When armed, up to
        /// maxPopupCounter queued dialogs are shown and the flag is cleared even if the queue was
        /// empty, so a later enqueue waits for the next lobby or room entry. Then every immediate
        /// entry is shown and the list is cleared.
        /// </summary>
        private void CheckDialogsShowing()
        {
            if (LoadingScreen.instance.visible)
                return;

            if (_isShowPopup)
            {
                // i advances only when a dialog is shown, so null entries are dropped without
                // using up the per-entry allowance.
                for (int i = 0; i < maxPopupCounter;)
                {
                    if (_requiredToShowDialogs.Count == 0)
                        break;

                    DialogShowInfo dialogShowInfo = _requiredToShowDialogs.Dequeue();

                    if (dialogShowInfo == null)
                        continue;

                    UIManager.instance.ShowDialog(dialogShowInfo.dialogType, dialogShowInfo.parameter);
                    ++i;
                }

                _isShowPopup = false;
            }

            // Entries are shown in the order they were added; the Clear after the loop keeps this
            // frame's requests from repeating in the next frame.
            foreach (DialogShowInfo dialogShowInfo in _requiredToShowDialogsImmediately)
            {
                UIManager.instance.ShowDialog(dialogShowInfo.dialogType, dialogShowInfo.parameter);
            }
            _requiredToShowDialogsImmediately.Clear();
        }

        /// <summary>
        /// Escape is handled by the first step that applies: it is ignored during a tutorial room;
        /// otherwise it closes the top dialog, runs the one-shot handler, hides the gifts shop,
        /// goes back a screen, or finally opens the quit dialog.
        /// </summary>
        private void CheckBackButtonPressed()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (RoomState.readOnly.isTutorial)
                    return;

                if (UIManager.instance.TryHideDialog())
                    return;

                if (_backButtonHandler != null)
                {
                    _backButtonHandler();
                    // Cleared after the call, so the next Escape falls through to the later steps
                    // unless a new handler is set.
                    _backButtonHandler = null;
                    return;
                }

                if (giftsAndCollectionsShop.isVisible)
                {
                    giftsAndCollectionsShop.Hide();
                    return;
                }

                if (UIManager.instance.TryShowPreviousScreen())
                {
                    return;
                }

                UIManager.instance.ShowDialog<QuitDialog>();
            }
        }

        /// <summary>
        /// A null popup list returns before any check, including the super VIP trial, which does
        /// not read the list. The order of the checks below is the release order of these queued
        /// dialogs.
        /// </summary>
        private void CheckPromoDialogs()
        {
            List<string> popupsToShow = GameConfig.instance.popupsToShow;
            if (popupsToShow == null)
            {
                return;
            }

            if (GameConfig.instance.superVipEnabled &&
                GameConfig.instance.superVipConfig != null &&
                GameConfig.instance.superVipConfig.showTrial &&
                !PlayerStats.readOnly.isSuperVip &&
                GameConfig.instance.isVipPurchaseEnabled)
            {
                ShowDialogWhenPossible<SuperVipTrialDialog>();
            }

            if (popupsToShow.Contains(PopupType.league))
            {
                ShowDialogWhenPossible<LeaguePromoDialog>();
            }

            if (popupsToShow.Contains(PopupType.leagueStarsPromo) && GameConfig.instance.leagueStarsEnabled)
            {
                ShowDialogWhenPossible<LeagueStarsPromoDialog>();
            }

            if (popupsToShow.Contains(PopupType.clanLeague))
            {
                ShowDialogWhenPossible<ClanLeaguePromoDialog>();
            }

            if (popupsToShow.Contains(PopupType.vip) && !PlayerStats.readOnly.isVip && GameConfig.instance.isVipPurchaseEnabled)
            {
                ShowDialogWhenPossible<VipPromoDialog>();
            }

            if (popupsToShow.Contains(PopupType.superVip) && !PlayerStats.readOnly.isSuperVip && GameConfig.instance.isVipPurchaseEnabled)
            {
                ShowDialogWhenPossible<VipPromoDialog>();
            }

            if (GameConfig.instance.sales != null && GameConfig.instance.sales.coinsSale != null && GameConfig.instance.sales.coinsSale.isActive && SaleDialog.canShowByDelay)
            {
                ShowDialogWhenPossible<SaleDialog>();
            }

            if (popupsToShow.Contains(PopupType.albumsPromo) && _game.albumsController.isEnabled)
            {
                ShowDialogWhenPossible<AlbumsPromoDialog>();
            }

            if (PromoEffectsDialog.needToShowPromo)
            {
                ShowDialogWhenPossible<PromoEffectsDialog>();
            }

            if (PromoActionFramesDialog.needToShowPromo)
            {
                ShowDialogWhenPossible<PromoActionFramesDialog>();
            }

            // Stored as 0 when the server lists the popup and 1 when it does not, so the flags
            // follow the latest startup config.
            PlayerPrefs.SetInt(PlayerPrefsKeys.rateUsDontShow, popupsToShow.Contains(PopupType.rateUs) ? 0 : 1);
            PlayerPrefs.SetInt(PlayerPrefsKeys.vipKissDontShow, popupsToShow.Contains(PopupType.kisses) ? 0 : 1);
        }

        /// <summary>
        /// Besides the config flags, the first-time-shown key must already exist in PlayerPrefs.
        /// </summary>
        private void CheckFreeNoviceCoinsDialog()
        {
            if (GameConfig.instance.freeNoviceBonusEnabled &&
                GameConfig.instance.freeNoviceBonusConfig != null &&
                GameConfig.instance.freeNoviceBonusConfig.needToShow &&
                PlayerPrefs.HasKey(PlayerPrefsKeys.freeNoviceCoinsDialogShownFirstTime))
            {
                ShowDialogImmediately<FreeNoviceCoinsDialog>();
            }
        }

        /// <summary>
        /// Removing the handler before adding it keeps a single subscription across repeated
        /// startup checks; a tutorial start only subscribes and leaves the dialog to the
        /// initialized event.
        /// </summary>
        private void SubscribeAndCheckChestDialog(bool fromTutorial = false)
        {
            //MagicBoxes
            MagicBoxesController.instance.initialized -= MagicBoxesInitialized;
            MagicBoxesController.instance.initialized += MagicBoxesInitialized;

            if (!fromTutorial)
                MagicBoxesInitialized();
        }

        /// <summary>
        /// Hands the pending ad reward check to Advertising.
        /// </summary>
        private void CheckAdsReward()
        {
            Advertising.instance.CheckAdsReward();
        }

        /// <summary>
        /// Opens one task list dialog if any task is finished; the loop stops at the first finished
        /// task.
        /// </summary>
        private void CheckTasksDialog()
        {
            if (_game.playerStats.tasks == null)
            {
                return;
            }

            List<Kiss.Player.Task> tasksList = _game.playerStats.tasks.tasks;

            if (tasksList != null)
            {
                foreach (Kiss.Player.Task task in tasksList)
                {
                    if (task.isFinished)
                    {
                        if (GameConfig.instance.dailyTaskEnabled)
                        {
                            ShowDialogImmediately<DailyTasksListDialog>(DailyTaskTabPanel.NoviceTasks);
                        }
                        else
                        {
                            ShowDialogImmediately<TasksListDialog>();
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Special offers use the immediate path, so they appear on the next frame without waiting
        /// for a screen entry; the event data is the dialog parameter.
        /// </summary>
        private void OnSpecialOfferShowed(SpecialOfferShow data)
        {
            ShowDialogImmediately<SpecialOfferDialog>(data);
        }

        /// <summary>
        /// The limit event's data is not used; the dialog is queued without a parameter.
        /// </summary>
        private void OnKissPointsLimitReceived(Kiss.Network.Events.KissPointsLimit data)
        {
            ShowDialogWhenPossible<KissesLimitForLeagueDialog>();
        }

        #endregion
        /// <summary>
        /// Pairs a dialog type with its optional parameter for UIManager.ShowDialog(Type, object);
        /// duplicate checks compare these fields, not the entry objects.
        /// </summary>
        private class DialogShowInfo
        {
            public Type dialogType;
            public object parameter;
        }
    }

}
