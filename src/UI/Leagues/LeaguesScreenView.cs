/*
 * Draws the leagues page for its view model. Initialize picks either a status placeholder or the
 * league content, based on the player's league status and kisses count. For content, it splits the
 * subgroups into display runs and lays them out as pooled LeaguePlacesGroup widgets, adding an
 * earn-points separator where needed. It also fills the overall top list and sets up a footer
 * whose place and points follow the pager page. OnShow clears the placeholders and subscribes the
 * leaguepass widget to MagicBoxesController events, which OnHide removes; button handlers forward
 * to the view model or open dialogs, web help and info popups.
 */
namespace Kiss.UI.Leagues
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using Mellemex.Utils;
    using Kiss.Config;
    using Kiss.Network;
    using Kiss.Player;
    using Kiss.Basic;
    using Kiss.Stats;
    using Kiss.Leagues;
    using Kiss.Leagues.Lootbox;
    using Kiss.Statistics;
    using Kiss.UI.Common;
    using Kiss.UI.Dialogs;
    using Kiss.UI.Support;
    using Kiss.Utils;
    using Prizes = Kiss.Basic.Prizes;

    public class LeaguesScreenView : SpinnerLoadingScreen<LeaguesScreen>
    {
        [SerializeField]
        LeagueCupsHeader _cupsHeader = null;
        [SerializeField]
        Transform _placesGroupsContainer = null;
        [SerializeField]
        RectTransform _placesGroupsSeparator = null;
        [SerializeField]
        LeaguePlacesGroup _placesGroupPrefab = null;
        [SerializeField]
        LeagueTop _leagueTop = null;
        [SerializeField]
        LeaguePlayerSlot _footerPlayerSlot = null;
        [SerializeField]
        HorizontalPager _scrollPager = null;
        [SerializeField]
        Animator _scrollPagerGroup = null;
        [SerializeField]
        SaleStickerLeague _saleSticker = null;

        [SerializeField]
        LeagueStarsRewardsInfoPopup _leagueRewardsInfoPopup = null;
        [SerializeField]
        LeagueStarsInfoPopup _leagueStarsInfoPopup = null;
        [SerializeField]
        LeagueUserStarsInfoPopup _leagueUserStarsPopup = null;
        [SerializeField]
        CupInfoPopup _cupInfoPopup = null;

        [SerializeField]
        GameObject _starsHelp = null;
        [SerializeField]
        PopupWithText _hint = null;
        [SerializeField]
        LeagueLeaguepassWidget _leaguepassWidget = null;

        [Header("Placeholders")]
        [SerializeField]
        GameObject _waitingPlaceholder = null;
        [SerializeField]
        GameObject _unavailablePlaceholder = null;
        [SerializeField]
        GameObject _errorPlaceholder = null;
        [SerializeField]
        GameObject _notEnoughKissesPlaceholder = null;
        [SerializeField]
        Text _notEnoughKissesPlaceholderText = null;
        [SerializeField]
        GameObject _starsHelpPlaceholder = null;

        /// <summary>
        /// Footer values for each pager page: the league pair is used on page 0 and the top pair on
        /// every other page. The league place is -1 while the player's points are under the league
        /// minimum.
        /// </summary>
        int _footerPlaceLeague = 0;
        int _footerPlaceTop = 0;
        int _footerPointsLeague = 0;
        int _footerPointsTop = 0;

        /// <summary>
        /// Separator minimum heights. The taller one is used when the separator carries the longer
        /// hide-opponents text, which also shifts its images down.
        /// </summary>
        const float defaultSeparatorHeight = 16.0f;
        const float hideOpponentSeparatorHeight = 36.0f;
        const float textSeparatorPreferredWidth = 380.0f;

        /// <summary>
        /// One display run built by PreprocessGroupsSuperprize. It holds a fresh subgroup of
        /// consecutive users from one source subgroup, the superprize of the user that opened the
        /// run, and the source loot prizes when that subgroup's loot box is enabled.
        /// </summary>
        class GroupData
        {
            public LeagueSubgroup @group;
            public Prizes superprize;
            public RangePrizes lootPrizes;
        }

        /// <summary>
        /// Makes OnShow hide the pager group only on the first show. Later shows start with it
        /// visible until Initialize decides.
        /// </summary>
        bool _firstShow = true;

        public HorizontalPager scrollPager
        {
            get
            {
                return _scrollPager;
            }
        }

        public SaleStickerLeague saleSticker
        {
            get
            {
                return _saleSticker;
            }
        }

        public void OnBackPressed()
        {
            _viewModel.GoPreviousScreen();
        }

        public void OnPlayPressed()
        {
            _viewModel.GoToRoom();
        }

        /// <summary>
        /// Sends the help-click statistic tagged as coming from the league screen, then opens the
        /// same web help used for the first visit.
        /// </summary>
        public void OnHelpPressed()
        {
            Statistic.Send(LogKeys.leagueHelpClick, string.Empty, "fromLeague");

            ShowHelp();
        }

        public void OnSupportPressed()
        {
            _viewModel.GoToSupport();
        }

        public void OnStarsHelpPressed()
        {
            SingletonMonoBehaviour<UIManager>.instance.ShowDialog<StarsHelpDialog>();
        }

        public void ShowRewardsInfoPopup(Prizes prizes, Rect rect, System.Action onHide = null)
        {
            _leagueRewardsInfoPopup.Show(prizes, rect, onHide);
        }

        public void ShowStarsInfoPopup(int stars, int starPrice, Rect rect)
        {
            _leagueStarsInfoPopup.Show(stars, starPrice, rect);
        }

        public void ShowUserStarsInfoPopup(int stars, Rect rect)
        {
            _leagueUserStarsPopup.Show(stars, rect);
        }

        public void ShowCupInfoPopup(int[] starPrices, Rect rect)
        {
            _cupInfoPopup.Show(starPrices, rect);
        }

        /// <summary>
        /// Status checks run in a fixed order: newbie or too few kisses, then ban, then internal
        /// error, then waiting or none, then content. Example: with minKissesForLeagues 50 and a
        /// profile holding 30 kisses, a player whose status is unavailableBan still gets the
        /// not-enough-kisses placeholder, because that test comes first.
        /// </summary>
        public void Initialize(List<LeagueSubgroup> groups, List<LeagueUser> leagueTop)
        {
            // The stars help and its placeholder are mutually exclusive, both driven by
            // leagueStarsEnabled.
            _starsHelp.SetActive(SingletonMonoBehaviour<GameConfig>.instance.leagueStarsEnabled);
            _starsHelpPlaceholder.SetActive(!SingletonMonoBehaviour<GameConfig>.instance.leagueStarsEnabled);

            // A player without a league object is treated as unavailableInternal and gets the
            // error placeholder.
            LeagueStatus leagueStatus = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.league != null ?
                ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.league.status : LeagueStatus.unavailableInternal;
            if (leagueStatus == LeagueStatus.unavailableNewbie ||
                (ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile != null &&
                ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.kissesCount < SingletonMonoBehaviour<GameConfig>.instance.minKissesForLeagues))
            {
                _scrollPagerGroup.SetBool("visible", false);
                _notEnoughKissesPlaceholder.SetActive(true);

                // The localized text, or the fallback, has {value} replaced by the configured
                // minimum; a minimum of 50 gives "Not enough kisses. Required 50" with the
                // fallback.
                string s = LocalizationData.instance.GetString("league_not_enough_kisses_placeholder_text", "Not enough kisses. Required {value}");
                _notEnoughKissesPlaceholderText.text = s.Replace("{value}", SingletonMonoBehaviour<GameConfig>.instance.minKissesForLeagues.ToString());
            }
            else if (leagueStatus == LeagueStatus.unavailableBan)
            {
                _scrollPagerGroup.SetBool("visible", false);
                _unavailablePlaceholder.SetActive(true);
            }
            else if (leagueStatus == LeagueStatus.unavailableInternal)
            {
                _scrollPagerGroup.SetBool("visible", false);
                _errorPlaceholder.SetActive(true);
            }
            else if (leagueStatus == LeagueStatus.waitingResults || leagueStatus == LeagueStatus.none)
            {
                _scrollPagerGroup.SetBool("visible", false);
                _waitingPlaceholder.SetActive(true);
            }
            else
            {
                _scrollPagerGroup.SetBool("visible", true);
                // The cups header is initialized even when groups is null.
                _cupsHeader.Initialize(this, groups, ShowRewardsInfoPopup);

                if (groups != null)
                {
                    bool hideOpponents = false;

                    // Hiding opponents needs four things: the player found in the groups, a
                    // current league config, the player's extra points under its minPoints, and
                    // the hideOpponentsInfoEnabled flag. Example: minPoints 10 with 4 points hides
                    // opponents when the flag is on.
                    LeagueUser me = FindMeInGroups(groups);

                    if (me != null && SingletonMonoBehaviour<GameConfig>.instance.currentLeagueConfig != null && me.extraPoints < SingletonMonoBehaviour<GameConfig>.instance.currentLeagueConfig.minPoints)
                    {
                        hideOpponents = true;
                    }
                        
                    InitializeGroups(groups, SingletonMonoBehaviour<GameConfig>.instance.hideOpponentsInfoEnabled && hideOpponents);
                }

                if (leagueTop != null)
                {
                    _leagueTop.Initialize(leagueTop);
                }

                // The footer reads the player's place from both lists, so it is only set up when
                // both arrived.
                if (groups != null && leagueTop != null)
                {
                    InitializeFooter(groups, leagueTop);
                }

                // Applies the current page's footer values now rather than waiting for a page
                // change.
                if (_scrollPager != null)
                {
                    UpdateFooter(_scrollPager.currentPage);
                }
            }

            // First-visit help runs for every status branch. It shows once, when the league id is
            // 1 and the preference is still 0, and then stores 1 so later visits skip it.
            if (ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.league != null &&
                ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.league.leagueId == 1 &&
                PlayerPrefs.GetInt(PlayerPrefsKeys.leagueScreenShown, 0) == 0)
            {
                ShowHelp();
                PlayerPrefs.SetInt(PlayerPrefsKeys.leagueScreenShown, 1);
            }

            // Refreshed on every Initialize as well as on the controller's leaguepass events.
            InitializeLeaguepassWidget();
        }

        /// <summary>
        /// Clears every placeholder so only the one chosen by the next Initialize is active. Both
        /// subscriptions here are undone in OnHide.
        /// </summary>
        protected override void OnShow()
        {
            _waitingPlaceholder.SetActive(false);
            _unavailablePlaceholder.SetActive(false);
            _errorPlaceholder.SetActive(false);
            _notEnoughKissesPlaceholder.SetActive(false);

            _scrollPagerGroup.SetBool("visible", !_firstShow);

            _firstShow = false;

            SingletonMonoBehaviour<MagicBoxesController>.instance.leaguepassInitialized += InitializeLeaguepassWidget;
            SingletonMonoBehaviour<MagicBoxesController>.instance.leaguepassDisabled += HideLeaguepassWidget;
        }

        protected override void OnHide()
        {
            SingletonMonoBehaviour<MagicBoxesController>.instance.leaguepassInitialized -= InitializeLeaguepassWidget;
            SingletonMonoBehaviour<MagicBoxesController>.instance.leaguepassDisabled -= HideLeaguepassWidget;
        }

        /// <summary>
        /// Opens the rules page built from the config template, with {userId} replaced by the
        /// player's id. Nothing opens while no profile is loaded.
        /// </summary>
        private void ShowHelp()
        {
            if (ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile != null)
            {
                SingletonMonoBehaviour<KissUI>.instance.ShowWebView(SingletonMonoBehaviour<GameConfig>.instance.leagueHelpRulesTemplate.Replace("{userId}", ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.userId.ToString()));
            }
        }

        /// <summary>
        /// Splits each subgroup into runs of consecutive users sharing the same going-up and
        /// staying flags. A new run also starts at every subgroup boundary and at each user with a
        /// place superprize. Example at level place 4 with P1 (up, superprize), P2 (up), P3 (not
        /// up, staying here) and P4 (not up, not staying): P1 opens run one carrying the
        /// superprize, and P2 joins it. P3 opens run two because the up flag changes, and P4 opens
        /// run three because staying changes.
        /// </summary>
        private List<GroupData> PreprocessGroupsSuperprize(List<LeagueSubgroup> groups)
        {
            List<GroupData> result = new List<GroupData>();
            LeagueSubgroup currentGroup = null;

            // isUp and isStaying hold the previous user's flags, while addNewGroup forces the next
            // user to open a run.
            bool isUp = false;
            bool isStaying = false;
            bool addNewGroup = true;
            foreach (LeagueSubgroup group in groups)
            {
                Prizes superprize = null;
                RangePrizes lootPrizes = null;
                if (group.isLootBoxEnabled)
                {
                    lootPrizes = group.lootPrizes;
                }

                foreach (LeagueUser user in group.list)
                {
                    superprize = group.prizesForPlace != null ? group.prizesForPlace.Find(x => x.place == user.placeId) : null;
                    if (superprize != null)
                    {
                        addNewGroup = true;
                    }

                    // A user is staying by their own flag, or, at level places 1 and 2, whenever
                    // they are not going up.
                    bool staying = user.isStayingHere || (group.levelPlaceId < 3 && !user.isGoingUp);

                    if (user.isGoingUp != isUp || staying != isStaying)
                    {
                        addNewGroup = true;
                    }

                    isUp = user.isGoingUp;
                    isStaying = staying;

                    if (addNewGroup)
                    {
                        // Each run gets a new subgroup with an empty place-prize list, keeping the
                        // source level, prizes and visibility.
                        currentGroup = new LeagueSubgroup(new List<Prizes>(), group.levelPlaceId, group.prizes, new List<LeagueUser>(), group.visible);
                        result.Add(new GroupData() { @group = currentGroup, superprize = superprize, lootPrizes = lootPrizes });

                        addNewGroup = false;
                    }

                    currentGroup.AddUser(user);
                }

                // Set here so no run spans two source subgroups.
                addNewGroup = true;

                // An empty subgroup at level place 1 still yields one empty run, carrying its
                // first place prize if any. Empty subgroups at other levels yield nothing.
                if (group.list.Count == 0 && group.levelPlaceId == 1)
                {
                    currentGroup = new LeagueSubgroup(new List<Prizes>(), group.levelPlaceId, group.prizes, new List<LeagueUser>(), group.visible);
                    superprize = (group.prizesForPlace != null && group.prizesForPlace.Count > 0) ? group.prizesForPlace[0] : null;

                    result.Add(new GroupData() { @group = currentGroup, superprize = superprize, lootPrizes = lootPrizes });
                }
            }

            return result;
        }

        /// <summary>
        /// Takes the first pooled widget, reactivates it and moves it to the end, so widgets follow
        /// run order. With the pool empty, a new widget is instantiated under the container, where
        /// it lands as the last child.
        /// </summary>
        private LeaguePlacesGroup GetNewGroup(List<LeaguePlacesGroup> groupsWidgets)
        {
            LeaguePlacesGroup result = null;

            if (groupsWidgets.Count > 0)
            {
                result = groupsWidgets[0];
                result.gameObject.SetActive(true);
                result.transform.SetAsLastSibling();
                groupsWidgets.RemoveAt(0);
            }
            else
            {
                result = Instantiate(_placesGroupPrefab.gameObject, _placesGroupsContainer).GetComponent<LeaguePlacesGroup>();
            }

            return result;
        }

        /// <summary>
        /// Deactivates every existing group widget. Those not reclaimed by GetNewGroup stay hidden,
        /// so leftovers from a longer earlier list disappear.
        /// </summary>
        private List<LeaguePlacesGroup> GetGroupWidgets()
        {
            List<LeaguePlacesGroup> groupWidgets = new List<LeaguePlacesGroup>();

            foreach (Transform child in _placesGroupsContainer)
            {
                LeaguePlacesGroup groupWidget = child.GetComponent<LeaguePlacesGroup>();
                if (groupWidget)
                {
                    groupWidgets.Add(groupWidget);

                    groupWidget.gameObject.SetActive(false);
                }
            }

            return groupWidgets;
        }

        /// <summary>
        /// Moved to the end of the container when shown, so it sits between runs placed before it
        /// and runs placed after. It reads currentLeagueConfig.minPoints unchecked; its only caller
        /// tests that the config is not null first.
        /// </summary>
        private void ShowEarnPointsSeparator(bool hideOpponents)
        {
            _placesGroupsSeparator.gameObject.SetActive(true);
            _placesGroupsSeparator.SetAsLastSibling();

            LayoutElement separatorLE = _placesGroupsSeparator.GetComponent<LayoutElement>();

            separatorLE.minHeight = hideOpponents ? hideOpponentSeparatorHeight : defaultSeparatorHeight;

            TextWithImages twi = _placesGroupsSeparator.GetComponentInChildren<TextWithImages>();
            if (twi != null)
            {
                LayoutElement twiLE = twi.GetComponent<LayoutElement>();
                // A disabled LayoutElement is ignored by layout groups, so the text's own size
                // settings stop applying.
                twiLE.enabled = false;

                if (hideOpponents)
                {
                    twi.ImagesOffset = new Vector2(0.0f, -3.0f);
                    twi.textWithImages = LocalizationData.instance.GetString("unity_earn_points_for_see", "Dial {amount}:heart: to enter the competition and see all the information about your rivals!")
                        .Replace("{amount}", SingletonMonoBehaviour<GameConfig>.instance.currentLeagueConfig.minPoints.ToString());

                }
                else
                {
                    twi.textWithImages = LocalizationData.instance.GetString("earn_n_points", "Earn {amount} points", SingletonMonoBehaviour<GameConfig>.instance.currentLeagueConfig.minPoints)
                        .Replace("{amount}", SingletonMonoBehaviour<GameConfig>.instance.currentLeagueConfig.minPoints.ToString());
                }
            }
            else
            {
                Debug.LogError("LeaguesScreenView: can't set separator's text - cant find component!", _placesGroupsSeparator.gameObject);
            }
        }

        /// <summary>
        /// Rebuilds the widget list from the preprocessed runs, reusing existing widgets. The
        /// separator starts hidden and is shown at most once during the loop.
        /// </summary>
        private void InitializeGroups(List<LeagueSubgroup> groups, bool hideOpponents)
        {
            List<LeaguePlacesGroup> groupWidgets = GetGroupWidgets();

            _placesGroupsSeparator.gameObject.SetActive(false);

            List<GroupData> processedGroups = PreprocessGroupsSuperprize(groups);

            bool pointsLowerThenRequired = false;

            foreach (GroupData item in processedGroups)
            {
                {
                    // The separator goes before the first run whose leading user is under
                    // minPoints. Example: with minPoints 10 and leading users at 25, 12, 8 and 3
                    // points, it lands between the second and third runs.
                    if (item.@group.list != null && item.@group.list.Count > 0 && !pointsLowerThenRequired && SingletonMonoBehaviour<GameConfig>.instance.currentLeagueConfig != null && item.@group.list[0].extraPoints < SingletonMonoBehaviour<GameConfig>.instance.currentLeagueConfig.minPoints)
                    {
                        pointsLowerThenRequired = true;
                        ShowEarnPointsSeparator(hideOpponents);
                    }

                    LeaguePlacesGroup widget = GetNewGroup(groupWidgets);

                    bool isStaying = false;
                    if (item.@group.list != null && item.@group.list.Count > 0)
                    {
                        // Staying is judged from the run's first user: staying here or at level
                        // places 1 and 2, and not going up.
                        isStaying = (item.@group.list[0].isStayingHere || item.@group.levelPlaceId < 3) && !item.@group.list[0].isGoingUp;
                    }

                    // With opponents hidden, runs outside level place 1 that have prizes are
                    // deactivated but still initialized below.
                    if (hideOpponents && item.group.levelPlaceId != 1 && !item.group.prizes.isEmpty)
                    {
                        widget.gameObject.SetActive(false);
                    }

                    // Staying runs get no cup. Otherwise, an empty run (the level-place-1 case
                    // from preprocessing) or a run led by a user going up gets Next, and any other
                    // gets Previous. Run lists from preprocessing are never null.
                    LeaguePlacesGroup.CupType cupType = LeaguePlacesGroup.CupType.Nothing;

                    if (!isStaying)
                    {
                        if (item.group.list.Count > 0)
                        {
                            if (item.@group.list != null && item.@group.list.Count > 0 && item.@group.list[0].isGoingUp)
                            {
                                cupType = LeaguePlacesGroup.CupType.Next;
                            }
                            else
                            {
                                cupType = LeaguePlacesGroup.CupType.Previous;
                            }
                        }
                        else
                        {
                            cupType = LeaguePlacesGroup.CupType.Next;
                        }
                    }

                    // The widget shows the subgroup prizes combined with the run's superprize, and
                    // it keeps the subgroup's effects after a type check.
                    Prizes placePrizes = new Prizes(item.group.prizes, item.superprize);
                    placePrizes.effects = item.group.prizes.effects;

                    if (placePrizes.effects != null)
                    {
                        placePrizes.effects.CheckTypes();
                    }

                    widget.Initialize(item.@group, item.@group.prizes.isEmpty, placePrizes, cupType, this, _hint, hideOpponents);
                }
            }
        }

        /// <summary>
        /// Returns the first entry whose profile id matches the player's, or null. It reads the
        /// player's profile without a check, so it expects a loaded profile whenever a group has
        /// users.
        /// </summary>
        private LeagueUser FindMeInGroups(List<LeagueSubgroup> groups)
        {
            LeagueUser user = null;

            foreach (LeagueSubgroup group in groups)
            {
                if (group.list != null)
                {
                    foreach (LeagueUser item in group.list)
                    {
                        if (item.profile.userId == ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.userId)
                        {
                            user = item;
                            return user;
                        }
                    }
                }
            }

            return user;
        }

        /// <summary>
        /// The footer is hidden without a profile. If the player is missing from the groups, it
        /// logs and returns without touching any footer values.
        /// </summary>
        private void InitializeFooter(List<LeagueSubgroup> groups, List<LeagueUser> top)
        {
            _footerPlayerSlot.gameObject.SetActive(ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile != null);
            if (ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile == null)
            {
                return;
            }

            LeagueUser user = null;

            foreach (LeagueSubgroup group in groups)
            {
                if (group.list != null)
                {
                    foreach (LeagueUser item in group.list)
                    {
                        if (item.profile.userId == ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.userId)
                        {
                            user = item;
                            break;
                        }
                    }
                }

                if (user != null) break;
            }

            if (user == null)
            {
                Debug.LogError("Can't find user in league");
                return;
            }

            LeagueUser topUser = top.Find(x => x.profile.userId == ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.userId);

            // When the player is absent from the top, the top pair keeps its earlier values, which
            // are 0 on the first fill.
            if (topUser == null)
            {
                Debug.LogError("Can't find user in top");
            }
            else
            {
                _footerPlaceTop = topUser.placeId;
                _footerPointsTop = topUser.extraPoints;
            }

            _footerPointsLeague = user.extraPoints;
            // Example: with minPoints 10, 7 points gives place -1 and 12 points gives the real
            // place id; a missing config also gives -1.
            _footerPlaceLeague = SingletonMonoBehaviour<GameConfig>.instance.currentLeagueConfig != null && _footerPointsLeague >= SingletonMonoBehaviour<GameConfig>.instance.currentLeagueConfig.minPoints ? user.placeId : -1;

            // The slot starts with the raw place; UpdateFooter then overwrites it with the current
            // page's pair.
            _footerPlayerSlot.Initialize(user.profile, user.placeId, user.extraPoints, user.stars);
            _scrollPager.onPageChanged += UpdateFooter;
        }

        private void UpdateFooter(int pageIdx)
        {
            // Page 0 uses the league place and points; any other page uses the top ones.
            _footerPlayerSlot.SetPointsAndPlace(pageIdx == 0 ? _footerPlaceLeague : _footerPlaceTop, pageIdx == 0 ? _footerPointsLeague : _footerPointsTop);
        }

        private void ShowPrizeDetailsPanel(int levelPlaceId, RangePrizes lootPrizes, Button button, ShortProfile profile)
        {
            // Opens the loot prizes dialog with the level, prizes, source button and profile
            // bundled together.
            SingletonMonoBehaviour<UIManager>.instance.ShowDialog<LootPrizesDialog>(new LootDataForPopup(levelPlaceId, lootPrizes, button, profile));
        }

        private void InitializeLeaguepassWidget()
        {
            // Shows the widget while the controller reports leaguepass as available, and hides it
            // otherwise. A missing widget reference is tolerated.
            if (SingletonMonoBehaviour<MagicBoxesController>.instance.isLeaguepassAvailable)
            {
                if (_leaguepassWidget != null)
                {
                    _leaguepassWidget.gameObject.SetActive(true);
                }
            }
            else
            {
                HideLeaguepassWidget();
            }
        }

        private void HideLeaguepassWidget()
        {
            if (_leaguepassWidget != null)
            {
                _leaguepassWidget.gameObject.SetActive(false);
            }
        }
    }
}
