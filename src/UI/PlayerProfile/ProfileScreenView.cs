/*
 * Shows a player's profile and keeps it current. SetupProfile stores the profile and league lists,
 * subscribes to the profile's change events and calls UpdateScreen, which fills every widget and
 * switches between own-profile and other-player controls. OnShow subscribes to action league
 * events and OnHide removes those and the profile subscriptions. SetupMessages reads the stored
 * profile, so a profile must already be set. Button handlers pass their work to _viewModel, and
 * ProcessTutorialStep5 is a coroutine that steps the tutorial panel through three prompts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Kiss.ActionItems;
using Mellemex.Utils;
using Mellemex.Utils.UI;
using Kiss.ActionLeague;
using Kiss.Config;
using Kiss.Stats;
using Kiss.Room;
using Kiss.Player;
using Kiss.Leagues;
using Kiss.UI.Common;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.UI;
using Mellemex;
using Mellemex.Socnet;

namespace Kiss.UI.PlayerProfile
{
    public class ProfileScreenView : AScreenView<ProfileScreen>
    {
        /// <summary>
        /// Raised by the actions menu button. UpdateScreen adds that listener only when the shown
        /// profile has an actionState.
        /// </summary>
        public event Action onActionsMenue;

        [SerializeField] PlayerIcon _playerIcon;
        [SerializeField] ActionAnimationReceiver _actionAnimationReceiver;
        [SerializeField] NameAge _nameAge;
        [SerializeField] CityCountry _cityCountry;
        [SerializeField] Text _kissesCountText;
        [SerializeField] Text _leaguePointsText;
        [SerializeField] Text _giftsCountText;
        [SerializeField] ProfileGiftsWidget _giftsWidget;
        [SerializeField] ProfileLeaguesWidget _leaguesWidget;
        [SerializeField] ProfileClanLeaguesWidget _clanLeaguesWidget;
        [SerializeField] ProfileActionLeaguesWidget _actionLeaguesWidget;
        [SerializeField] ScrollRect _contentScrollRect;
        [SerializeField] GameObject _otherPlayerButtonsContainer;
        [SerializeField] GameObject _settingsButton;
        [SerializeField] GameObject _optionsButton;
        [SerializeField] Animator _quickMessagesAnimator;
        [SerializeField] QuickMessagesPanel _quickMessagesPanel;
        [SerializeField] GameObject _quickMessagesButton;
        [SerializeField] GameObject _changePhotoButton;
        [SerializeField] Animator _dropdownAnimator;
        [SerializeField] Text _contactsButtonTitleText;
        [SerializeField] GameObject _contestPointsContainer;
        [SerializeField] Text _contestPointsText;
        [SerializeField] ProfileTutorialPanel _tutorial;
        [SerializeField] ImageEx _menuButtonImage;
        [SerializeField] SpriteRef _menuButtonPressedSprite;
        [SerializeField] SpriteRef _menuButtonUnpressedSprite;
        [SerializeField] Button _leagueHintBtn;
        [SerializeField] Button _kissesHintBtn;
        [SerializeField] Button _giftsHintBtn;
        [SerializeField] Button _contestHintBtn;
        [SerializeField] PopupWithText _hint;
        [SerializeField] ImageEx _changeShadow;
        [SerializeField] LoadingSpinner _loadingSpinnerPhoto;
        [SerializeField] GameObject _authButton;

        [SerializeField] GameObject _pointsPanel;
        [SerializeField] GameObject _leagueWidgetPointsText;
        [SerializeField] GameObject _leagueWidgetPointsIcon;
        [SerializeField] GameObject _hidePointsIcon;
        [SerializeField] GameObject _hidePointsIconLeagueWidget;

        [SerializeField] RectTransform _sVipIcon;

        [Header("Actions")]
        [SerializeField] Text[] _actionCountsText;
        [SerializeField] Button[] _actionCountsHints;
        [SerializeField] Button _actionLeaguePointHint;
        [SerializeField] Button _actionsMenueButton;
        [SerializeField] GameObject _actionLeagueTab;
        [SerializeField] GameObject _actionPointsSeparator;
        [SerializeField] GameObject _actionPointsContainer;
        [SerializeField] HorizontalPager _additionalContentPager;
        [SerializeField] Transform _actionLeaguesTempParent;
        [SerializeField] ScrollRectEx _additionalContentScroll;

        /// <summary>
        /// The profile being shown, replaced by SetupProfile and UpdateProfile. UpdateScreen treats
        /// null as an error and leaves the screen.
        /// </summary>
        ProfileReadOnly _playerProfile;
        /// <summary>
        /// Cached in Awake and used by OnEnable. Unity runs Awake before the first OnEnable, so the
        /// field is set by then.
        /// </summary>
        Animator _playerIconAnimator;
        /// <summary>
        /// Read by the action league widget and by the action league point hint, which finds an
        /// entry by code.
        /// </summary>
        List<Kiss.Config.Leagues> _leagues;
        /// <summary>
        /// League subgroups searched by CheckToHidePoints. Null means points are never hidden.
        /// </summary>
        List<LeagueSubgroup> _leagueGroup;

        public PlayerIcon playerIcon
        {
            get { return _playerIcon; }
        }

        /// <summary>
        /// A null profile skips the subscriptions and keeps the previously stored _playerProfile,
        /// which UpdateScreen then redraws. If nothing was stored before, UpdateScreen logs an
        /// error and goes back.
        /// </summary>
        public void SetupProfile(ProfileReadOnly profile, List<Kiss.Config.Leagues> leagues, List<LeagueSubgroup> leagueGroup = null)
        {
            _leagues = leagues;
            _leagueGroup = leagueGroup;

            if (profile != null)
            {
                _playerProfile = profile;
                _playerProfile.onTourPointsChanged += OnTourPointsChanged;
                _playerProfile.onGiftsCountChanged += OnGiftsCountChanged;
                _playerProfile.onKissesCountChanged += OnKissesCountChanged;
                _playerProfile.onContestPointsChanged += OnContestPointsChanged;
                _playerProfile.onActiveIconChanged += OnIconChanged;

				// Clan score updates are only followed when the shown profile is the local
				// player's own, so the clan widget refreshes live only on your own profile.
				if (PlayerStats.readOnly.profile != null &&
				    profile.userId == PlayerStats.readOnly.profile.userId &&
				    PlayerStats.readOnly.clanLeague != null)
				{
					PlayerStats.readOnly.clanLeague.scoreUpdated += UpdateClanScore;
				}
            }
            // The tutorial panel is hidden after every setup. Only ProcessTutorialStep5 shows it
            // again.
            UpdateScreen();
            _tutorial.Hide();
        }

        /// <summary>
        /// Swaps the shown profile and redraws, but does not move event subscriptions; they stay on
        /// the instance SetupProfile subscribed to. A null profile is ignored.
        /// </summary>
        public void UpdateProfile(ProfileReadOnly profile)
        {
            if (profile != null)
            {
                _playerProfile = profile;
                UpdateScreen();
            }
        }

        /// <summary>
        /// Paired with OnHide, which removes these two handlers.
        /// </summary>
        protected override void OnShow()
        {
            ActionLeagueController.instance.onActionReceived += OnActionLeagueActionReceived;
            ActionLeagueController.instance.onActionReceivedInstant += OnActionLeagueActionSent;

            base.OnShow();
        }

        /// <summary>
        /// Reads _playerProfile.gender, so it needs a profile set first. It then wires the action
        /// hint buttons.
        /// </summary>
        public void SetupMessages()
        {
            _quickMessagesPanel.SetQuickMessageGender(_playerProfile.gender);

            SetupHints();
        }

        /// <summary>
        /// The quick messages panel calls OnQuickMessagePressed with the chosen message id.
        /// </summary>
        public override void OnInitialized()
        {
            _giftsWidget.Initialize(_viewModel);
            _quickMessagesPanel.Initialize(OnQuickMessagePressed);
        }

        /// <summary>
        /// Uses the value passed by the event, unlike the other counter handlers, which re-read the
        /// profile.
        /// </summary>
        public void OnTourPointsChanged(ulong tourPoints)
        {
            _leaguePointsText.text = tourPoints.ToString();
        }

        public void OnAuthorizeButtonPressed()
        {
            _viewModel.LinkSocialAccount();
        }

        /// <summary>
        /// Builds a two-line hint. The {percent} placeholder is replaced with the configured
        /// successPercent, so a value of 15 gives "...win a league &lt;b&gt;15% more
        /// often&lt;/b&gt;".
        /// </summary>
        public void OnSVipButtonPressed()
        {
            _hint.Show(_sVipIcon.GetScreenRect(),
                LocalizationData.instance.GetString("unity_super_vip_simple", "Diamond status") +
                "\n" +
                LocalizationData.instance.GetString("unity_super_vip_success", "Diamond players win a league <b>{percent}% more often</b>").Replace("{percent}", SingletonMonoBehaviour<GameConfig>.instance.superVipConfig.successPercent.ToString()),
                false);
        }

        /// <summary>
        /// Text slot i shows the counter for contest action id i+1, so slot 0 shows action 1. A
        /// slot falls back to "0" when the config action list is null, the profile has no
        /// actionState, or no counter matches that id.
        /// </summary>
        public void UpdateOveralActions()
        {
            int count = _actionCountsText.Length;

            for (int i = 0; i < count; i++)
            {
                if (SingletonMonoBehaviour<GameConfig>.instance.contestAction.actions != null)
                {
                    Actions actionSetting = SingletonMonoBehaviour<GameConfig>.instance.contestAction.actions.Find(x => x.id == i + 1);

                    if (_playerProfile.actionState != null)
                    {
                        RoleAchievingCounters overalActions = _playerProfile.actionState.overalActionCounters.Find(x => x.id == actionSetting.id);

                        if (overalActions != null)
                        {
                            // ToEngineeringNotation shortens large counts to fit the label.
                            _actionCountsText[i].text = overalActions.count.ToEngineeringNotation();
                            // Skips the "0" fallback below for this slot.
                            continue;
                        }
                    }
                }

                _actionCountsText[i].text = "0";
            }
        }

        /// <summary>
        /// Each Next button calls nextSync.Continue, which releases the matching yield. The back
        /// button stays inactive until the last prompt, so the step can only be left once it asks
        /// for that.
        /// </summary>
        public IEnumerator ProcessTutorialStep5()
        {
            WaitCallback nextSync = new WaitCallback();
            _tutorial.backButton.gameObject.SetActive(false);

            // Run separately because the statistics animator may not be active yet. The helper
            // waits for it while this prompt is set up.
            CoroutinesHost.StartCoroutine(TutorialEnableStatisticsInfo());

            _tutorial.Setup(5, LocalizationData.instance.GetString("tutorial_step_5_3_caption", "Player profile"), LocalizationData.instance.GetString("tutorial_step_5_3_description", "profile"),
                _tutorial.statsRectHint, LocalizationData.instance.GetString("tutorial_step_5_3_button_caption", "Next"), nextSync.Continue);
            yield return nextSync;
            // Reported only after the player presses Next on the statistics prompt.
            Statistic.SendTutorial("step_5_profile_statistics_next_button_clicked");

            _tutorial.statisticsInfoAnimator.SetBool("visible", false);
            _tutorial.giftsInfoAnimator.SetBool("visible", true);
            yield return new WaitForSeconds(0.3f); // wait for widget animation

            // Resets the same WaitCallback before it is yielded a second time, for the gifts
            // prompt.
            nextSync.Reset();
            _tutorial.Setup(5, LocalizationData.instance.GetString("tutorial_step_5_4_caption", "Player profile"), LocalizationData.instance.GetString("tutorial_step_5_4_description", "gifts"),
                _tutorial.giftsRectHint, LocalizationData.instance.GetString("tutorial_step_5_4_button_caption", "Next"), nextSync.Continue);
            yield return nextSync;
            Statistic.SendTutorial("step_5_profile_gifts_next_button_clicked");

            // The hand pointer moves from the Next button to the back button.
            _tutorial.nextButtonHand.GetComponentInChildren<Animator>().SetBool("Visible", false);
            _tutorial.backButtonHand.SetActive(true);
            _tutorial.backButtonHand.GetComponentInChildren<Animator>().SetBool("Visible", true);

            // With a null caption and a null callback there is no Next action. The step ends when
            // the player presses back, and OnBackButtonPressed reports it while the room is in
            // tutorial.
            _tutorial.Setup(5, LocalizationData.instance.GetString("tutorial_step_5_5_caption", "Player profile"), LocalizationData.instance.GetString("tutorial_step_5_5_description", "Press back"),
                _tutorial.backButtonRectHint, null, null);
            _tutorial.backButton.gameObject.SetActive(true);

            // Both info panels are closed once the back prompt is up.
            _tutorial.statisticsInfoAnimator.SetBool("visible", false);
            _tutorial.giftsInfoAnimator.SetBool("visible", false);
        }

        /// <summary>
        /// Polls once per frame until the statistics animator's object is active in the hierarchy.
        /// Only then does it show the statistics panel and the hand on the Next button.
        /// </summary>
        private IEnumerator TutorialEnableStatisticsInfo()
        {
            while (!_tutorial.statisticsInfoAnimator.gameObject.activeInHierarchy)
            {
                yield return new WaitForEndOfFrame();
            }

            _tutorial.statisticsInfoAnimator.SetBool("visible", true);
            _tutorial.giftsInfoAnimator.SetBool("visible", false);
            _tutorial.nextButtonHand.SetActive(true);
            _tutorial.nextButtonHand.GetComponentInChildren<Animator>().SetBool("Visible", true);
        }

        /// <summary>
        /// Removing a handler that was never added is a no-op for C# events. That is why the clan
        /// league removal needs no own-profile check, unlike its subscription in SetupProfile.
        /// </summary>
        protected override void OnHide()
        {
            base.OnHide();

            ActionLeagueController.instance.onActionReceived -= OnActionLeagueActionReceived;
            ActionLeagueController.instance.onActionReceivedInstant -= OnActionLeagueActionSent;

            if (_playerProfile != null)
            {
                _playerProfile.onTourPointsChanged -= OnTourPointsChanged;
                _playerProfile.onGiftsCountChanged -= OnGiftsCountChanged;
                _playerProfile.onKissesCountChanged -= OnKissesCountChanged;
                _playerProfile.onContestPointsChanged -= OnContestPointsChanged;
                _playerProfile.onActiveIconChanged -= OnIconChanged;
            }

            if (PlayerStats.readOnly.clanLeague != null)
            {
                PlayerStats.readOnly.clanLeague.scoreUpdated -= UpdateClanScore;
            }
        }

        /// <summary>
        /// These handlers ignore event arguments and re-read the current value from _playerProfile.
        /// </summary>
        private void OnGiftsCountChanged()
        {
            _giftsCountText.text = _playerProfile.giftsCount.ToString();
        }

        private void OnKissesCountChanged()
        {
            _kissesCountText.text = _playerProfile.kissesCount.ToString();
        }

        /// <summary>
        /// The value argument is unused; the text comes from the profile.
        /// </summary>
        private void OnContestPointsChanged(ulong value)
        {
            _contestPointsText.text = _playerProfile.contestPoints.ToString();
        }

        private void OnIconChanged()
        {
            _nameAge.SetIcon(_playerProfile.GetActiveIcon());
        }

        /// <summary>
        /// Returns true when the shown player's userId is in any subgroup's list. For example, if
        /// the player sits in the second subgroup, the scan returns there. A null _leagueGroup
        /// returns false.
        /// </summary>
        private bool CheckToHidePoints()
        {
            if (_leagueGroup == null)
            {
                return false;
            }

            foreach (var leagueSubgroup in _leagueGroup)
            {
                foreach (var leagueUser in leagueSubgroup.list)
                {
                    if (leagueUser.profile.userId == _playerProfile.userId)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Hides the points panel and the league widget's points, and shows the hidden-points icons
        /// in their place. ClearHidePoints undoes exactly this.
        /// </summary>
        private void HidePoints()
        {
            _pointsPanel.SetActive(false);
            _leagueWidgetPointsText.SetActive(false);
            _leagueWidgetPointsIcon.SetActive(false);
            _hidePointsIcon.SetActive(true);
            _hidePointsIconLeagueWidget.SetActive(true);
        }

        private void ClearHidePoints()
        {
            _pointsPanel.SetActive(true);
            _leagueWidgetPointsText.SetActive(true);
            _leagueWidgetPointsIcon.SetActive(true);
            _hidePointsIcon.SetActive(false);
            _hidePointsIconLeagueWidget.SetActive(false);
        }

        /// <summary>
        /// Always calls ClearHidePoints first, so a hidden state left from an earlier profile does
        /// not carry over.
        /// </summary>
        private void UpdateScreen()
        {
            if (_playerProfile == null)
            {
                Debug.LogError("Can't init profile screen view because playerProfile is null");
                _viewModel.ShowPreviousScreen();
                return;
            }

            ClearHidePoints();

            bool isMyProfile = PlayerStats.readOnly.profile != null
                && _playerProfile.userId == PlayerStats.readOnly.profile.userId;

            UpdateForMyProfile(isMyProfile);

            // Points are hidden only when all of these hold: the feature is on, the profile is
            // another player's, a current league config and your own profile exist, your tour
            // points are below minPoints, and the player is in _leagueGroup. With minPoints 100,
            // your 40 points hide the points of an opponent in the group; your 150 points do not.
            if (SingletonMonoBehaviour<GameConfig>.instance.hideOpponentsInfoEnabled && 
                !isMyProfile &&
                SingletonMonoBehaviour<GameConfig>.instance.currentLeagueConfig != null &&
				PlayerStats.readOnly.profile != null &&
                PlayerStats.readOnly.profile.tourPoints < (ulong)SingletonMonoBehaviour<GameConfig>.instance.currentLeagueConfig.minPoints &&
                CheckToHidePoints())
            {
                HidePoints();
            }
            // The sVip icon's rect is also the anchor for the hint in OnSVipButtonPressed.
            _playerIcon.Initialize(_playerProfile);
            _sVipIcon.gameObject.SetActive(_playerProfile.isSuperVip);
            _nameAge.SetName(_playerProfile.firstName);
            _nameAge.SetIcon(_playerProfile.GetActiveIcon());
            // The own-profile flag and hidden flags let the widgets decide whether age and city
            // are shown.
            _nameAge.SetAge(_playerProfile.age, isMyProfile, _playerProfile.isAgeHidden);
            _cityCountry.Setup(_playerProfile.city, _playerProfile.country, isMyProfile, _playerProfile.isCityHidden);
            _kissesCountText.text = _playerProfile.kissesCount.ToString();
            _leaguePointsText.text = _playerProfile.tourPoints.ToString();
            _giftsCountText.text = _playerProfile.giftsCount.ToString();
            _giftsWidget.SetProfile(_playerProfile);

            // Refreshes the leagues, clan, dropdown and contest parts from the current profile.
            UpdateLeaguesInfo();
            UpdateClanLeaguesInfo();
            UpdateDropdownButtons();
            CheckContestState();

            // The dropdown and quick message panel close on every redraw. The layout is rebuilt
            // before the scroll position is set, so normalizedPosition (0,1), the top, applies to
            // the new content size.
            HideDropdown(true);
            HideQuickMessages(true);
            LayoutRebuilder.ForceRebuildLayoutImmediate(_contentScrollRect.content);
            _contentScrollRect.normalizedPosition = Vector2.up;

            // Without actionState, the action league widget moves to a temporary parent and leaves
            // the pager content. Otherwise it moves into the pager's scroll content. The pager
            // layout is recomputed afterwards in both cases.
            if (_playerProfile.actionState == null)
            {
                _actionLeaguesWidget.transform.SetParent(_actionLeaguesTempParent);
                _actionLeagueTab.SetActive(false);
                _actionPointsSeparator.SetActive(false);
                _actionPointsContainer.SetActive(false);
                _actionsMenueButton.gameObject.SetActive(false);
            }
            else
            {
                _actionLeaguesWidget.transform.SetParent(_additionalContentScroll.content);
                _actionLeagueTab.SetActive(true);
                _actionPointsSeparator.SetActive(true);
                _actionPointsContainer.SetActive(true);
                _actionsMenueButton.gameObject.SetActive(true);
                UpdateOveralActions();
                UpdateActionLeagueInfo();
                // Clearing first keeps a single listener across repeated UpdateScreen calls.
                _actionsMenueButton.onClick.RemoveAllListeners();
                _actionsMenueButton.onClick.AddListener(() => onActionsMenue.Dispatch());
            }
            _additionalContentPager.UpdatePagesLayout();
        }

        /// <summary>
        /// Your own profile shows the settings and change-photo buttons. Another player's profile
        /// shows the message, options and other-player buttons.
        /// </summary>
        private void UpdateForMyProfile(bool isMyProfile)
        {
            _otherPlayerButtonsContainer.SetActive(!isMyProfile);
            _settingsButton.SetActive(isMyProfile);
            _optionsButton.SetActive(!isMyProfile);
            _changePhotoButton.SetActive(isMyProfile);

            // The quick message button needs another player's profile, both quick message config
            // objects, and the profile place enabled.
            _quickMessagesButton.SetActive(
                !isMyProfile &&
                SingletonMonoBehaviour<GameConfig>.instance.quickMessagesEnabledPlaces != null &&
                SingletonMonoBehaviour<GameConfig>.instance.quickMessagesEnabledPlaces.profileEnabled &&
                SingletonMonoBehaviour<GameConfig>.instance.quickMessagesConfig != null);

			// The account link button, handled by OnAuthorizeButtonPressed, appears only on your
			// own profile under the MobileDevice socnet.
			_authButton.SetActive(
                isMyProfile &&
                SingletonMonoBehaviour<SocialNetwork>.instance.currentSocnet == SocnetType.MobileDevice);
        }

        /// <summary>
        /// A league level or expiry of 0 on the profile falls back to the local player's own league
        /// data, when that exists. For example, level 0 with your league id 3 gives 3. This applies
        /// to other players' profiles too.
        /// </summary>
        private void UpdateLeaguesInfo()
        {
            ProfileLeaguesWidgetData widgetData = new ProfileLeaguesWidgetData();
            LeagueReadOnly leagueData = PlayerStats.readOnly.league;
            widgetData.cups = MergeUserCupsAndConfig(_playerProfile.leagueCups);
            widgetData.leaguePoints = _playerProfile.tourPoints;
            widgetData.currentLeagueId = _playerProfile.leagueLevel == 0 && leagueData != null ? leagueData.leagueId : _playerProfile.leagueLevel;
            widgetData.expireTime = _playerProfile.leagueExpire == 0 && leagueData != null ? (ulong)leagueData.expire : _playerProfile.leagueExpire;

            bool isMyProfile = PlayerStats.readOnly.profile != null
                && _playerProfile.userId == PlayerStats.readOnly.profile.userId;

            _leaguesWidget.SetData(widgetData, isMyProfile);
        }

        /// <summary>
        /// The clan widget rebuilds from the profile alone.
        /// </summary>
        private void UpdateClanLeaguesInfo()
        {
            _clanLeaguesWidget.SetData(_playerProfile);
        }

        public void UpdateActionLeagueInfo()
        {
            _actionLeaguesWidget.SetData(_playerProfile, _leagues);
        }

        /// <summary>
        /// The score argument is ignored; the whole clan widget is rebuilt.
        /// </summary>
        private void UpdateClanScore(float score)
        {
            UpdateClanLeaguesInfo();
        }

        /// <summary>
        /// Without a contacts list the title is hidden and left unchanged. Otherwise it offers add
        /// or delete depending on whether the shown player is already a contact.
        /// </summary>
        private void UpdateDropdownButtons()
        {
            _contactsButtonTitleText.gameObject.SetActive(PlayerStats.readOnly.contacts != null);
            if (PlayerStats.readOnly.contacts == null)
            {
                return;
            }

            _contactsButtonTitleText.text = PlayerStats.readOnly.contacts.ContainsContactById(_playerProfile.userId) ?
                LocalizationData.instance.GetString("delete_from_contacts", "Delete from contacts") :
                LocalizationData.instance.GetString("add_to_contacts", "Add to contacts");
        }

        /// <summary>
        /// The container shows only during an active contest, but the text is refreshed either way.
        /// </summary>
        public void CheckContestState()
        {
            bool isContest = PlayerStats.readOnly.contestStats != null &&
                PlayerStats.readOnly.contestStats.isActive;
            _contestPointsContainer.SetActive(isContest);
            _contestPointsText.text = _playerProfile.contestPoints.ToString();
        }

        /// <summary>
        /// Copies the player's cups and adds an empty cup for each configured league the player has
        /// none for, then sorts by leagueId ascending. Cups for 2 with config leagues 1, 2 and 3
        /// give [1 empty, 2 owned, 3 empty]. A null config leaves only the player's cups.
        /// </summary>
        private List<LeagueCupReadOnly> MergeUserCupsAndConfig(ReadOnlyCollection<LeagueCupReadOnly> userCups)
        {
            List<LeagueCupReadOnly> mergedCups = new List<LeagueCupReadOnly>(userCups);
            List<LeagueConfig> leagues = SingletonMonoBehaviour<GameConfig>.instance.leaguesConfig;
            if (leagues != null)
            {
                foreach (LeagueConfig leagueConfig in leagues)
                {
                    LeagueCupReadOnly existingCup = mergedCups.Find(leagueCup => leagueCup.leagueId == leagueConfig.leagueId);
                    if (existingCup == null)
                    {
                        LeagueCupReadOnly newCup = new LeagueCup { leagueId = leagueConfig.leagueId }.readOnly;
                        mergedCups.Add(newCup);
                    }
                }
            }

            mergedCups.Sort((a, b) => (int)(a.leagueId - b.leagueId));

            return mergedCups;
        }

        /// <summary>
        /// Sends the tutorial event when the room is in tutorial. This is the last prompt of
        /// ProcessTutorialStep5.
        /// </summary>
        public void OnBackButtonPressed()
        {
            if (ReadOnlySingletonMonoBehaviour<RoomState, RoomStateReadOnly>.readOnly.isTutorial)
            {
                Statistic.SendTutorial("step_5_profile_back_button_clicked");
            }
            _viewModel.ShowPreviousScreen();
        }

        public void OnSettingsButtonPressed()
        {
            _viewModel.ShowSettingsScreen();
        }

        /// <summary>
        /// Google and MobileDevice socnets pick a photo from the device gallery. Other socnets open
        /// the photo albums screen.
        /// </summary>
        public void OnChangePhotoButtonPressed()
        {
            if (SingletonMonoBehaviour<SocialNetwork>.instance.currentSocnet == SocnetType.Google ||
                SingletonMonoBehaviour<SocialNetwork>.instance.currentSocnet == SocnetType.MobileDevice)
            {
                _viewModel.GetPhotoFromGallery();
            }
            else
            {
                _viewModel.ShowPhotoAlbumsScreen();
            }
        }

        public void OnSendMessageButtonPressed()
        {
            _viewModel.OpenPersonalDialog(_playerProfile);
        }

        public void OnOtherActionsButtonPressed()
        {
            HideDropdown(false);
        }

        public void OnHideDropdownPressed()
        {
            HideDropdown(true);
        }

        /// <summary>
        /// Adds or removes the shown player as a contact, then refreshes the button title and
        /// closes the dropdown. Nothing happens when there is no contacts list.
        /// </summary>
        public void OnContactsButtonPressed()
        {
            if (PlayerStats.readOnly.contacts == null)
            {
                return;
            }

            if (!PlayerStats.readOnly.contacts.ContainsContactById(_playerProfile.userId))
            {
                _viewModel.AddToContacts(_playerProfile);
            }
            else
            {
                _viewModel.DeleteFromContacts(_playerProfile);
            }

            UpdateDropdownButtons();
            HideDropdown(true);
        }

        public void OnQuickMessagesButtonPressed()
        {
            HideQuickMessages(false);
        }

        public void OnHideQuickMessagesButtonPressed()
        {
            HideQuickMessages(true);
        }

        public void OnComplainButtonPressed()
        {
            _viewModel.OpenComplainForm(_playerProfile);
        }

        /// <summary>
        /// While loading, a shadow and spinner cover the photo and the change-photo button is
        /// disabled. Hiding reverses all three.
        /// </summary>
        public void ShowPhotoLoader(bool show)
        {
            if (show)
            {
                _changeShadow.gameObject.SetActive(true);
                _loadingSpinnerPhoto.ShowImmediate();
                _changePhotoButton.GetComponent<Button>().interactable = false;
            }
            else
            {
                _loadingSpinnerPhoto.Hide();
                _changeShadow.gameObject.SetActive(false);
                _changePhotoButton.GetComponent<Button>().interactable = true;
            }
        }

        /// <summary>
        /// Errors go to the shared footer message, not to this screen.
        /// </summary>
        public void ShowErrors(SettingsErrorType errorType)
        {
            SingletonMonoBehaviour<KissUI>.instance.footerInfoMessage.ShowAccordingError(errorType);
        }

        /// <summary>
        /// Also swaps the menu button sprite so its pressed look follows the dropdown.
        /// </summary>
        void HideDropdown(bool hidden)
        {
            _dropdownAnimator.SetBool("visible", !hidden);
            _menuButtonImage.sprite = hidden ? _menuButtonUnpressedSprite.sprite : _menuButtonPressedSprite.sprite;
        }

        void HideQuickMessages(bool hidden)
        {
            _quickMessagesAnimator.SetBool("visible", !hidden);
        }

        void Awake()
        {
            _playerIconAnimator = _playerIcon.GetComponent<Animator>();
        }

        /// <summary>
        /// Registers the four stat hint listeners once. Each hint rect is taken relative to the
        /// shared ScreenRect transform.
        /// </summary>
        void Start()
        {
            _leagueHintBtn.onClick.AddListener(() => 
            {
                _hint.Show(_leagueHintBtn.GetComponent<RectTransform>().GetRelativeRect(SingletonMonoBehaviour<ScreenRect>.instance.rectTransform),
                    LocalizationData.instance.GetString("hint_league_points", "Number of league points"), false);
            });
            _kissesHintBtn.onClick.AddListener(() => 
            {
                _hint.Show(_kissesHintBtn.GetComponent<RectTransform>().GetRelativeRect(SingletonMonoBehaviour<ScreenRect>.instance.rectTransform),
                    LocalizationData.instance.GetString("hint_kiss", "Number of kisses received"), false);
            });
            _giftsHintBtn.onClick.AddListener(() => 
            {
                _hint.Show(_giftsHintBtn.GetComponent<RectTransform>().GetRelativeRect(SingletonMonoBehaviour<ScreenRect>.instance.rectTransform),
                    LocalizationData.instance.GetString("hint_gift", "Number of gifts received"), false);
            });
            _contestHintBtn.onClick.AddListener(() => 
            {
                _hint.Show(_contestHintBtn.GetComponent<RectTransform>().GetRelativeRect(SingletonMonoBehaviour<ScreenRect>.instance.rectTransform),
                    LocalizationData.instance.GetString("hint_contest_points", "Number of event points"), false);
            });
        }

        /// <summary>
        /// Resumes action animations that OnDisable paused.
        /// </summary>
        void OnEnable()
        {
            _playerIconAnimator.SetBool("presence", true);

            if (_actionAnimationReceiver != null)
            {
                _actionAnimationReceiver.ContinueActionsAnimations();
            }
        }

        void OnDisable()
        {
            if (_actionAnimationReceiver != null)
            {
                _actionAnimationReceiver.PauseActionsItemsAnimations();
            }
        }

        /// <summary>
        /// Plays when the shown player receives an action from someone other than you. Your own
        /// sends are left to the instant handler below, so they do not play twice.
        /// </summary>
        void OnActionLeagueActionReceived(ulong senderId, ulong receiverId, int actionId, string message)
        {
            if (receiverId == _playerProfile.userId && senderId != PlayerStats.readOnly.profile.userId)
            {
                _actionAnimationReceiver.PlayAction(actionId, _actionsMenueButton.transform);
            }
        }

        /// <summary>
        /// Plays for any action whose receiver is the shown player, whoever sent it. Both handlers
        /// animate toward the actions menu button.
        /// </summary>
        void OnActionLeagueActionSent(ulong senderId, ulong receiverId, int actionId)
        {
            if (_playerProfile.userId == receiverId)
            {
                _actionAnimationReceiver.PlayAction(actionId, _actionsMenueButton.transform);
            }
        }

        /// <summary>
        /// Forwarded to the action league widget, which shows the timer.
        /// </summary>
        public void UpdateActionLeagueTimer(TimeSpan time)
        {
            _actionLeaguesWidget.UpdateTimer(time);
        }

        public void UpdateActionLeagueContestPoints(ulong contestPoints)
        {
            _actionLeaguesWidget.UpdateActionLeagueContestPoints(contestPoints);
        }

        /// <summary>
        /// Every action count hint shows the same text. hintRt is a per-iteration variable, so each
        /// lambda anchors to its own button.
        /// </summary>
        void SetupHints()
        {
            foreach (var hintBtn in _actionCountsHints)
            {
                var hintRt = hintBtn.GetComponent<RectTransform>();
                hintBtn.onClick.RemoveAllListeners();
                hintBtn.onClick.AddListener(() =>
                {
                    _hint.Show(hintRt.GetScreenRect(), LocalizationData.instance.GetString("unity_hint_action", "Number of actions completed"), false);
                });
            }

            // The league point hint is only wired when league data and an actionState exist.
            if (_leagues == null || _playerProfile.actionState == null)
            {
                return;
            }

            _actionLeaguePointHint.onClick.RemoveAllListeners();
            _actionLeaguePointHint.onClick.AddListener(() =>
            {
                // The league is found by the event name with "_prepare" removed, so "x_prepare"
                // matches code "x". If no league matches, no hint is shown.
                var leagueConf = _leagues.Find(x => x.code == _playerProfile.actionState.actionEventName.Replace("_prepare", string.Empty));
                if (leagueConf == null)
                {
                    return;
                }

                string hintText = LocalizationData.instance.GetString("unity_hint_action_point", "The number of points scored in \"{leaguetitle}\"").Replace("{leaguetitle}", leagueConf.namePrepositional);
                var hintRect = _actionLeaguePointHint.GetComponent<RectTransform>();
                _hint.Show(hintRect.GetScreenRect(), hintText, false);
            });
        }

        /// <summary>
        /// Sends the message through the view model and closes the panel.
        /// </summary>
        void OnQuickMessagePressed(string msgId)
        {
            _viewModel.SendQuickMessage(msgId);
            HideQuickMessages(true);
        }
    }
}
