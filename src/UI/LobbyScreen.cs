/*
 * Drives the lobby screen as a view model over LobbyScreenView, turning button presses into screen
 * switches, dialogs and click statistics, and keeping the view's badges and widgets current.
 * OnShowing reads the current unread-message totals, album state and action-league role into the
 * view, then subscribes to backend events and to the albums, clans and action-league controllers.
 * OnHiding closes the gifts shop if it is open and removes those subscriptions, so each show and
 * hide must come in pairs to avoid duplicate handlers. Most navigation methods follow one pattern:
 * send a statistic, wrap UIManager.ShowScreenAsync for the target screen in a task, and hand it to
 * LoadingScreen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Kiss.Albums;
using Kiss.Basic;
using Kiss.Config;
using Kiss.Leagues;
using Kiss.Network;
using Kiss.Network.Events;
using Kiss.Player;
using Kiss.Sales;
using Kiss.Stats;
using Kiss.UI.ActionLeague;
using Kiss.UI.Albums;
using Kiss.UI.Clans;
using Kiss.UI.Contacts;
using Kiss.UI.Contest;
using Kiss.UI.Dialogs;
using Kiss.UI.Guests;
using Kiss.UI.Inventory;
using Kiss.UI.Leagues;
using Kiss.UI.PlayerProfile;
using Kiss.UI.PlayerProfileSettings;
using Kiss.UI.Room;
using Kiss.UI.UserDialogs;
using Kiss.UI.Vip;
using Kiss.UI.WheelOfFortune;
using Mellemex.Utils;
using Kiss.Statistics;
using UnityEngine;
using static Mellemex.Utils.ReadOnlySingletonMonoBehaviour<Kiss.Stats.PlayerStats, Kiss.Stats.PlayerStatsReadOnly>;

namespace Kiss.UI
{
    [ScreenResource("LobbyScreen", typeof(LobbyScreenView))]
    public class LobbyScreen : AScreenViewModel<LobbyScreenView>
    {
        /// <summary>
        /// Default place tag attached to click statistics from this screen, and used as the
        /// fallback place for the task list, magic boxes and magic kiss dialogs.
        /// </summary>
        private const string _placeStatistic = "fromMeta";

        /// <summary>
        /// Messages that arrived while the screen was shown, added on top of the stored unread
        /// totals. OnShowing resets it to zero because it re-reads those totals from readOnly.
        /// </summary>
        private int _unreadMessagesIncrement;
        
        /// <summary>
        /// Returns false, so the same view model is kept across hides and OnShowing runs again on
        /// each later show.
        /// </summary>
        public override bool destroyingOnHide { get { return false; } }

        /// <summary>
        /// Passes the albums controller's remaining time through for the view.
        /// </summary>
        public float albumsRemainingTime { get { return _game.albumsController.albumsRemainingTime; } }
        
        /// <summary>
        /// Fills the view from the current state before subscribing, so the buttons are correct
        /// even if no event arrives. It completes the progress state at once, so showing does not
        /// wait on anything here.
        /// </summary>
        public override IEnumerator OnShowing(ProgressState state, object parameter)
        {
            _unreadMessagesIncrement = 0;

            // readOnly is reached through the static import of the PlayerStats singleton; the ward
            // count is added to the player's own unread count for one badge number.
            _view.UpdateMessangerButton(readOnly.totalUnreadedMessageCount + readOnly.totalUnreadedMessageCountWard);
            
            // These two calls are also subscribed to onInitialized below, so the album button is
            // refreshed again if the albums controller finishes initializing after the screen is
            // shown.
            CheckAlbumsBtn();
            _view.UpdateAlbumsButtonCounter();
            _view.UpdateActionLeagueButton(_game.actionLeagueController.GetRoleIcon(_game.playerStats.profile.actionState));

            BackendConnection.AddEventsListener<DialogsReceiveMessage>(OnMessageReceived);
            BackendConnection.AddEventsListener<ChangeWidget>(OnChangeWidgetReceived);
            
            // Each += here needs a matching -= in OnHiding, because the screen survives hiding and
            // would otherwise add the handler again on the next show.
            _game.albumsController.onCollectedCollectionsUpdated += _view.UpdateAlbumsButtonCounter;
            _game.albumsController.onDisabled += DisableAlbums;
            _game.albumsController.onInitialized += CheckAlbumsBtn;
            _game.albumsController.onInitialized += _view.UpdateAlbumsButtonCounter;
            _game.clans.onClanUserExitReceived += OnUserExitFromClan;
            _view.onActionLeagueButtonClicked += OnActionLeagueButtonClicked;
            _game.actionLeagueController.onActionLeagueRoleReceived += OnActionLeagueRoleReceived;
            _game.actionLeagueController.onTimerChaged += OnActionLeagueTimerChanged;
            _game.actionLeagueController.onActionLeaguePrepareCompleatedReceived += OnActionLeagueCompleatedReceived;
            _game.actionLeagueController.onActionLeagueMainCompleatedReceived += OnActionLeagueCompleatedReceived;

            state.Complete();
            yield break;
        }

        public override IEnumerator OnHiding(ProgressState state)
        {
            // Closes the gifts and collections shop opened from this screen so it does not stay on
            // top of the next screen.
            if (KissUI.instance.giftsAndCollectionsShop.isVisible) KissUI.instance.giftsAndCollectionsShop.Hide();
            
            _game.backendConnection.RemoveListener<DialogsReceiveMessage>(OnMessageReceived);
            
            _game.albumsController.onCollectedCollectionsUpdated -= _view.UpdateAlbumsButtonCounter;
            _game.albumsController.onDisabled -= DisableAlbums;
            _game.albumsController.onInitialized -= CheckAlbumsBtn;
            _game.albumsController.onInitialized -= _view.UpdateAlbumsButtonCounter;
            _game.clans.onClanUserExitReceived -= OnUserExitFromClan;
            _view.onActionLeagueButtonClicked -= OnActionLeagueButtonClicked;
            _game.actionLeagueController.onActionLeagueRoleReceived -= OnActionLeagueRoleReceived;
            _game.actionLeagueController.onTimerChaged -= OnActionLeagueTimerChanged;
            _game.actionLeagueController.onActionLeaguePrepareCompleatedReceived -= OnActionLeagueCompleatedReceived;
            _game.actionLeagueController.onActionLeagueMainCompleatedReceived -= OnActionLeagueCompleatedReceived;
            yield break;
        }

        /// <summary>
        /// Sends the random-room click, then shows RoomScreen through the loading screen. The
        /// second argument to LoadingScreen.Show is true only when RoomScreen is not cached yet;
        /// the same check is used by the other navigation methods.
        /// </summary>
        public void GoToRoom()
        {
            Statistic.Send(LogKeys.roomRandomClick, string.Empty, _placeStatistic);
            
            var screenTask = new FunctionalTask(UIManager.instance.ShowScreenAsync<RoomScreen>);
            LoadingScreen.instance.Show(screenTask, !UIManager.instance.IsScreenCached<RoomScreen>(), false);
        }

        public void OpenTasksList(Canvas buttonCanvas)
        {
            KissUI.instance.ShowTaskListDialog(buttonCanvas, _placeStatistic);
        }

        /// <summary>
        /// Opens the bank dialog when BankDialog.CanShow allows it; otherwise shows the dialog
        /// about in-app purchases not being initialized, with no parameter.
        /// </summary>
        public void GoToCoinsShop(string fromPlace)
        {
            if (BankDialog.CanShow())
                _game.uiManager.ShowDialog<BankDialog>(fromPlace);
            else
                _game.uiManager.ShowDialog<IapsNotInitializedDialog>(null);
        }

        public void GoToLeagueScreen(string placeFrom)
        {
            Statistic.Send(LogKeys.leagueScreenClick, string.Empty, placeFrom);
            
            var screenTask = new FunctionalTask(UIManager.instance.ShowScreenAsync<LeaguesScreen>);
            LoadingScreen.instance.Show(screenTask, !UIManager.instance.IsScreenCached<LeaguesScreen>(), false);
        }
        
        /// <summary>
        /// Unlike the other league screen, this sends no statistic and passes placeFrom to
        /// ClanLeagueScreen as the show parameter.
        /// </summary>
        public void GoToClubLeagueScreen(string placeFrom)
        {
            var screenTask = new FunctionalTaskWithParameter<object>(UIManager.instance.ShowScreenAsync<ClanLeagueScreen>, placeFrom);
            LoadingScreen.instance.Show(screenTask, !UIManager.instance.IsScreenCached<ClanLeagueScreen>(), false);
        }

        public void GoToContestScreen(string placeFrom)
        {
            Statistic.Send(LogKeys.contestScreenClick, string.Empty, placeFrom);
            
            var screenTask = new FunctionalTask(UIManager.instance.ShowScreenAsync<ContestScreen>);
            LoadingScreen.instance.Show(screenTask, !UIManager.instance.IsScreenCached<ContestScreen>(), false);
        }

        public void GoToContacts()
        {
            Statistic.Send(LogKeys.contactsScreenClick, string.Empty, _placeStatistic);
            
            var screenTask = new FunctionalTask(UIManager.instance.ShowScreenAsync<ContactsScreen>);
            LoadingScreen.instance.Show(screenTask, !UIManager.instance.IsScreenCached<ContactsScreen>(), false);
        }

        /// <summary>
        /// Only VIP or super VIP players reach GuestsScreen; everyone else gets the VIP sale dialog
        /// instead. The click is logged in both cases.
        /// </summary>
        public void GoToGuests()
        {
            Statistic.Send(LogKeys.guestsScreenClick);
            
            if (readOnly.isVip || readOnly.isSuperVip)
            {
                var screenTask = new FunctionalTask(UIManager.instance.ShowScreenAsync<GuestsScreen>);
                LoadingScreen.instance.Show(screenTask, !UIManager.instance.IsScreenCached<GuestsScreen>(), false);
            }
            else
            {
                UIManager.instance.ShowDialog<VipSalePointGuestDialog>(null);
            }
        }

        /// <summary>
        /// Passes the player's own profile to ProfileScreen and always passes true as the second
        /// LoadingScreen argument, without checking the cache.
        /// </summary>
        public void GoToMyProfile()
        {
            var screenTask = new FunctionalTaskWithParameter<object>(UIManager.instance.ShowScreenAsync<ProfileScreen>, _game.playerStats.profile);
            LoadingScreen.instance.Show(screenTask, true, false);
        }

        /// <summary>
        /// AlbumScreen receives a fixed place string as its show parameter.
        /// </summary>
        public void GoToAlbumsScreen()
        {
            var screenTask = new FunctionalTaskWithParameter<string>(UIManager.instance.ShowScreenAsync<AlbumScreen>, "from_meta_widget");
            LoadingScreen.instance.Show(screenTask, !UIManager.instance.IsScreenCached<AlbumScreen>(), false);
        }

        public void ShowSettingsScreen()
        {
            var screenTask = new FunctionalTask(UIManager.instance.ShowScreenAsync<ProfileSettingsScreen>);
            LoadingScreen.instance.Show(screenTask, !UIManager.instance.IsScreenCached<ProfileSettingsScreen>(), false);
        }

        public void GoToDialogsList()
        {
            var screenTask = new FunctionalTask(UIManager.instance.ShowScreenAsync<DialogsScreen>);
            LoadingScreen.instance.Show(screenTask, !UIManager.instance.IsScreenCached<DialogsScreen>(), false);
        }

        public void GoToWheelScreen()
        {
            Statistic.Send(LogKeys.wheelScreenClick, string.Empty, _placeStatistic);
            
            var screenTask = new FunctionalTask(UIManager.instance.ShowScreenAsync<WheelOfFortuneScreen>);
            LoadingScreen.instance.Show(screenTask, !UIManager.instance.IsScreenCached<WheelOfFortuneScreen>(), false);
        }

        public void GoToInventoryScreen()
        {
            Statistic.Send(LogKeys.inventoryScreenClick, string.Empty, _placeStatistic);
            
            var screenTask = new FunctionalTask(UIManager.instance.ShowScreenAsync<InventoryScreen>);
            LoadingScreen.instance.Show(screenTask, !UIManager.instance.IsScreenCached<InventoryScreen>(), false);
        }

        /// <summary>
        /// The game config flag picks the screen: with super VIP enabled it logs the super VIP
        /// click with a widget place and opens SuperVipScreen, otherwise it logs the VIP click with
        /// the default place and opens VipScreen.
        /// </summary>
        public void GoToVipScreen()
        {
            if (GameConfig.instance.superVipEnabled)
            {
                Statistic.Send(LogKeys.superVipScreenClick, string.Empty, "fromMetaWidget");
            
                var superVipScreenTask = new FunctionalTask(UIManager.instance.ShowScreenAsync<SuperVipScreen>);
                LoadingScreen.instance.Show(superVipScreenTask, !UIManager.instance.IsScreenCached<SuperVipScreen>(), false);
            }            
            else
            {
                Statistic.Send(LogKeys.vipScreenClick, string.Empty, _placeStatistic);
                
                var vipScreenTask = new FunctionalTask(UIManager.instance.ShowScreenAsync<VipScreen>);
                LoadingScreen.instance.Show(vipScreenTask, !UIManager.instance.IsScreenCached<VipScreen>(), false);
            }

        }

        public void GoToClanScreen(string placeFrom)
        {
            Statistic.Send(LogKeys.clanScreenClick, string.Empty, placeFrom);
            
            var screenTask = new FunctionalTask(UIManager.instance.ShowScreenAsync<ClanScreen>);
            LoadingScreen.instance.Show(screenTask, !UIManager.instance.IsScreenCached<ClanScreen>(), false);
        }

        public void GoToClanSearchScreen()
        {
            var screenTask = new FunctionalTask(UIManager.instance.ShowScreenAsync<ClanSearchScreen>);
            LoadingScreen.instance.Show(screenTask, !UIManager.instance.IsScreenCached<ClanSearchScreen>(), false);
        }

        public void ShowGiftsAndCollectionsShopForUsers(string placeFrom)
        {
            // The view's player icon is handed to the shop along with the player's profile.
            KissUI.instance.ShowGiftAndCollectionsShop(_game.playerStats.profile, _view.playerIcon, placeFrom);
        }

        /// <summary>
        /// Does nothing unless magic boxes are available. An empty place is replaced by the default
        /// tag, so ShowMagicBoxDialog() opens the dialog with place "fromMeta"; needUpdateTime is
        /// passed through unchanged.
        /// </summary>
        public void ShowMagicBoxDialog(string place = "", bool needUpdateTime = false)
        {
            if (MagicBoxesController.instance.isBoxesAvailable) MagicBoxesController.instance.ShowMagicBoxesDialog(place == string.Empty ? _placeStatistic : place, needUpdateTime);
        }

        public void ShowMagicKissPromo()
        {
            // Shows the magic kiss dialog immediately, but only while the magic kiss sale is
            // active.
            if (SalesController.instance.magicKiss.isActive) KissUI.instance.ShowDialogImmediately<MagicalKissDialog>(_placeStatistic);
        }

        public void ShowClubLeagueResults(ClanLeagueRewardsReadOnly leagueReward)
        {
            _game.uiManager.ShowDialog<ClanLeagueRewardsDialog>(leagueReward);
        }

        /// <summary>
        /// Unlike ShowMagicBoxDialog, an empty place is passed on as it is.
        /// </summary>
        public void ShowLeaguepass(string place ="")
        {
            _game.magicBoxesController.ShowLeaguePassDialog(place);
        }

        /// <summary>
        /// The statistic always records the sales place; the place argument only goes to
        /// SuperVipScreen as its show parameter.
        /// </summary>
        public void GoToSuperVip(string place = "")
        {
            Statistic.Send(LogKeys.superVipScreenClick, string.Empty, "fromMetaSales");
            var screenTask = new FunctionalTaskWithParameter<string>(UIManager.instance.ShowScreenAsync<SuperVipScreen>, place);
            LoadingScreen.instance.Show(screenTask, !UIManager.instance.IsScreenCached<SuperVipScreen>(), false);
        }

        /// <summary>
        /// Logs which sale slide the slider moved to. Negative tabs, a missing slide config,
        /// out-of-range tabs and null entries are skipped; with three sales, tab 3 fails the Count
        /// check and sends nothing.
        /// </summary>
        public void OnSaleSlideScroll(int tab)
        {
            var salesConfig = SalesSliderController.instance.saleSlidesConfig != null
                ? SalesSliderController.instance.saleSlidesConfig.sales
                : null;
            if (tab >= 0 && salesConfig != null && salesConfig.Count > tab && salesConfig[tab] != null)
            {
                Statistic.Send(LogKeys.metaSaleSliding, salesConfig[tab].type);
            }
        }

        /// <summary>
        /// Counts new messages locally and adds them to the stored totals. With 4 own unread, 1
        /// ward unread and two arrivals, the badge shows 7.
        /// </summary>
        private void OnMessageReceived(DialogsReceiveMessage eventData)
        {
            _unreadMessagesIncrement++;
            _view.UpdateMessangerButton(readOnly.totalUnreadedMessageCount + readOnly.totalUnreadedMessageCountWard + _unreadMessagesIncrement);
        }

        /// <summary>
        /// Hides the album button state when the albums controller reports it is disabled.
        /// </summary>
        private void DisableAlbums()
        {
            _view.UpdateAlbumsButton(false, false);
        }

        /// <summary>
        /// Marks albums as new when the config has albums and their control sum differs from the
        /// one saved in PlayerPrefs. If nothing has been saved yet, the default is compared
        /// instead. The button's enabled state comes from the controller.
        /// </summary>
        private void CheckAlbumsBtn()
        {
            var hasNewAlbums = GameConfig.instance.albums != null && GameConfig.instance.albums.controlSum != PlayerPrefs.GetString(PlayerPrefsKeys.albumsControlSum, string.Empty);
            _view.UpdateAlbumsButton(_game.albumsController.isEnabled, hasNewAlbums);
        }

        /// <summary>
        /// The clan button is refreshed only when the user leaving the clan is the local player;
        /// exits of other members are ignored here.
        /// </summary>
        private void OnUserExitFromClan(Profile leavingUser, bool isKick)
        {
            if (leavingUser.userId == readOnly.profile.userId)
            {
                _view.UpdateClanButton();
            }
        }
    
        /// <summary>
        /// Wired to the view's action league button in OnShowing; logs the click with a widget
        /// place and opens ActionLeaguesScreen.
        /// </summary>
        private void OnActionLeagueButtonClicked()
        {
            Statistic.Send(LogKeys.contestScreenClick, string.Empty, "from_meta_widget");
            var screenTask = new FunctionalTask(UIManager.instance.ShowScreenAsync<ActionLeaguesScreen>);
            LoadingScreen.instance.Show(screenTask, !UIManager.instance.IsScreenCached<ActionLeaguesScreen>(), false);
        }
        
        /// <summary>
        /// Handles both the prepare and main completion events: it reads the role icon and the
        /// remaining time from the player's current action state.
        /// </summary>
        private void OnActionLeagueCompleatedReceived(string obj)
        {
            _view.UpdateActionLeagueButton(_game.actionLeagueController.GetRoleIcon(_game.playerStats.profile.actionState));
            _view.UpdateActionLeagueButton(_game.playerStats.profile.actionState.timeLeft);
        }

        /// <summary>
        /// Timer ticks from the controller go straight to the button.
        /// </summary>
        private void OnActionLeagueTimerChanged(TimeSpan timeLeft)
        {
            _view.UpdateActionLeagueButton(timeLeft);
        }

        /// <summary>
        /// Only the sprite of the received role image reaches the view.
        /// </summary>
        private void OnActionLeagueRoleReceived(int roleId, SpriteRef roleImg)
        {
            _view.UpdateActionLeagueButton(roleImg.sprite);
        }

        /// <summary>
        /// A backend message picks which bottom widget the view shows.
        /// </summary>
        private void OnChangeWidgetReceived(ChangeWidget data)
        {
            _view.ChangeBottomWidget(data.widgetType);
        }
    }
}
