/*
 * Drives the room screen by routing its UI actions to the active room controller, which is either
 * the tutorial controller or the regular one. OnShowing picks and starts that controller,
 * subscribes to controller and network events and registers the view for room state events.
 * OnHiding undoes the subscriptions it can reach. Paid actions (extra chances, kicks) take
 * currency or products from local stats before the server task starts, and a RevertAction gives
 * them back if the task fails. Most actions do nothing without a controller, and the coroutine
 * paths send the player to the lobby screen instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Kiss.Advertisement;
using Kiss.Basic;
using Kiss.Config;
using Kiss.Network;
using Kiss.Network.Events;
using Kiss.Player;
using Kiss.Room;
using Kiss.Sales;
using Kiss.Stats;
using Kiss.Statistics;
using Kiss.UI.ActionLeague;
using Kiss.UI.Albums;
using Kiss.UI.Authorization;
using Kiss.UI.Dialogs;
using Kiss.UI.Inventory;
using Kiss.UI.PlayerProfile;
using Kiss.UI.PlayerProfileSettings;
using Kiss.UI.UserDialogs;
using Kiss.UI.Vip;
using Kiss.Utils;
using Mellemex.Socnet;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.Room
{
  [ScreenResource("RoomScreen", typeof(RoomScreenView))]
  public class RoomScreen : AScreenViewModel<RoomScreenView>
  {
    public const string fromFirstPopup = "from_first_popup";
    /// <summary>
    /// Created once for the life of the screen. Init is called on each OnShowing and Uninit on each
    /// OnHiding.
    /// </summary>
    private readonly KORVM _korvm = new KORVM();

    /// <summary>
    /// Receives every room action from this class. Null means there is no active room, and
    /// OnShowing then runs full room initialization.
    /// </summary>
    private IRoomController _currentRoomController;
    /// <summary>
    /// When false, the back button shows the hard-exit dropdown instead of leaving the room.
    /// </summary>
    private bool _canExitRoom = true;
    /// <summary>
    /// Friend picked in the join dialog. It stays here until ApplyFriendProfileToQueue copies it
    /// into playerStats.friendToJoin.
    /// </summary>
    private ShortProfile _transitJoinProfile;
    /// <summary>
    /// Counts private messages that arrived while the screen was shown. It is added to the totals
    /// from PlayerStats and reset to zero on each OnShowing.
    /// </summary>
    private int _unreadMessagesIncrement;
    /// <summary>
    /// Holds -1 until the first OnShowing completes. After that it holds the room id from the last
    /// show, so a room change forces full initialization.
    /// </summary>
    private int _previousRoomId = -1;
    /// <summary>
    /// Replaced on every show. The old instance is disposed first, so only one is alive at a time.
    /// </summary>
    private RoomPopups _popups;

    public bool canExitRoom { get { return _canExitRoom; } set { _canExitRoom = value; } }

    /// <summary>
    /// Back navigation is blocked while the view is in tutorial mode.
    /// </summary>
    public override bool canGoBack { get { return !_view.isTutorial; } }

    public float albumsRemainingTime { get { return _game.albumsController.albumsRemainingTime; } }

    /// <summary>
    /// Previews the avatar exit and enter effects by sending a local exit event and then an enter
    /// event for the player at the seat set in GameConfig. It uses _game.roomController directly,
    /// not _currentRoomController. The configured seat must be a valid index into
    /// roomState.players.
    /// </summary>
    public IEnumerator TestEffect()
    {
      int place = SingletonMonoBehaviour<GameConfig>.instance.roomAvatareEffectTestPlace;
      Profile user = _game.roomState.players[place].profile;

      _game.roomController.OnUserExit(new RoomUserExit
      {
        roomId = _game.roomState.roomId,
        userId = user.userId
      });

      yield return new WaitForSeconds(SingletonMonoBehaviour<GameConfig>.instance.roomAvatareEffectTestDuration);

      _game.roomController.OnUserEnter(new RoomUserEnter
      {
        position = place,
        roomId = _game.roomState.roomId,
        user = user
      });
    }

    /// <summary>
    /// Returns true when it keeps the back press to itself: in the tutorial, or when exit is
    /// blocked and the dropdown is shown. It returns false after it has started leaving the room.
    /// </summary>
    public override bool OnGoBackHandle()
    {
      if (RoomState.readOnly.isTutorial)
      {
        return true;
      }

      if (canExitRoom)
      {
        _view.chatView.ClearTextInput();

        if (_currentRoomController != null)
        {
          // The exit runs without waiting, using a fresh ProgressState that no loading screen
          // watches.
          CoroutinesHost.StartCoroutine(_currentRoomController.ExitRoom(true, new ProgressState()));
        }

        // Cleared at once so that the next OnShowing runs full room initialization.
        _currentRoomController = null;
      }
      else
      {
        if (!_view.hardExitDrop.IsShow())
        {
          _view.hardExitDrop.Show();
        }

        return true;
      }

      return false;
    }

    public override IEnumerator OnShowing(ProgressState state, object parameter = null)
    {
      // Kiss answers given from an in-game notification are logged with the "fromNotification"
      // place.
      _game.inGameNotificationController.notificationBridge.AddKissAnswerReceiver((answer) =>
        OnUserAnswered(answer, "fromNotification"));
      _game.inGameNotificationController.notificationBridge.AddGiftPressedReceiver(OnGiftPopupPressed);

      if (_popups != null)
        _popups.Dispose();

      _popups = new RoomPopups(_game.inGameNotificationController);

      _view.chatView.onChatExpanded += OnChatExpanded;
      _unreadMessagesIncrement = 0;
      _view.UpdateMessangerButton(_game.playerStats.needShowDialogsIcon);
      // The counter starts from the stored unread totals. _unreadMessagesIncrement was just reset,
      // so only messages that arrive after this point are added on top.
      _view.UpdateMessangerCounter(PlayerStats.readOnly.totalUnreadedMessageCount +
        PlayerStats.readOnly.totalUnreadedMessageCountWard);

      BackendConnection.AddEventsListener<DialogsReceiveMessage>(OnPrivateMessageReceived);

      // The two parameter types are checked separately. A chat parameter opens the chat popup for
      // its sender, and a shop parameter opens the shop.
      if (parameter is OpenChatParameter)
      {
        var chatParameter = (OpenChatParameter)parameter;
        _view.OnChatPopupPressed(chatParameter.senderProfile);
      }

      if (parameter is OpenShopParameter)
      {
        var shopParameter = (OpenShopParameter)parameter;
        OpenShopByParameters(shopParameter);
      }

      // The view receives room state events from here on. The registration is removed in OnUnload
      // and in the private ExitRoom.
      _game.roomState.AddEventsDelegate(_view);

      // Full initialization runs when the room id changed since the last show, the controller
      // differs from the regular one, or there is no controller. Otherwise the current room is
      // only resumed.
      if (_previousRoomId != _game.roomState.roomId || _currentRoomController != _game.roomController || _currentRoomController == null)
      {
        // The tutorial request takes the first half of the progress and room initialization takes
        // the second half.
        ProgressWithResultState<TutorialGetResponse> tutorialRequestState = state.SubProgressWithResult<TutorialGetResponse>(0.5f);
        yield return tutorialRequestState.SafeContinue(_game.backendConnection.SendServerRequestAsync(tutorialRequestState, new TutorialGetRequest()));

        // The tutorial controller is chosen only if the request succeeded and returned a step
        // other than StepLast or StepError. Any failure or missing result selects the regular
        // controller.
        if (tutorialRequestState.isSuccess && tutorialRequestState.result.result != null && tutorialRequestState.result.result.state != TutorialStep.StepLast && tutorialRequestState.result.result.state != TutorialStep.StepError)
        {
          _currentRoomController = _game.tutorialRoomController;
          _game.tutorialRoomController.Initialize(tutorialRequestState.result.result);
        }
        else
        {
          _currentRoomController = _game.roomController;
        }

        // The tutorial controller gets the view whichever controller was chosen. OnHiding sets it
        // back to null.
        _game.tutorialRoomController.SetRoomView(_view);

        UpdateJoinQueueStatus();
        yield return state.SafeContinue(_currentRoomController.InitializeRoom(state.SubProgress(0.5f)));

        // If initialization failed, the lobby is shown behind the loading screen and a
        // can't-find-room dialog is opened.
        if (state.isFailed)
        {
          SingletonMonoBehaviour<LoadingScreen>.instance.Show(new FunctionalTask(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<LobbyScreen>));
          SingletonMonoBehaviour<UIManager>.instance.ShowDialog<CantFindRoomDialog>();
        }
      }
      else
      {
        if (_currentRoomController != null)
        {
          _currentRoomController.ResumeRoom();
        }
        else
        {
          SingletonMonoBehaviour<LoadingScreen>.instance.Show(new FunctionalTask(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<LobbyScreen>));
        }
      }

      CheckAlbumsBtn();
      _view.UpdateAlbumsCounter();
      _view.UpdateActionLeagueButton(_game.actionLeagueController.GetRoleIcon(_game.playerStats.profile.actionState));

      // Each subscription below has a matching removal in OnHiding. A new subscription added here
      // needs one there too, or every show adds another handler.
      _game.albumsController.onCollectedCollectionsUpdated += _view.UpdateAlbumsCounter;
      _game.albumsController.onDisabled += DisableAlbums;
      _game.albumsController.onInitialized += CheckAlbumsBtn;
      _game.albumsController.onInitialized += _view.UpdateAlbumsCounter;

      _game.translatorController.onTranslationReceived += OnTranslateReceived;
      _game.translatorController.onTranslationError += OnTranslationError;

      _korvm.Init(_game.kissDialogs, _game.kingOfTheRoomController, _view);
      _game.actionItemsController.onActionReceived += OnActionItemsActionReceived;

      // Stored even when initialization failed, so the next show compares against this room id.
      _previousRoomId = _game.roomState.roomId;
    }

    /// <summary>
    /// Removes the handlers added in OnShowing and detaches the view from the tutorial controller.
    /// </summary>
    public override IEnumerator OnHiding(ProgressState state)
    {
      _korvm.Uninit();

      _view.chatView.onChatExpanded -= OnChatExpanded;

      _game.albumsController.onCollectedCollectionsUpdated -= _view.UpdateAlbumsCounter;
      _game.albumsController.onDisabled -= DisableAlbums;
      _game.albumsController.onInitialized -= CheckAlbumsBtn;
      _game.albumsController.onInitialized -= _view.UpdateAlbumsCounter;

      _game.translatorController.onTranslationReceived -= OnTranslateReceived;
      _game.translatorController.onTranslationError -= OnTranslationError;

      _game.actionItemsController.onActionReceived -= OnActionItemsActionReceived;

      _game.backendConnection.RemoveListener<DialogsReceiveMessage>(OnPrivateMessageReceived);

      _game.tutorialRoomController.SetRoomView(null);
      yield break;
    }

    /// <summary>
    /// With openCollection set, it finds the local player's own slot when isSelf is true, and
    /// otherwise the first slot showing another user. It then opens the shop for that slot on the
    /// collections tab. If no slot matches, nothing opens. Without openCollection, the multi-gift
    /// shop opens on the requested category.
    /// </summary>
    public void OpenShopByParameters(OpenShopParameter openShopParam)
    {
      if (openShopParam.openCollection)
      {
        PlayerSlot slot = openShopParam.isSelf
          ? _view.playerSlots.Find(x => x.icon.profile != null && x.icon.profile.userId == _game.playerStats.profile.userId)
          : _view.playerSlots.Find(x => x.icon.profile != null && x.icon.profile.userId != _game.playerStats.profile.userId);

        if (slot != null && slot.icon != null)
        {
          ShowGiftsAndCollectionsShopForUser(slot.icon, "fromDailyTask");

          SingletonMonoBehaviour<KissUI>.instance.giftsAndCollectionsShop.enableCloseBack = true;
          SingletonMonoBehaviour<KissUI>.instance.giftsAndCollectionsShop.SetCollectionsTabVisible();
        }
      }
      else
      {
        SingletonMonoBehaviour<KissUI>.instance.ShowGiftAndCollectionsShopMultiple(true, null, category: openShopParam.targetUi);
        SingletonMonoBehaviour<KissUI>.instance.giftsAndCollectionsShop.enableCloseBack = true;
      }
    }

    public override void OnUnload()
    {
      _game.roomState.RemoveEventsDelegate(_view);
    }

    public void GoToSettings()
    {
      SingletonMonoBehaviour<LoadingScreen>.instance.Show(new FunctionalTask(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<ProfileSettingsScreen>), true);
    }

    public void GoToTutorialSettings()
    {
      // Same as GoToSettings, but the settings screen is given true as its parameter.
      SingletonMonoBehaviour<LoadingScreen>.instance.Show(new FunctionalTaskWithParameter<object>(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<ProfileSettingsScreen>, true), true);
    }

    public void GoToSettingsTutorial()
    {
      _game.tutorialRoomController.OpenTutorialSettings();
    }

    public void OpenAuthDialog()
    {
      // The auth dialog opens only during the tutorial. The current tutorial step number is logged
      // with it.
      if (_game.tutorialRoomController.isTutorial)
      {
        Statistic.Send(LogKeys.mdAuthOpen, ((int)_game.tutorialRoomController.currentStep).ToString(), "tutorial");
        SingletonMonoBehaviour<KissUI>.instance.ShowDialogImmediately<LinkSocnetDialog>();
      }
    }

    public void GoToCoinsShop(string fromPlace)
    {
      // The bank opens only when BankDialog.CanShow allows it. Otherwise a dialog says in-app
      // purchases are not initialized.
      if (BankDialog.CanShow())
        _game.uiManager.ShowDialog<BankDialog>(fromPlace);
      else
        _game.uiManager.ShowDialog<IapsNotInitializedDialog>();
    }

    public void GoToMagicboxDialog(string fromPlace)
    {
      if (SingletonMonoBehaviour<MagicBoxesController>.instance.isBoxesAvailable)
      {
        SingletonMonoBehaviour<MagicBoxesController>.instance.ShowMagicBoxesDialog(fromPlace);
      }
    }

    public void GoToMagicKissDialog(string fromPlace)
    {
      if (SingletonMonoBehaviour<SalesController>.instance.magicKiss.isActive)
      {
        SingletonMonoBehaviour<KissUI>.instance.ShowDialogImmediately<MagicalKissDialog>(fromPlace);
      }
    }

    public void OpenTasksList(Canvas buttonCanvas)
    {
      SingletonMonoBehaviour<KissUI>.instance.ShowTaskListDialog(buttonCanvas, "fromRoom");
    }

    public void GoToAlbums(string placeFrom)
    {
      // The screen is always given "from_room_widget" as its place. The loading screen's second
      // argument is true only when AlbumScreen is not cached yet.
      SingletonMonoBehaviour<LoadingScreen>.instance.Show(
        new FunctionalTaskWithParameter<string>(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<AlbumScreen>, "from_room_widget"),
        !SingletonMonoBehaviour<UIManager>.instance.IsScreenCached<AlbumScreen>(), false);
    }

    public void GoToDialogs(string placeFrom)
    {
      SingletonMonoBehaviour<LoadingScreen>.instance.Show(
        new FunctionalTaskWithParameter<string>(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<DialogsScreen>, "from_room_widget"),
        !SingletonMonoBehaviour<UIManager>.instance.IsScreenCached<DialogsScreen>(), false);
    }

    public void Logout()
    {
      SingletonMonoBehaviour<LoadingScreen>.instance.Show(new FunctionalTask(LogoutAsync), true);
    }

    public void ExitRoom()
    {
      Statistic.Send(LogKeys.roomExitClick, string.Empty, "fromRoom");

      // The method group resolves to the private ExitRoom(ProgressState) coroutine, which runs
      // under the loading screen.
      SingletonMonoBehaviour<LoadingScreen>.instance.Show(new FunctionalTask(ExitRoom),
        !SingletonMonoBehaviour<UIManager>.instance.IsScreenCached<LobbyScreen>());
    }

    public void ChangeRoom(bool international)
    {
      if (!_game.tutorialRoomController.isTutorial)
      {
        // Outside the tutorial, an interstitial ad is shown only when its ad point is active and
        // the probability check passes.
        if (SingletonMonoBehaviour<Advertising>.instance.IsAdPointActive("interstitial_change_room")
          && SingletonMonoBehaviour<Advertising>.instance.CheckAdProbability("interstitial_change_room"))
        {
          SingletonMonoBehaviour<Advertising>.instance.ShowStaticAds("interstitial_change_room");
        }
      }

      Statistic.Send(international ? LogKeys.roomForeignClick : LogKeys.roomRandomClick, string.Empty, "fromRoom");

      // Switches to the regular controller before the change, even if the tutorial controller was
      // active.
      _currentRoomController = _game.roomController;
      new FunctionalTaskWithParameter<bool>(ChangeRoom, international).Start();
    }

    /// <summary>
    /// Charges the price for this step, starts the server task and returns the price of the next
    /// step for display. It returns type Unknown when the player has too few coins or the price
    /// type is neither Chance nor Coins. In the tutorial nothing is charged.
    /// </summary>
    public Products TryIncreaseChances(int step)
    {
      Products currentPrice = GetCurrentIncrementChancePrice(step);
      // Starts as a no-op. SubstractProduct replaces it through its out parameter, and the coins
      // branch sets its revert lambda.
      RevertAction revert = new RevertAction();

      if (!RoomState.readOnly.isTutorial)
      {
        if (currentPrice.type == ProductType.Chance)
        {
          _game.playerStats.SubstractProduct(currentPrice.type, currentPrice.count, out revert);
        }
        else if (currentPrice.type == ProductType.Coins)
        {
          if (PlayerStats.readOnly.money < currentPrice.count)
          {
            // Computed only after the check above, so the subtraction cannot wrap below zero.
            ulong notEnough = currentPrice.count - PlayerStats.readOnly.money;
            SingletonMonoBehaviour<KissUI>.instance.ShowNotEnoughMoneyDialog(NotEnoughMoneyReason.TryIncreaseChances, notEnough);
            return new Products() { type = ProductType.Unknown };
          }

          _game.playerStats.money.local -= currentPrice.count;
          revert.revert = () => _game.playerStats.money.local += currentPrice.count;
        }
        else
        {
          return new Products() { type = ProductType.Unknown };
        }
      }

      if (_currentRoomController != null)
      {
        FunctionalTask task = new FunctionalTask(_currentRoomController.IncrementChance);
        // A failed server call returns the charged chances or coins.
        task.onFailed += (error) => revert.ApplyRevert();
        task.Start();
      }

      return GetCurrentIncrementChancePrice(step + 1);
    }

    /// <summary>
    /// Chances are used first when the player owns at least 2^step of them: step 3 costs 8 chances.
    /// Otherwise the coin price is taken from incrementChancesData[step]. Past the end of that
    /// list, the last entry doubles for each extra step. With 3 entries and step 3, extraStep is
    /// 3-3+2=2, giving last*2^1. Step 4 gives last*4. When the config is null, the price is 0
    /// coins.
    /// </summary>
    public Products GetCurrentIncrementChancePrice(int step)
    {

      if (PlayerStats.readOnly.profile != null && PlayerStats.readOnly.profile.GetProductsAmount(ProductType.Chance) >= (ulong)Mathf.Pow(2, step))
      {
        return new Products() { type = ProductType.Chance, count = (ulong)Mathf.Pow(2, step) };
      }

      if (SingletonMonoBehaviour<GameConfig>.instance.incrementChancesData == null)
      {
        return new Products() { type = ProductType.Coins, count = 0 };
      }

      if (step >= SingletonMonoBehaviour<GameConfig>.instance.incrementChancesData.Count)
      {
        int extraStep = step - SingletonMonoBehaviour<GameConfig>.instance.incrementChancesData.Count + 2;
        ulong count = (ulong)(SingletonMonoBehaviour<GameConfig>.instance.incrementChancesData.Last() * Mathf.Pow(2, extraStep - 1));
        return new Products() { type = ProductType.Coins, count = count };
      }

      return new Products()
      {
        type = ProductType.Coins,
        count = (ulong)SingletonMonoBehaviour<GameConfig>.instance.incrementChancesData[step]
      };
    }

    /// <summary>
    /// Tells the notification bridge that the player answered and logs "2" for Yes, "1" for No and
    /// an empty key otherwise. The answer is then passed to the controller if one exists.
    /// </summary>
    public void OnUserAnswered(PlayerAnswer answer, string placeFrom)
    {
      _game.inGameNotificationController.notificationBridge.ProvideMyKissAnswer();

      string kissTypeKey = string.Empty;
      if (answer == PlayerAnswer.Yes)
        kissTypeKey = "2";
      else if (answer == PlayerAnswer.No)
        kissTypeKey = "1";
      Statistic.Send(LogKeys.kissAnswerClick, kissTypeKey, placeFrom);

      if (_currentRoomController != null)
      {
        _currentRoomController.AnswerMePlayer(answer);
      }
    }

    public void ShowGiftsAndCollectionsShopForUser(PlayerIcon icon, string placeFrom)
    {
      // The shop opens only if the icon's user is still among the room players. icon.profile must
      // not be null.
      Kiss.Room.Player player = _game.roomState.players.Find(x => x != null && x.profile != null && x.profile.userId == icon.profile.userId);
      if (player != null)
      {
        SingletonMonoBehaviour<KissUI>.instance.ShowGiftAndCollectionsShop(player.profile, icon, placeFrom, true, OnGiftsSent);
      }
    }

    public void ShowGiftsAndCollectionsShopFreeGifts(PlayerIcon icon, List<uint> freeGifts, string placeFrom)
    {
      // Same lookup as above, but this shop call also receives the free gift ids.
      Kiss.Room.Player player = _game.roomState.players.Find(x => x != null && x.profile != null && x.profile.userId == icon.profile.userId);
      if (player != null)
      {
        SingletonMonoBehaviour<KissUI>.instance.ShowGiftAndCollectionsShop(player.profile, icon, freeGifts, placeFrom, true, OnGiftsSent);
      }
    }

    public void ShowGiftsAndCollectionsShopForMultipleUsers()
    {
      // Moves the shop to its multi-gift position before showing it for several recipients.
      Statistic.Send(LogKeys.roomMultigiftClick);
      SingletonMonoBehaviour<KissUI>.instance.giftsAndCollectionsShop.UseMultipleGiftsPosition();
      SingletonMonoBehaviour<KissUI>.instance.ShowGiftAndCollectionsShopMultiple(true, OnGiftsSent);
      SingletonMonoBehaviour<KissUI>.instance.giftsAndCollectionsShop.enableCloseBack = true;
    }

    public void ShowVideoAds()
    {
      SingletonMonoBehaviour<Advertising>.instance.ShowVideoAds("room_ribbon");
    }

    /// <summary>
    /// Uses one owned Kick product if there is one, and otherwise pays kickPrice in coins. A coin
    /// shortfall shows a dialog with the missing amount and sends nothing. The charge is reverted
    /// when the task fails or there is no controller.
    /// </summary>
    public void KiskUser(ulong userId)
    {
      Statistic.Send(LogKeys.roomContextKickClick, "kick", string.Empty);

      RevertAction revert = new RevertAction();
      ulong kickAmount = PlayerStats.readOnly.profile != null ? PlayerStats.readOnly.profile.GetProductsAmount(ProductType.Kick) : 0;

      if (kickAmount > 0)
      {
        _game.playerStats.SubstractProduct(ProductType.Kick, 1, out revert);
      }
      else if (PlayerStats.readOnly.money < (ulong)SingletonMonoBehaviour<GameConfig>.instance.kickPrice)
      {
        ulong notEnough = (ulong)SingletonMonoBehaviour<GameConfig>.instance.kickPrice - PlayerStats.readOnly.money;
        SingletonMonoBehaviour<KissUI>.instance.ShowNotEnoughMoneyDialog(NotEnoughMoneyReason.TryKick, notEnough);
        return;
      }
      else
      {
        _game.playerStats.money.local -= (ulong)SingletonMonoBehaviour<GameConfig>.instance.kickPrice;
        revert.revert = () => _game.playerStats.money.local += (ulong)SingletonMonoBehaviour<GameConfig>.instance.kickPrice;
      }

      if (_currentRoomController != null)
      {
        FunctionalTaskWithParameter<ulong> task = new FunctionalTaskWithParameter<ulong>(_currentRoomController.KickUser, userId);
        task.onFailed += (error) => revert.ApplyRevert();
        task.Start();
      }
      else
      {
        revert.ApplyRevert();
      }
    }

    /// <summary>
    /// Mirrors KiskUser, but uses kickSavePrice and the save-from-kick reason. It also takes a Kick
    /// product when one is owned.
    /// </summary>
    public void KickSaveUser(ulong userId)
    {
      Statistic.Send(LogKeys.roomContextKickClick, "save", string.Empty);

      RevertAction revert = new RevertAction();
      ulong kickAmount = PlayerStats.readOnly.profile != null ? PlayerStats.readOnly.profile.GetProductsAmount(ProductType.Kick) : 0;

      if (kickAmount > 0)
      {
        _game.playerStats.SubstractProduct(ProductType.Kick, 1, out revert);
      }
      else if (PlayerStats.readOnly.money < (ulong)SingletonMonoBehaviour<GameConfig>.instance.kickSavePrice)
      {
        ulong notEnough = (ulong)SingletonMonoBehaviour<GameConfig>.instance.kickSavePrice - PlayerStats.readOnly.money;
        SingletonMonoBehaviour<KissUI>.instance.ShowNotEnoughMoneyDialog(NotEnoughMoneyReason.TrySaveFromKick, notEnough);
        return;
      }
      else
      {
        _game.playerStats.money.local -= (ulong)SingletonMonoBehaviour<GameConfig>.instance.kickSavePrice;
        revert.revert = () => _game.playerStats.money.local += (ulong)SingletonMonoBehaviour<GameConfig>.instance.kickSavePrice;
      }

      if (_currentRoomController != null)
      {
        FunctionalTaskWithParameter<ulong> task = new FunctionalTaskWithParameter<ulong>(_currentRoomController.KickSaveUser, userId);
        task.onFailed += (error) => revert.ApplyRevert();
        task.Start();
      }
      else
      {
        revert.ApplyRevert();
      }
    }

    public void OpenUserProfile(ulong profileId)
    {
      Statistic.Send(LogKeys.profileOpen, string.Empty, "fromRoomContextMenu");
      // Only players currently in the room can be opened. Any other id does nothing after the
      // statistic is logged.
      Kiss.Room.Player player = _game.roomState.players.Find(x => x != null && x.profile != null && x.profile.userId == profileId);
      if (player != null)
      {
        SingletonMonoBehaviour<LoadingScreen>.instance.Show(
          new FunctionalTaskWithParameter<object>(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<ProfileScreen>, player.profile), true);
      }
    }

    public void SendChatMessage(string message, List<ulong> receivers)
    {
      if (_currentRoomController != null)
      {
        CoroutinesHost.StartCoroutine(_currentRoomController.SendChat(message, receivers));
      }
    }

    public void OnGiftsSent(ulong userId, List<GiftPack> gifts)
    {
      if (_currentRoomController != null)
      {
        _currentRoomController.OnGiftsSent(userId, gifts);
      }
    }

    public void OpenPrivateChat(ProfileReadOnly playerProfile)
    {
      Statistic.Send(LogKeys.personalChatClick, string.Empty, "fromRoomContextMenu");
      SingletonMonoBehaviour<UIManager>.instance.ShowScreen<PersonalDialogScreen>(playerProfile);
    }

    public void OpenInventory()
    {
      Statistic.Send(LogKeys.inventoryScreenClick, string.Empty, "fromRoomContextMenu");
      SingletonMonoBehaviour<UIManager>.instance.ShowScreen<InventoryScreen>();
    }

    public void ShowLeaguepass(string place)
    {
      _game.magicBoxesController.ShowLeaguePassDialog(place);
    }

    public void GoToSuperVip(string place = "")
    {
      Statistic.Send(LogKeys.superVipScreenClick, string.Empty, "fromRoom");

      SingletonMonoBehaviour<LoadingScreen>.instance.Show(
        new FunctionalTaskWithParameter<string>(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<SuperVipScreen>, place),
        !SingletonMonoBehaviour<UIManager>.instance.IsScreenCached<SuperVipScreen>(), false);
    }

    public void OnApplicationLostFocus()
    {
      // Skipped in the editor. Elsewhere, losing focus leaves the room passively and resuming
      // reloads it.
      if (Application.isEditor)
        return;

      Debug.Log("-App lost focus");
      new FunctionalTask(ExitRoomPassive).Start();
    }

    public void OnApplicationResume()
    {
      if (Application.isEditor)
        return;

      Debug.Log("+App resume");
      new FunctionalTask(ReloadRoom).Start();
    }

    public void InitializeChat()
    {
      if (_currentRoomController != null)
        new FunctionalTask(_currentRoomController.InitializeChat).Start();
    }

    /// <summary>
    /// With the controller cleared, the next OnShowing runs full room initialization.
    /// </summary>
    public void OnRoomExit()
    {
      _currentRoomController = null;
    }

    public void JoinToFriend()
    {
      Statistic.Send(LogKeys.joinFriendPressed);
      new FunctionalTask(GetContactsOnline).Start();
    }

    public void GetInteractionsList()
    {
      new FunctionalTask(GetInteractionsOnline).Start();
    }

    public void LeaveJoinFriendQueue()
    {
      Statistic.Send(LogKeys.joinFriendExitQueue);
      new FunctionalTask(RemoveFromQueue).Start();
    }

    /// <summary>
    /// Puts the change-room dropdown into or out of the join-queue state, depending on whether a
    /// friend to join is stored.
    /// </summary>
    public void UpdateJoinQueueStatus()
    {
      if (_game.playerStats.friendToJoin != null)
      {
        _view.changeRoomDropdown.EnterJoinQueue();
      }
      else
      {
        _view.changeRoomDropdown.ExitJoinQueue();
      }
    }

    private IEnumerator LogoutAsync(ProgressState state)
    {
      // Logout and the switch to the authorization screen each take half of the progress.
      yield return state.SafeContinue(SingletonMonoBehaviour<SocialNetwork>.instance.LogoutAsync(state.SubProgress(0.5f)));
      yield return state.SafeContinue(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<AuthorizationScreen>(state.SubProgress(0.5f)));
    }

    /// <summary>
    /// The room exit takes 0.3 of the progress and showing the lobby takes 0.4. The view is removed
    /// as a room delegate after the exit and before the screen switch.
    /// </summary>
    private IEnumerator ExitRoom(ProgressState state)
    {
      if (_currentRoomController != null)
      {
        yield return state.SafeContinue(_currentRoomController.ExitRoom(true, state.SubProgress(0.3f)));
      }

      _game.roomState.RemoveEventsDelegate(_view);

      yield return state.SafeContinue(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<LobbyScreen>(state.SubProgress(0.4f)));
    }

    /// <summary>
    /// With a controller, it exits with false and passes the whole progress state, so this method
    /// does not switch screens itself. Without a controller, it detaches the view and shows the
    /// lobby.
    /// </summary>
    private IEnumerator ExitRoomPassive(ProgressState state)
    {
      if (_currentRoomController != null)
      {
        yield return state.SafeContinue(_currentRoomController.ExitRoom(false, state));
      }
      else
      {
        _game.roomState.RemoveEventsDelegate(_view);
        yield return state.SafeContinue(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<LobbyScreen>(state));
      }
    }

    /// <summary>
    /// If the change fails, the lobby is shown behind the loading screen along with the
    /// can't-find-room dialog. With no controller, the lobby is shown directly.
    /// </summary>
    private IEnumerator ChangeRoom(ProgressState state, bool international)
    {
      if (_currentRoomController != null)
      {
        yield return state.SafeContinue(_currentRoomController.ChangeRoom(international, state));
        if (state.isFailed)
        {
          SingletonMonoBehaviour<LoadingScreen>.instance.Show(new FunctionalTask(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<LobbyScreen>));
          SingletonMonoBehaviour<UIManager>.instance.ShowDialog<CantFindRoomDialog>();
        }
      }
      else
      {
        yield return state.SafeContinue(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<LobbyScreen>(state));
      }
    }

    private IEnumerator ReloadRoom(ProgressState state)
    {
      if (_currentRoomController != null)
      {
        // Registers the view for room events again before reloading, so the reloaded room's events
        // reach it.
        _game.roomState.AddEventsDelegate(_view);
        yield return state.SafeContinue(_currentRoomController.ReloadCurrentRoom(state));

        if (state.isFailed)
        {
          Debug.Log("Reload room failed - " + state.error);
          SingletonMonoBehaviour<LoadingScreen>.instance.Show(new FunctionalTask(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<LobbyScreen>));
          SingletonMonoBehaviour<UIManager>.instance.ShowDialog<CantFindRoomDialog>();
        }
      }
      else
      {
        yield return state.SafeContinue(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<LobbyScreen>(state));
      }
    }

    /// <summary>
    /// Without a contacts object it stops at once. Otherwise it fetches the online contacts and, on
    /// success, lists them in JoinFriendDialog. Complete is called after the fetch whether or not
    /// it failed.
    /// </summary>
    private IEnumerator GetContactsOnline(ProgressState state)
    {
      if (_game.playerStats.contacts == null)
      {
        yield break;
      }

      yield return state.SafeContinue(_game.playerStats.contacts.GetOnlineContacts(state));
      if (!state.isFailed)
      {
        SingletonMonoBehaviour<UIManager>.instance.ShowDialog<JoinFriendDialog>(new JoinFriendDialogData
        {
          onUserPressed = OnJoinFriendUserPressed,
          playersForJoin = _game.playerStats.contacts.profilesOnline
        });
      }
      state.Complete();
    }

    /// <summary>
    /// Fetches online interactions and, on success, lists them in the view's exit dropdown rather
    /// than a dialog.
    /// </summary>
    private IEnumerator GetInteractionsOnline(ProgressState state)
    {
      yield return state.SafeContinue(_game.playerStats.contacts.GetOnlineInteractions(state));

      if (!state.isFailed)
      {
        _view.ShowExitDropdown(new JoinFriendDialogData
        {
          onUserPressed = OnJoinInteractionUserPressed,
          playersForJoin = _game.playerStats.contacts.interactionsOnline
        });
      }

      state.Complete();
    }

    /// <summary>
    /// Starts joining the chosen user's room, plays the room-change animation and keeps the profile
    /// for ApplyFriendProfileToQueue.
    /// </summary>
    private void OnJoinInteractionUserPressed(ShortProfile friendProfile)
    {
      Statistic.Send(LogKeys.interactionContactClick);
      SingletonMonoBehaviour<UIManager>.instance.HideDialog<JoinFriendDialog>();
      new FunctionalTaskWithParameter<ulong>(JoinFriend, friendProfile.userId).Start();
      _view.SetRoomChangingAnimation(true);
      _transitJoinProfile = friendProfile;
    }

    private void OnJoinFriendUserPressed(ShortProfile friendProfile)
    {
      Statistic.Send(LogKeys.joinFriendSelectUser);
      SingletonMonoBehaviour<UIManager>.instance.HideDialog<JoinFriendDialog>();
      new FunctionalTaskWithParameter<ulong>(JoinFriend, friendProfile.userId).Start();
      _view.SetRoomChangingAnimation(true);
      _transitJoinProfile = friendProfile;
    }

    private IEnumerator JoinFriend(ProgressState state, ulong friendId)
    {
      if (_currentRoomController != null)
      {
        yield return state.SafeContinue(_currentRoomController.JoinFriend(friendId, state));
      }
      else
      {
        yield return state.SafeContinue(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<LobbyScreen>(state));
      }
    }

    /// <summary>
    /// friendToJoin is cleared and the dropdown updated only when removal succeeded. On failure the
    /// queue state stays as it was.
    /// </summary>
    private IEnumerator RemoveFromQueue(ProgressState state)
    {
      if (_currentRoomController != null)
      {
        yield return state.SafeContinue(_currentRoomController.RemoveFromQueue(state));
      }
      else
      {
        yield return state.SafeContinue(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<LobbyScreen>(state));
      }

      if (state.isFailed)
      {
        yield break;
      }

      _game.playerStats.friendToJoin = null;
      UpdateJoinQueueStatus();
    }

    public void ApplyFriendProfileToQueue()
    {
      _game.playerStats.friendToJoin = _transitJoinProfile;
    }

    public void PrepareActionMessage(string message)
    {
      _view.chatView.ShowActionMessage(message);
    }

    /// <summary>
    /// The user must be found in the room state, because FindUserPlayer's result is dereferenced at
    /// once.
    /// </summary>
    public void SendQuickMessage(ulong userId, string quickMsgId)
    {
      FunctionalTaskWith2Parameters<Profile, string> task = new FunctionalTaskWith2Parameters<Profile, string>
      (QuickMessageTask, _game.roomState.FindUserPlayer(userId).profile, quickMsgId);
      task.Start();
    }

    private void OnChatExpanded()
    {
      Statistic.Send(LogKeys.roomOpenChatClick);
      // Runs the chat tutorial check as a coroutine each time the chat is expanded.
      CoroutinesHost.StartCoroutine(_view.chatView.CheckTutorial(_view.transform));
    }

    /// <summary>
    /// Opens the shop on the gifts tab for the notification's sender. If the sender has a slot in
    /// the room it is highlighted, and otherwise the shop uses its default position.
    /// </summary>
    private void OnGiftPopupPressed(Profile senderProfile, RectTransform giftReceiver, RectTransform giftsShopPlaceholder)
    {
      SingletonMonoBehaviour<KissUI>.instance.ShowGiftAndCollectionsShop(
        senderProfile, giftReceiver, "fromNotification", true, OnGiftsSent);
      SingletonMonoBehaviour<KissUI>.instance.giftsAndCollectionsShop.enableCloseBack = true;
      SingletonMonoBehaviour<KissUI>.instance.giftsAndCollectionsShop.SetGiftsTabVisible();

      PlayerSlot slot = _view.FindPlayerSlot(senderProfile.userId);
      if (slot != null)
      {
        _view.selectedUserHUD.Show(slot);
      }
      else
      {
        SingletonMonoBehaviour<KissUI>.instance.giftsAndCollectionsShop.UseDefaultPosition();
      }
    }

    private void OnMentorPopupPressed(Profile mentor)
    {
      OnActionPressed(mentor.userId);
    }

    private void DisableAlbums()
    {
      _view.UpdateAlbumsButton(false, false);
    }

    private void CheckAlbumsBtn()
    {
      // Albums count as new when the config's control sum differs from the one saved in
      // PlayerPrefs. A missing key reads as an empty string.
      bool hasNewAlbums = SingletonMonoBehaviour<GameConfig>.instance.albums != null &&
                          SingletonMonoBehaviour<GameConfig>.instance.albums.controlSum !=
                          PlayerPrefs.GetString(PlayerPrefsKeys.albumsControlSum, string.Empty);

      _view.UpdateAlbumsButton(_game.albumsController.isEnabled, hasNewAlbums);
    }

    private void OnPrivateMessageReceived(DialogsReceiveMessage message)
    {
      _unreadMessagesIncrement++;
      // Each incoming private message raises the shown total by one on top of the stored counts.
      _view.UpdateMessangerCounter(PlayerStats.readOnly.totalUnreadedMessageCount + PlayerStats.readOnly.totalUnreadedMessageCountWard + _unreadMessagesIncrement);
    }

    public void SendMsgToTranslator(string msg, string lang, string place)
    {
      // The result arrives later through OnTranslateReceived or OnTranslationError, which are
      // subscribed in OnShowing.
      new FunctionalTaskWith3Parameters<string, string, string>(RequestTranslate, msg, lang, place).Start();
    }

    private IEnumerator RequestTranslate(ProgressState state, string msg, string lang, string place)
    {
      yield return state.SafeContinue(_game.translatorController.RequestTranslate(state, msg, lang, place));
    }

    private void OnTranslateReceived(string translate)
    {
      _view.chatView.SetTranslateText(translate);
    }

    /// <summary>
    /// A translation error cancels the pending translation in the chat view.
    /// </summary>
    private void OnTranslationError()
    {
      _view.chatView.OnCancelButtonPressed();
    }

    private IEnumerator QuickMessageTask(ProgressState state, Profile userProfile, string msgId)
    {
      yield return state.SafeContinue(_game.messagesController.SendQuickMessage(state, userProfile, msgId, QuickPlaces.room));
    }

    private void OnActionLeagueButtonClicked()
    {
      Statistic.Send(LogKeys.contestScreenClick, string.Empty, "from_room_widget");
      SingletonMonoBehaviour<LoadingScreen>.instance.Show(
        new FunctionalTask(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<ActionLeaguesScreen>),
        !SingletonMonoBehaviour<UIManager>.instance.IsScreenCached<ActionLeaguesScreen>(), false);
    }

    /// <summary>
    /// Refreshes both the role icon and the remaining time from the player's current action state.
    /// </summary>
    private void OnActionLeagueCompleatedReceived(string obj)
    {
      _view.UpdateActionLeagueButton(_game.actionLeagueController.GetRoleIcon(_game.playerStats.profile.actionState));
      _view.UpdateActionLeagueButton(_game.playerStats.profile.actionState.timeLeft);
    }

    private void OnActionLeagueTimerChanged(TimeSpan timeLeft)
    {
      _view.UpdateActionLeagueButton(timeLeft);
    }

    /// <summary>
    /// The button and the chat role message update only when the role belongs to the local player.
    /// The role icon next to userId updates for every user.
    /// </summary>
    private void OnActionLeagueRoleReceived(int roleId, ulong userId)
    {
      if (userId == _game.playerStats.profile.userId)
      {
        _view.UpdateActionLeagueButton(_game.actionLeagueController.GetRoleIcon(_game.playerStats.profile.actionState));
        _view.UpdateActionLeagueButton(_game.playerStats.profile.actionState.timeLeft);
        _view.chatView.ShowRoleActionMessage(_game.actionLeagueController.GetRoleIcon(_game.playerStats.profile.actionState), _game.playerStats.profile.actionState.roleIdInActionLeague);
      }

      _view.UpdateActionLeagueIcon(userId);
    }

    [Obsolete("No longer used")]
    private void OnActionLeagueActionReceived(ulong userId, ulong receiverId, int actionId, string message)
    {
      _view.chatView.ShowActionMessage(message);
    }

    /// <summary>
    /// Subscribed in OnShowing. The view shows the action between the two users and the chat shows
    /// its message.
    /// </summary>
    private void OnActionItemsActionReceived(ulong userId, ulong receiverId, int actionId, string message)
    {
      _view.OnActionItemActionReceived(userId, receiverId, actionId);
      _view.chatView.ShowActionMessage(message);
    }

    /// <summary>
    /// Overload that receives the role sprite directly and uses it for both the chat message and
    /// the button.
    /// </summary>
    private void OnActionLeagueRoleReceived(int roleId, SpriteRef roleImg)
    {
      _view.chatView.ShowRoleActionMessage(roleImg, roleId);
      _view.UpdateActionLeagueButton(roleImg);
    }

    /// <summary>
    /// Starts the action item task for the given receiver, with no charge or revert on this side.
    /// </summary>
    public void OnActionPressed(ulong receiverPlayerId)
    {
      FunctionalTaskWithParameter<ulong> task =
        new FunctionalTaskWithParameter<ulong>(_game.actionItemsController.MakeAction, receiverPlayerId);
      task.Start();
    }
  }
}
