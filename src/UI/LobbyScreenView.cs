/*
 * Builds and keeps current the lobby screen: a profile panel, counter and timer buttons, a sale
 * banner carousel, and a bottom row of league, club league and contest widgets. OnShow subscribes
 * to player-stats, config, sales and offline-room events, then refreshes every element from
 * PlayerStats.readOnly and GameConfig.instance. OnHide detaches those same handlers again. Button
 * presses and banner taps go to the screen's view model, which opens other screens and dialogs.
 * The bottom widgets are destroyed and re-instantiated from prefabs on every show, and they
 * subscribe to league, clan league and contest events by removing a handler before adding it, so
 * repeated shows leave one copy of each.
 */
using System;
using System.Collections.Generic;
using Kiss.Config;
using Kiss.Leagues;
using Kiss.Player;
using Kiss.Sales;
using Kiss.Stats;
using Kiss.UI.Common;
using Kiss.UI.Dialogs;
using Kiss.UI.Lobby;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;


namespace Kiss.UI
{
    /// <summary>
    /// View half of the lobby screen; _viewModel comes from the AScreenView base and carries out
    /// all navigation, while this class only reads state and sets up widgets.
    /// </summary>
    public class LobbyScreenView: AScreenView<LobbyScreen>
    {
        [SerializeField]
        private ProfilePanel
            _profilePanel;
        [SerializeField]
        private HorizontalLayoutGroup
            _bottomPanel;
        /// <summary>
        /// Prefab table searched by LobbyWidget.Type when the bottom panel is built; a missing
        /// entry for a type is logged and that widget is skipped, leaving its field null.
        /// </summary>
        [SerializeField]
        private List<LobbyWidgetTypeInfo>
            _lobbyWidgetsPrefabs;
        [SerializeField]
        private LobbyButton
            _tasksButton;
        [SerializeField]
        private LobbyButton
            _vipButton;
        [SerializeField]
        private LobbyButton
            _guestButton;
        [SerializeField]
        private LobbyButton
            _inventoryButton;
        [SerializeField]
        private LobbyButton
            _messangerButton;
        [SerializeField]
        private ButtonWithEventChangeableImageAndText
            _clanButton;
        [SerializeField]
        private LobbyButton
            _albumsButton;
        [SerializeField]
        private LobbyButtonComplex
            actionLeagueButton;
        [SerializeField]
        private SaleSlidesScroll
            _saleSlidesScroll;
        /// <summary>
        /// Canvas handed to the view model when the task list is opened from the tasks button.
        /// </summary>
        [SerializeField]
        private Canvas
            _tasksButtonCanvas;
        [SerializeField]
        private TopPanel
            _topPanel;
        /// <summary>
        /// Anchor whose world position the gifts shop is moved to when the old gifts shop layout is
        /// used.
        /// </summary>
        [SerializeField]
        private RectTransform
            _giftsShopPlaceholder;
        /// <summary>
        /// Anchor whose screen rect the gifts shop is stretched to when giftsShopV2Enabled is on.
        /// </summary>
        [SerializeField]
        private RectTransform
            _giftsShopExtendPlaceholder;

        /// <summary>
        /// Place key passed to the top panel on every show; the coins shortcut on this screen sends
        /// its own "fromMeta" string instead.
        /// </summary>
        private const string _statisticHeaderPlace = "fromMetaHeaderInfo";

        /// <summary>
        /// The three bottom widgets are created in InitializeBottomPanel; each update method
        /// returns early while its widget is null.
        /// </summary>
        private LeagueLobbyWidget _leagueWidget;
        private ContestLobbyWidget _contestWidget;
        private ClubLeagueLobbyWidget _clubLeagueWidget;

        /// <summary>
        /// Set when the "supervip" bottom widget was requested and cleared by the widget's own
        /// callback; UpdateLeagueWidgetState reads it so the icon comes back after the league
        /// widget is re-initialized.
        /// </summary>
        private bool _isSVipWidgetIconEnable;

        public PlayerIcon playerIcon
        {
            get
            {
                return _profilePanel.playerIcon;
            }
        }

        /// <summary>
        /// Raised, through DelegateExtentions.Dispatch, when the action league button is clicked;
        /// the view does no navigation of its own for that button.
        /// </summary>
        public event Action onActionLeagueButtonClicked;

        public void OnPlayButtonPressed()
        {
            _viewModel.GoToRoom();
        }

        public void OnCoinsButtonPressed()
        {
            _viewModel.GoToCoinsShop("fromMeta");
        }

        public void OnDialogsListButtonPressed()
        {
            _viewModel.GoToDialogsList();
        }

        public void OnContactsButtonPressed()
        {
            _viewModel.GoToContacts();
        }

        public void OnGuestsButtonPressed()
        {
            _viewModel.GoToGuests();
        }

        public void OnWheelOfFortuneButtonPressed()
        {
            _viewModel.GoToWheelScreen();
        }

        public void OnPlayerIconPressed()
        {
            _viewModel.GoToMyProfile();
        }

        public void OnInventoryButtonPressed()
        {
            _viewModel.GoToInventoryScreen();
        }

        public void OnVipButtonPressed()
        {
            _viewModel.GoToVipScreen();
        }

        public void OnTaskButtonPressed()
        {
            // The canvas is passed along so the view model can place the task list relative to the
            // tasks button.
            _viewModel.OpenTasksList(_tasksButtonCanvas);
        }

        public void OnAlbumsButtonPressed()
        {
            _viewModel.GoToAlbumsScreen();
        }

        public void UpdateMessangerButton(int unreadMessagesCount)
        {
            _messangerButton.count = unreadMessagesCount;
        }

        /// <summary>
        /// Only the number of collected collections is shown; if the albums data is null the
        /// counter keeps whatever value it had before.
        /// </summary>
        public void UpdateAlbumsButtonCounter()
        {
            if ((PlayerStats.readOnly.albums != null))
            {
                _albumsButton.count = PlayerStats.readOnly.albums.collectedCollections;
            }
        }

        /// <summary>
        /// When the button reference is unset, visibility and sticker stay as they are; the sticker
        /// flag defaults to off when only visibility is passed.
        /// </summary>
        public void UpdateAlbumsButton(bool isActive, bool showSticker = false)
        {
            if ((_albumsButton != null))
            {
                _albumsButton.gameObject.SetActive(isActive);
                _albumsButton.showSticker = showSticker;
            }
        }

        /// <summary>
        /// Only the "supervip" type has an effect, and only when a league widget exists, super VIP
        /// is enabled in config and the player is not already super VIP; any other type or state is
        /// ignored.
        /// </summary>
        public void ChangeBottomWidget(string type)
        {
            if ((type == "supervip" && (_leagueWidget != null) && GameConfig.instance.superVipEnabled && !PlayerStats.readOnly.isSuperVip))
            {
                // The flag is set before the icon is turned on so a later league widget rebuild
                // re-applies the icon until OnDisableVipWidget clears it.
                _isSVipWidgetIconEnable = true;
                _leagueWidget.ActivateSVipIcon(new Action(OnDisableVipWidget));
            }
        }

        private void OnDisableVipWidget()
        {
            _isSVipWidgetIconEnable = false;
        }

        private void OnTasksChanged()
        {
            UpdateTasksButton();
        }

        /// <summary>
        /// Shows the tasks button with its count or hides it. The count is reset first so a hidden
        /// button never keeps a stale number.
        /// </summary>
        private void UpdateTasksButton()
        {
            _tasksButton.count = 0;
            // Missing task data, or an active offline room, hides the button regardless of the
            // daily-task setting.
            if (((PlayerStats.readOnly.userTasks == null) || (PlayerStats.readOnly.userTasks.tasks == null) || OfflineRoomController.instance.offlineRoomEnabled))
            {
                _tasksButton.gameObject.SetActive(false);
            }
            else
            {
                // With daily tasks enabled the button stays visible even with an empty task list;
                // otherwise it appears only while at least one task exists. Either way the badge
                // shows taskCount, which may differ from the list size.
                if (GameConfig.instance.dailyTaskEnabled)
                {
                    _tasksButton.gameObject.SetActive(true);
                    _tasksButton.count = PlayerStats.readOnly.userTasks.taskCount;
                }
                else
                {
                    if (PlayerStats.readOnly.userTasks.tasks.Count > 0)
                    {
                        _tasksButton.gameObject.SetActive(true);
                        _tasksButton.count = PlayerStats.readOnly.userTasks.taskCount;
                    }
                    else
                    {
                        _tasksButton.gameObject.SetActive(false);
                    }
                }
            }
        }

        private void OnGuestCountChanged(ulong count)
        {
            UpdateGuestButton(count);
        }

        private void OnInventoryNewItemAdded()
        {
            UpdateInventoryButton();
        }

        /// <summary>
        /// The ulong guest count is cast to int; in an unchecked context a value above int.MaxValue
        /// would not come through intact.
        /// </summary>
        private void UpdateGuestButton(ulong count)
        {
            _guestButton.count = (int)count;
        }

        /// <summary>
        /// Overload used on show, reading the count straight from player stats instead of an event
        /// argument.
        /// </summary>
        private void UpdateGuestButton()
        {
            _guestButton.count = (int)PlayerStats.readOnly.guestCount;
        }

        private void UpdateInventoryButton()
        {
            if ((PlayerStats.readOnly.inventory != null))
            {
                _inventoryButton.count = PlayerStats.readOnly.inventory.newItemCount;
            }
        }

        /// <summary>
        /// A clan member gets the emblem URL built from the clan icon id, plus the clan name;
        /// without a profile, clan membership or clans config, the button is reset by the
        /// parameterless Initialize.
        /// </summary>
        public void UpdateClanButton()
        {
            var profile = PlayerStats.readOnly.profile;
            if (profile != null && profile.isInClan && (GameConfig.instance.clans != null))
            {
                _clanButton.Initialize(GameConfig.instance.clans.GetClanEmblemUrl(profile.clanIconId), profile.clanName);
            }
            else
            {
                _clanButton.Initialize();
            }
        }

        /// <summary>
        /// Shows the action league button only when the profile has an action state. The state is
        /// passed to the button only when the player holds a role; otherwise only the role icon is
        /// set.
        /// </summary>
        public void UpdateActionLeagueButton(Sprite roleIcon)
        {
            var profile = PlayerStats.readOnly.profile;
            if ((profile != null && profile.actionState != null))
            {
                if ((profile.actionState.isIHaveRole))
                {
                    actionLeagueButton.Initialize(roleIcon, profile.actionState);
                }
                else
                {
                    actionLeagueButton.Initialize(roleIcon);
                }

                actionLeagueButton.gameObject.SetActive(true);
            }
            else
            {
                actionLeagueButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Re-initializes the action league button from the remaining time alone and leaves its
        /// visibility as it is.
        /// </summary>
        internal void UpdateActionLeagueButton(TimeSpan timeLeft)
        {
            actionLeagueButton.Initialize(timeLeft);
        }

        /// <summary>
        /// Compares each finish time with the current Unix time. Plain VIP counts only while super
        /// VIP is disabled in config. When both are live, the super VIP branch runs second and its
        /// end time overwrites the plain VIP one.
        /// </summary>
        private void UpdateVipButton()
        {
            bool isVipExists = (PlayerStats.readOnly.isVip && GameConfig.instance.superVipEnabled == false && Extensions.GetUnixTime() < PlayerStats.readOnly.vipFinishTime);
            bool isSuperVipExists = (PlayerStats.readOnly.isSuperVip && Extensions.GetUnixTime() < PlayerStats.readOnly.superVipFinishTime);
            _vipButton.showTimer = (isVipExists || isSuperVipExists);
            if (isVipExists)
            {
                // Example: vipFinishTime 1000 and current time 400 give 600 seconds, converted to
                // a remaining-time value for the button timer.
                _vipButton.endTime = DateUtils.ConvertToRemaringTime(PlayerStats.readOnly.vipFinishTime - Extensions.GetUnixTime());
            }
            if (isSuperVipExists)
            {
                _vipButton.endTime = DateUtils.ConvertToRemaringTime(PlayerStats.readOnly.superVipFinishTime - Extensions.GetUnixTime());
            }
        }

        /// <summary>
        /// Handlers are attached with new delegate instances; OnHide removes them with equal new
        /// instances, which works because delegate equality compares target and method.
        /// </summary>
        protected override void OnShow()
        {
            // Assigned rather than added, so repeated shows replace the click handler instead of
            // stacking it.
            _clanButton.onButtonClick = new Action(OnClanScreenShow);
            _profilePanel.onSettingsPressed += new Action(OnSettingsButtonPressed);
            _profilePanel.onProfilePressed += new Action(OnProfilePressed);
            _saleSlidesScroll.onSaleSlidePressed += new Action<SaleSlide>(OnSaleSlidePressed);
            _saleSlidesScroll.pager.onPageChanged += new Action<int>(OnSaleSlideScroll);
            SingletonMonoBehaviour<SalesController>.instance.onActivatedX2Stickers += new Action(UpdateAlbumsTimer);
            // The albums config may be absent, so its event is only subscribed when it exists;
            // OnHide makes the same check.
            if ((GameConfig.instance.albums != null))
            {
                GameConfig.instance.albums.albumsConfigUpdated += new Action(UpdateAlbumsTimer);
            }

            _topPanel.SetupStatisticPlace(_statisticHeaderPlace);
            _profilePanel.UpdateAvatar();
            _profilePanel.UpdateStats();
            _profilePanel.SetupHints();
            _saleSlidesScroll.Initialize();
            // Builds the bottom widgets before the separate CheckContestState call, which needs
            // _contestWidget to exist.
            InitializeBottomPanel();
            // The contest state was already applied while the panel was built; this runs it again,
            // and the remove-before-add in CheckContestState keeps one reward subscription.
            CheckContestState();
            UpdateTasksButton();
            UpdateGuestButton();
            UpdateVipButton();
            UpdateInventoryButton();
            UpdateClanButton();
            UpdateAlbumsTimer();
            // May open the magic box dialog as soon as the lobby shows.
            CheckChestDialog();
            // Task and inventory data can be null, so their events are only subscribed when
            // present; a later arrival of that data gets no subscription until the next show.
            if ((PlayerStats.readOnly.userTasks != null))
            {
                PlayerStats.readOnly.userTasks.onTasksUpdated += new Action(OnTasksChanged);
            }

            PlayerStats.readOnly.onGuestCountChanged += new Action<ulong>(OnGuestCountChanged);
            PlayerStats.readOnly.onVipTimeChanged += new Action(UpdateVipButton);
            if ((PlayerStats.readOnly.inventory != null))
            {
                PlayerStats.readOnly.inventory.onNewItemAdded += new Action(OnInventoryNewItemAdded);
            }

            // The profile is dereferenced here without a null check, so it must be set before the
            // screen shows.
            ProfileReadOnly profile = PlayerStats.readOnly.profile;
            // onActiveIconChanged is a delegate field rather than an event, so Delegate.Combine is
            // used to append this handler without replacing existing ones.
            profile.onActiveIconChanged = (Action)Delegate.Combine((Delegate)profile.onActiveIconChanged, new Action(OnActiveIconChanged));
            // Reloaded sale slides rebuild the carousel through the same Initialize used on show.
            SingletonMonoBehaviour<SalesSliderController>.instance.saleSlidesLoaded += new Action(_saleSlidesScroll.Initialize);
            // All six start and completion events of the three x2 sales go to UpdateX2, which
            // refreshes every bottom widget's x2 marker at once.
            SingletonMonoBehaviour<SalesController>.instance.x2League.onStarted += new Action(UpdateX2);
            SingletonMonoBehaviour<SalesController>.instance.x2League.onCompleted += new Action(UpdateX2);
            SingletonMonoBehaviour<SalesController>.instance.x2ClanLeague.onStarted += new Action(UpdateX2);
            SingletonMonoBehaviour<SalesController>.instance.x2ClanLeague.onCompleted += new Action(UpdateX2);
            SingletonMonoBehaviour<SalesController>.instance.x2Contest.onStarted += new Action(UpdateX2);
            SingletonMonoBehaviour<SalesController>.instance.x2Contest.onCompleted += new Action(UpdateX2);
            actionLeagueButton.onButtonClick += new Action(OnActionLeagueButtonClick);
            OfflineRoomController.instance.onOfflineRoomExit += new Action(OnOfflineRoomExit);
        }

        /// <summary>
        /// Leaving the offline room can make the tasks button visible again, since an active
        /// offline room hides it.
        /// </summary>
        private void OnOfflineRoomExit()
        {
            UpdateTasksButton();
        }

        private void OnActionLeagueButtonClick()
        {
            DelegateExtentions.Dispatch(onActionLeagueButtonClicked);
        }

        /// <summary>
        /// Each widget is checked separately because any of them can be null when its prefab was
        /// missing; each reads only its own x2 sale.
        /// </summary>
        private void UpdateX2()
        {
            if (_leagueWidget != null)
            {
                _leagueWidget.isX2Active = SingletonMonoBehaviour<SalesController>.instance.x2League.isActive;
            }

            if (_contestWidget != null)
            {
                _contestWidget.isX2Active = SingletonMonoBehaviour<SalesController>.instance.x2Contest.isActive;
            }

            if (_clubLeagueWidget != null)
            {
                _clubLeagueWidget.isX2Active = SingletonMonoBehaviour<SalesController>.instance.x2ClanLeague.isActive;
            }
        }

        /// <summary>
        /// Without albums config the timer is left as it is. Otherwise the timer shows only when
        /// the config enables it and the view model reports time left above zero.
        /// </summary>
        private void UpdateAlbumsTimer()
        {
            if (GameConfig.instance.albums == null)
            {
                return;
            }

            _albumsButton.showTimer = (GameConfig.instance.albums.timerEnabled && (_viewModel.albumsRemainingTime > 0 ));
            // Returns before setting the end time so a zero or negative remaining time is never
            // cast to ulong.
            if ((!(GameConfig.instance.albums.timerEnabled) || (_viewModel.albumsRemainingTime <= 0)))
            {
                return;
            }

            // Example: a remaining time of 3600 seconds becomes a remaining-time value for the
            // button, and the converter formats each tick with ConvertToShortFormat using 2 as its
            // second argument.
            _albumsButton.endTime = DateUtils.ConvertToRemaringTime((ulong)_viewModel.albumsRemainingTime);
            _albumsButton.GetTimer().onTimeConvert = new Timer.ConvertTime((TimeSpan t) => {
                return DateUtils.ConvertToShortFormat(t, 2);
            });
        }

        /// <summary>
        /// Mirrors OnShow's subscriptions one for one. The league, club league, contest and
        /// kiss-count handlers added by the bottom widgets, the clan button handler, and the
        /// sales-slide pager state are not touched here.
        /// </summary>
        protected override void OnHide()
        {
            _profilePanel.OnHide();
            _profilePanel.onSettingsPressed -= new Action(OnSettingsButtonPressed);
            _profilePanel.onProfilePressed -= new Action(OnProfilePressed);
            _saleSlidesScroll.onSaleSlidePressed -= new Action<SaleSlide>(OnSaleSlidePressed);
            _saleSlidesScroll.pager.onPageChanged -= new Action<int>(OnSaleSlideScroll);
            SingletonMonoBehaviour<SalesController>.instance.onActivatedX2Stickers -= new Action(UpdateAlbumsTimer);
            if (GameConfig.instance.albums != null)
            {
                GameConfig.instance.albums.albumsConfigUpdated -= new Action(UpdateAlbumsTimer);
            }
            if (PlayerStats.readOnly.userTasks != null)
            {
                PlayerStats.readOnly.userTasks.onTasksUpdated -= new Action(OnTasksChanged);
            }
            PlayerStats.readOnly.onGuestCountChanged -= new Action<ulong>(OnGuestCountChanged);
            PlayerStats.readOnly.onVipTimeChanged -= new Action(UpdateVipButton);
            if (PlayerStats.readOnly.inventory != null)
            {
                PlayerStats.readOnly.inventory.onNewItemAdded -= new Action(OnInventoryNewItemAdded);
            }
            ProfileReadOnly profile = PlayerStats.readOnly.profile;
            // Delegate.Remove drops the last matching handler from the profile delegate; if none
            // matches, the delegate is left unchanged.
            profile.onActiveIconChanged = (Action)Delegate.Remove((Delegate)profile.onActiveIconChanged, new Action(OnActiveIconChanged));
            SingletonMonoBehaviour<SalesSliderController>.instance.saleSlidesLoaded -= new Action(_saleSlidesScroll.Initialize);
            SingletonMonoBehaviour<SalesController>.instance.x2League.onStarted -= new Action(UpdateX2);
            SingletonMonoBehaviour<SalesController>.instance.x2League.onCompleted -= new Action(UpdateX2);
            SingletonMonoBehaviour<SalesController>.instance.x2ClanLeague.onStarted -= new Action(UpdateX2);
            SingletonMonoBehaviour<SalesController>.instance.x2ClanLeague.onCompleted -= new Action(UpdateX2);
            SingletonMonoBehaviour<SalesController>.instance.x2Contest.onStarted -= new Action(UpdateX2);
            SingletonMonoBehaviour<SalesController>.instance.x2Contest.onCompleted -= new Action(UpdateX2);
            actionLeagueButton.onButtonClick -= new Action(OnActionLeagueButtonClick);
            OfflineRoomController.instance.onOfflineRoomExit -= new Action(OnOfflineRoomExit);
        }

        /// <summary>
        /// Auto display passes "fromMeta" and true; the banner path passes "fromMetaBanner" and
        /// false.
        /// </summary>
        private void CheckChestDialog()
        {
            if (MagicBoxesController.instance.canShowAuto)
            {
                _viewModel.ShowMagicBoxDialog("fromMeta", true);
            }
        }

        /// <summary>
        /// Clears the old widgets and rebuilds League, ClubLeague and Contest in that order, which
        /// sets their order in the horizontal layout.
        /// </summary>
        private void InitializeBottomPanel()
        {
            foreach (var child in _bottomPanel.transform)
            {
                // Unity's Destroy takes effect at the end of the frame, so the old children are
                // still present while the new widgets are instantiated, and only the new ones
                // remain afterwards.
                Destroy(((Transform)child).gameObject);
            }

            CheckBottomPanelLeague();
            CheckBottomPanelClubLeague();
            CheckBottomPanelContest();
        }

        private void OnSettingsButtonPressed()
        {
            _viewModel.ShowSettingsScreen();
        }

        private void OnProfilePressed()
        {
            _viewModel.GoToMyProfile();
        }

        /// <summary>
        /// Routes a tapped banner by its type string; a type with no case does nothing. The source
        /// strings tell the view model that the action came from a lobby banner.
        /// </summary>
        private void OnSaleSlidePressed(SaleSlide sale)
        {
            switch (sale.type)
            {
                case "collection":
                    // The shop is opened first and then its close behaviour, placement and tab are
                    // set on the shared instance held by KissUI.
                    _viewModel.ShowGiftsAndCollectionsShopForUsers("fromMetaSales");
                    SingletonMonoBehaviour<KissUI>.instance.giftsAndCollectionsShop.enableCloseBack = true;
                    // The V2 shop is fitted to the full extended placeholder rect, while the older
                    // shop is only moved to the smaller placeholder's position and keeps its own
                    // size.
                    if ((GameConfig.instance.giftsShopV2Enabled))
                    {
                        SingletonMonoBehaviour<KissUI>.instance.giftsAndCollectionsShop.rectTransform.SetScreenRect((_giftsShopExtendPlaceholder).GetScreenRect());
                    }
                    else
                    {
                        (SingletonMonoBehaviour<KissUI>.instance.giftsAndCollectionsShop.rectTransform).position = (_giftsShopPlaceholder).position;
                    }
                    SingletonMonoBehaviour<KissUI>.instance.giftsAndCollectionsShop.SetCollectionsTabVisible();
                    break;
                case "coins":
                    _viewModel.GoToCoinsShop("fromMetaBanner");
                    break;
                case "league":
                    _viewModel.GoToLeagueScreen("fromMetaBanner");
                    break;
                case "event":
                    _viewModel.GoToContestScreen("fromMetaBanner");
                    break;
                case "magicbox":
                    _viewModel.ShowMagicBoxDialog("fromMetaBanner", false);
                    break;
                case "magic_kiss_sale":
                    _viewModel.ShowMagicKissPromo();
                    break;
                case "album":
                    _viewModel.GoToAlbumsScreen();
                    break;
                case "sticker_boosters":
                    SingletonMonoBehaviour<UIManager>.instance.ShowDialog<StickersBoostersDialog>("fromMetaBanner");
                    break;
                case "league_pass":
                    _viewModel.ShowLeaguepass("fromMetaBanner");
                    break;
                case "super_premium":
                    _viewModel.GoToSuperVip("fromMetaBanner");
                    break;
                case "offers_block":
                    SingletonMonoBehaviour<UIManager>.instance.ShowDialog<OffersBlockDialog>("fromMetaBanner");
                    break;
            }
        }

        private void OnSaleSlideScroll(int tab)
        {
            _viewModel.OnSaleSlideScroll(tab);
        }

        /// <summary>
        /// Instantiates the league widget under the bottom panel and fills it. It also hooks league
        /// status, league reward and profile kiss-count changes so the widget follows them.
        /// </summary>
        private void CheckBottomPanelLeague()
        {
            LeagueReadOnly league = PlayerStats.readOnly.league;
            LobbyWidgetTypeInfo lobbyWidgetTypeInfo = _lobbyWidgetsPrefabs.Find((LobbyWidgetTypeInfo x) =>
            {
                return (x.type == LobbyWidget.Type.League);
            });
            if (lobbyWidgetTypeInfo == null)
            {
                Debug.LogError("Lobby screen: can't create lobby widget in down panel - can't find prefab with required type League");
                return;
            }
            // The prefab's GameObject is cloned and the LeagueLobbyWidget component is fetched
            // from the clone; a prefab without that component leaves _leagueWidget null.
            GameObject gameObject = (Instantiate((lobbyWidgetTypeInfo.prefab).gameObject, (_bottomPanel).transform));
            _leagueWidget = (gameObject.GetComponent<LeagueLobbyWidget>());
            UpdateLeagueWidgetState();
            if ((league != null))
            {
                // Removing before adding keeps a single handler per delegate, even though each
                // show calls this again and these subscriptions are not removed on hide.
                league.onStatusChanged = (Action)Delegate.Remove((Delegate)league.onStatusChanged, new Action(OnLeagueStatusChanged));
                league.onStatusChanged = (Action)Delegate.Combine((Delegate)league.onStatusChanged, new Action(OnLeagueStatusChanged));
                league.onRewardsChanged = (Action)Delegate.Remove((Delegate)league.onRewardsChanged, new Action(UpdateLeagueWidgetState));
                league.onRewardsChanged = (Action)Delegate.Combine((Delegate)league.onRewardsChanged, new Action(UpdateLeagueWidgetState));
            }
            if ((PlayerStats.readOnly.profile != null))
            {
                ProfileReadOnly profile = PlayerStats.readOnly.profile;
                // Kiss count changes rerun the status logic because the newbie threshold
                // minKissesForLeagues depends on kissesCount.
                profile.onKissesCountChanged = (Action)Delegate.Remove((Delegate)profile.onKissesCountChanged, new Action(OnLeagueStatusChanged));
                ProfileReadOnly subscribedProfile = PlayerStats.readOnly.profile;
                subscribedProfile.onKissesCountChanged = (Action)Delegate.Combine((Delegate)subscribedProfile.onKissesCountChanged, new Action(OnLeagueStatusChanged));
            }
        }

        /// <summary>
        /// Creates the club league widget and fills it; the widget's own update method takes care
        /// of the status subscription.
        /// </summary>
        private void CheckBottomPanelClubLeague()
        {
            LobbyWidgetTypeInfo lobbyWidgetTypeInfo = _lobbyWidgetsPrefabs.Find((LobbyWidgetTypeInfo x) =>
            {
                return (x.type == LobbyWidget.Type.ClubLeague);
            });
            if (lobbyWidgetTypeInfo == null)
            {
                Debug.LogError("Lobby screen: can't create lobby widget in down panel - can't find prefab with required type " + LobbyWidget.Type.ClubLeague.ToString());
                return;
            }
            GameObject gameObject = (Instantiate((lobbyWidgetTypeInfo.prefab).gameObject, (_bottomPanel).transform));
            _clubLeagueWidget = (gameObject.GetComponent<ClubLeagueLobbyWidget>());
            UpdateClubLeagueWidgetState();
        }

        private void CheckBottomPanelContest()
        {
            LobbyWidgetTypeInfo lobbyWidgetTypeInfo = _lobbyWidgetsPrefabs.Find((LobbyWidgetTypeInfo x) =>
            {
                return x.type == LobbyWidget.Type.Contest;
            });
            if (lobbyWidgetTypeInfo == null)
            {
                Debug.LogError("Lobby screen: can't create lobby widget in down panel - can't find prefab with required type " + LobbyWidget.Type.Contest.ToString());
                return;
            }
            // Here the prefab is cast straight to ContestLobbyWidget, so the clone is that
            // component and _contestWidget ends up null if the prefab is of another type.
            _contestWidget = (Instantiate(lobbyWidgetTypeInfo.prefab, (_bottomPanel).transform) as ContestLobbyWidget);
            CheckContestState();
        }

        /// <summary>
        /// Lighter refresh than UpdateLeagueWidgetState: it updates visibility, the status texts
        /// and the active flag without re-initializing the cup, name or timer.
        /// </summary>
        private void OnLeagueStatusChanged()
        {
            if ((_leagueWidget == null))
            {
                return;
            }

            LeagueReadOnly league = PlayerStats.readOnly.league;
            // A null league maps to unavailableInternal. A missing profile, or fewer kisses than
            // minKissesForLeagues, overrides any status with unavailableNewbie.
            LeagueStatus leagueStatus = ((league != null) ? league.status : LeagueStatus.unavailableInternal);
            if ((PlayerStats.readOnly.profile == null || PlayerStats.readOnly.profile.kissesCount < GameConfig.instance.minKissesForLeagues))
            {
                leagueStatus = LeagueStatus.unavailableNewbie;
            }

            // The widget is hidden only when league data is null; an unavailable status keeps it
            // visible with explanatory text.
            _leagueWidget.gameObject.SetActive(!(league == null));
            _leagueWidget.UpdateAdditionalInfo(GetBottomWidgetAdditionalInfoTitle(leagueStatus), GetBottomWidgetAdditionalInfoDetails(leagueStatus));
            _leagueWidget.active = !(leagueStatus == LeagueStatus.unavailableNewbie);
        }

        /// <summary>
        /// Fully re-initializes the league widget. Pending rewards take priority and show a results
        /// state for the league the reward came from; otherwise it shows the current league with
        /// its cup, name and expiry timer.
        /// </summary>
        private void UpdateLeagueWidgetState()
        {
            if ((_leagueWidget == null))
            {
                return;
            }

            LeagueReadOnly league = PlayerStats.readOnly.league;
            if ((league == null))
            {
                return;
            }
            List<LeagueConfig> list = GameConfig.instance.leaguesConfig;
            LeagueConfig leagueConfig = GameConfig.instance.currentLeagueConfig;
            // Min is taken over the configured league ids, so a non-null league list must not be
            // empty. Example: configured ids 3 to 7 and a player league id of 1 give
            // currentLeagueId 3; with no list, the floor is 1.
            uint minLeagueId = ((list != null) ? list.Min((LeagueConfig x) =>{
                return x.leagueId;
            }) : 1u);
            uint currentLeagueId = Math.Max((league != null) ? league.leagueId : 1u, minLeagueId);
            string leagueName = ((leagueConfig != null) ? leagueConfig.name : LocalizationData.instance.GetString("leagues", "Leagues"));
            LeagueStatus leagueStatus = ((league != null) ? league.status : LeagueStatus.unavailableInternal);
            if ((PlayerStats.readOnly.profile == null || PlayerStats.readOnly.profile.kissesCount < GameConfig.instance.minKissesForLeagues))
            {
                leagueStatus = LeagueStatus.unavailableNewbie;
            }

            // Only rewards[0] is shown; any further rewards wait until it is consumed and
            // onRewardsChanged triggers a rebuild.
            bool hasRewards = ((league.rewards != null) && league.rewards.Count > 0);
            if (hasRewards)
            {
                // The reward's prevLeagueId names the league the reward belongs to; if no config
                // matches, the generic localized "Leagues" name is used.
                LeagueConfig leagueConfig2 = GameConfig.instance.leaguesConfig.Find((LeagueConfig x) =>
                {
                    return (x.leagueId == (uint)league.rewards[0].prevLeagueId);
                });
                string rewardLeagueName = ((leagueConfig2 != null) ? leagueConfig2.name : LocalizationData.instance.GetString("leagues", "Leagues"));
                _leagueWidget.InitializeResultsState(GameConfig.instance.GetLeagueCupImageUrl((uint)league.rewards[0].prevLeagueId), rewardLeagueName);
                _leagueWidget.UpdateAdditionalInfo(rewardLeagueName, LocalizationData.instance.GetString("reward", "Reward"));
                _leagueWidget.isTimerActive = false;
            }
            else
            {
                // The expiry is league.expire seconds after GameConfig's referenceTime.
                _leagueWidget.Initialize(GameConfig.instance.GetLeagueCupImageUrl(currentLeagueId), leagueName, GameConfig.instance.referenceTime + TimeSpan.FromSeconds((league != null) ? league.expire : 0.0));
                // Initialize resets the widget, so the super VIP icon is turned on again when the
                // flag is still set.
                if (_isSVipWidgetIconEnable)
                {
                    _leagueWidget.ActivateSVipIcon(new Action(OnDisableVipWidget));
                }
                _leagueWidget.UpdateAdditionalInfo(GetBottomWidgetAdditionalInfoTitle(leagueStatus), GetBottomWidgetAdditionalInfoDetails(leagueStatus));
                // The timer runs for every status except unavailableNewbie.
                _leagueWidget.isTimerActive = !(leagueStatus == LeagueStatus.unavailableNewbie);
            }

            UpdateX2();
            // A newbie with pending rewards still gets an active widget so the reward can be
            // collected.
            _leagueWidget.active = (leagueStatus != LeagueStatus.unavailableNewbie || hasRewards);
        }

        /// <summary>
        /// Fills the club league widget from player clan league stats and config, then keeps itself
        /// subscribed to status changes with a remove-before-add, so it reruns whenever the status
        /// changes.
        /// </summary>
        private void UpdateClubLeagueWidgetState()
        {
            if ((_clubLeagueWidget == null))
            {
                return;
            }

            ClanLeagueReadOnly clanLeague = PlayerStats.readOnly.clanLeague;
            ClanLeagueConfig clanLeagueConfig = GameConfig.instance.clanLeagueConfig;
            bool hasRewards = ((clanLeague != null) && (clanLeague.clanLeagueRewards != null) && clanLeague.clanLeagueRewards.Count > 0);
            // Null clan league data is treated as haventLeague.
            ClanLeagueStatus clanLeagueStatus = ((clanLeague != null) ? clanLeague.status : ClanLeagueStatus.haventLeague);
            if (hasRewards)
            {
                // Only the first reward is shown, and only when it has reward level data; x2 is
                // turned off in the reward state either way.
                ClanLeagueRewardsReadOnly clanLeagueRewardsReadOnly = clanLeague.clanLeagueRewards[0];
                if ((clanLeagueRewardsReadOnly != null) && (clanLeagueRewardsReadOnly.LeagueRewardsLevel != null))
                {
                    uint leagueId = clanLeagueRewardsReadOnly.LeagueRewardsLevel.leagueId;
                    _clubLeagueWidget.InitializeResultsState(GameConfig.instance.GetClanLeagueCupImageUrl(leagueId), LocalizationData.instance.GetString("club_league", "Club league"));
                    _clubLeagueWidget.UpdateAdditionalInfo(LocalizationData.instance.GetString("club_league", "Club league"), LocalizationData.instance.GetString("reward", "Reward"));
                    _clubLeagueWidget.isTimerActive = false;
                }
                _clubLeagueWidget.isX2Active = false;
            }
            else
            {
                string leagueName = LocalizationData.instance.GetString("club_league", "Club league");
                List<ClanLeague> list = clanLeagueConfig?.leagues;
                // Example: player league id 2 with configured ids 4 to 9 gives leagueId 4; with no
                // configured leagues the player id (or 1 without data) is used unchanged.
                uint playerLeagueId = (clanLeague != null) ? clanLeague.leagueId : 1u;
                uint leagueId = Math.Max(playerLeagueId, list != null && list.Count > 0 ? list.Min((ClanLeague x) =>{
                    return x.leagueId;
                }) : playerLeagueId);
                // The display name comes from the configured league matching leagueId; otherwise
                // the localized "Club league" text stays.
                if ((list != null) && (list.Count > 0))
                {
                    ClanLeague clanLeague2 = list.Find((ClanLeague x) =>{
                        return x.leagueId == leagueId;
                    });
                    if ((clanLeague2 != null))
                    {
                        leagueName = clanLeague2.name;
                    }
                }
                // Players without a clan get a null cup image. The timer end is timeLeft seconds
                // after referenceTime, or referenceTime itself when there is no data.
                _clubLeagueWidget.Initialize(((clanLeagueStatus != ClanLeagueStatus.haventClan) ? GameConfig.instance.GetClanLeagueCupImageUrl(leagueId) : null), leagueName, GameConfig.instance.referenceTime + TimeSpan.FromSeconds((double)((clanLeague != null) ? clanLeague.timeLeft : 0u)));
                _clubLeagueWidget.UpdateAdditionalInfo(GetBottomWidgetAdditionalInfoTitle(clanLeagueStatus, false), GetBottomWidgetAdditionalInfoDetails(clanLeagueStatus));
                // Only the active status runs the countdown; waiting, no-clan and no-league states
                // show a stopped timer.
                _clubLeagueWidget.isTimerActive = (clanLeagueStatus == ClanLeagueStatus.active);
                _clubLeagueWidget.isX2Active = SingletonMonoBehaviour<SalesController>.instance.x2ClanLeague.isActive;
            }

            if ((clanLeague != null))
            {
                clanLeague.statusChanged = (Action)Delegate.Remove((Delegate)clanLeague.statusChanged, new Action(UpdateClubLeagueWidgetState));
                clanLeague.statusChanged = (Action)Delegate.Combine((Delegate)clanLeague.statusChanged, new Action(UpdateClubLeagueWidgetState));
            }
        }

        /// <summary>
        /// Status texts for the league widget; statuses not listed here, such as a normal running
        /// league, get empty strings so no extra info is shown.
        /// </summary>
        private string GetBottomWidgetAdditionalInfoTitle(LeagueStatus status)
        {
            switch (status)
            {
                case LeagueStatus.waitingResults:
                    return LocalizationData.instance.GetString("league_waiting_results_status_bottom_widget_title", "Waiting...");
                case LeagueStatus.unavailableBan:
                    return LocalizationData.instance.GetString("league_banned_status_bottom_widget_title", "Unavailable");
                case LeagueStatus.unavailableNewbie:
                    return LocalizationData.instance.GetString("league_newbie_status_bottom_widget_title", "Unavailable");
                case LeagueStatus.unavailableInternal:
                    return LocalizationData.instance.GetString("league_internal_status_bottom_widget_title", "Unavailable");
                default:
                    return string.Empty;
            }
        }

        private string GetBottomWidgetAdditionalInfoDetails(LeagueStatus status)
        {
            switch (status)
            {
                case LeagueStatus.waitingResults:
                    return LocalizationData.instance.GetString("league_waiting_results_status_bottom_widget_detail", "Calculating");
                case LeagueStatus.unavailableBan:
                    return LocalizationData.instance.GetString("league_banned_status_bottom_widget_detail", "You've been banned");
                case LeagueStatus.unavailableNewbie:
                    return LocalizationData.instance.GetString("league_newbie_status_bottom_widget_detail", "Get 10 kisses");
                case LeagueStatus.unavailableInternal:
                    return LocalizationData.instance.GetString("league_internal_status_bottom_widget_detail", "Temporary unavailable");
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// With havePrize set, the results title replaces any status text; the widget code here
        /// always passes false.
        /// </summary>
        private string GetBottomWidgetAdditionalInfoTitle(ClanLeagueStatus status, bool havePrize = false)
        {
            if (havePrize)
            {
                return LocalizationData.instance.GetString("league_results", "League results");
            }
            switch (status)
            {
                case ClanLeagueStatus.waitingResults:
                    return LocalizationData.instance.GetString("league_waiting_results_status_bottom_widget_title", "Waiting...");
                case ClanLeagueStatus.haventClan:
                    return LocalizationData.instance.GetString("club_league", "Club league");
                case ClanLeagueStatus.haventLeague:
                    return LocalizationData.instance.GetString("unavailable", "Unavailable");
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// The no-league detail reuses the league widget's "temporary unavailable" text.
        /// </summary>
        private string GetBottomWidgetAdditionalInfoDetails(ClanLeagueStatus status)
        {
            switch (status)
            {
                case ClanLeagueStatus.waitingResults:
                    return LocalizationData.instance.GetString("league_waiting_results_status_bottom_widget_detail", "Calculating");
                case ClanLeagueStatus.haventClan:
                    return LocalizationData.instance.GetString("invite_to_club", "Invite to a club");
                case ClanLeagueStatus.haventLeague:
                    return LocalizationData.instance.GetString("league_internal_status_bottom_widget_detail", "Temporary unavailable");
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Shows a contest reward when one is pending, otherwise the running contest with a
        /// countdown, otherwise hides the widget. Afterwards it resubscribes itself to reward
        /// changes, so a claimed or newly arrived reward rebuilds the widget.
        /// </summary>
        private void CheckContestState()
        {
            if ((PlayerStats.readOnly.contestStats != null) && (PlayerStats.readOnly.contestStats.rewards != null) && PlayerStats.readOnly.contestStats.rewards.Count > 0)
            {
                // The contest is looked up by the first reward's contestId; if none matches, the
                // localized "Contest" fallback name is used.
                Kiss.Config.Contest contest = GameConfig.instance.contests.contests.Find((Kiss.Config.Contest x) =>
                {
                    return (x.id == PlayerStats.readOnly.contestStats.rewards[0].contestId);
                });
                string contestName = ((contest != null) ? contest.name : LocalizationData.instance.GetString("contest_points", "Contest"));
                _contestWidget.InitializeResultsState(GameConfig.instance.contests.GetContestImageUrl(PlayerStats.readOnly.contestStats.rewards[0].contestId), contestName);
                _contestWidget.UpdateAdditionalInfo(contestName, LocalizationData.instance.GetString("reward", "Reward"));
                _contestWidget.isTimerActive = false;
                _contestWidget.gameObject.SetActive(true);
                _contestWidget.isX2Active = false;
            }
            else
            {
                ContestStatsReadOnly contestStats = PlayerStats.readOnly.contestStats;
                Kiss.Stats.Contest contest2 = contestStats != null ? contestStats.contest : null;
                // A contest is shown only when stats exist, are marked active and carry a contest
                // object.
                if ((contestStats != null && contestStats.isActive && (contest2 != null)))
                {
                    ContestConfig contests = GameConfig.instance.contests;
                    string contestImageUrl = String.Empty;
                    // Without contest config the image URL stays empty and the widget is still
                    // shown.
                    if (contests != null)
                    {
                        contestImageUrl = contests.GetContestImageUrl(contest2.id);
                    }

                    DateTime dateTime = DateUtils.ConvertToDateTime(contest2.finishTime);
                    LobbyWidgetTypeInfo lobbyWidgetTypeInfo = _lobbyWidgetsPrefabs.Find((LobbyWidgetTypeInfo x) =>
                    {
                        return (x.type == LobbyWidget.Type.Contest);
                    });
                    // Returns early when the prefab table has no Contest entry, leaving the
                    // widget's previous state and skipping the reward subscription below.
                    if (lobbyWidgetTypeInfo == null)
                    {
                        Debug.LogError("Lobby screen: can't create lobby widget in down panel - can't find prefab with required type League");
                        return;
                    }
                    _contestWidget.Initialize(contestImageUrl, contest2.name, dateTime);
                    _contestWidget.UpdateAdditionalInfo(null, null);
                    _contestWidget.isTimerActive = true;
                    // When the countdown finishes the widget hides itself without waiting for new
                    // contest data.
                    _contestWidget.onTimerEnd = new Action(delegate()
                    {
                        _contestWidget.gameObject.SetActive(false);
                    });
                    _contestWidget.isX2Active = SingletonMonoBehaviour<SalesController>.instance.x2Contest.isActive;
                    _contestWidget.gameObject.SetActive(true);
                }
                else
                {
                    _contestWidget.gameObject.SetActive(false);
                }
            }
            if ((PlayerStats.readOnly.contestStats != null))
            {
                ContestStatsReadOnly contestStats = PlayerStats.readOnly.contestStats;
                // Remove-before-add keeps a single CheckContestState handler, since this method
                // runs several times per show and on every reward change.
                contestStats.onRewardChanged = (Action)Delegate.Remove((Delegate)contestStats.onRewardChanged, new Action(CheckContestState));
                ContestStatsReadOnly subscribedStats = PlayerStats.readOnly.contestStats;
                subscribedStats.onRewardChanged = (Action)Delegate.Combine((Delegate)subscribedStats.onRewardChanged, new Action(CheckContestState));
            }
        }

        /// <summary>
        /// Clan members go to their clan screen with the "fromMeta" source; players outside a clan,
        /// or without a loaded profile, go to clan search.
        /// </summary>
        private void OnClanScreenShow()
        {
            bool isInClan = PlayerStats.readOnly.profile != null && PlayerStats.readOnly.profile.isInClan;
            if ((isInClan))
            {
                _viewModel.GoToClanScreen("fromMeta");
            }
            else
            {
                _viewModel.GoToClanSearchScreen();
            }
        }

        /// <summary>
        /// A new active icon refreshes the profile panel's stats through the same UpdateStats call
        /// used on show.
        /// </summary>
        private void OnActiveIconChanged()
        {
            _profilePanel.UpdateStats();
        }
    }
}
