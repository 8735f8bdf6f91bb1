/*
 * Shows one player's row in a league table (place, medal, points, avatar, name, super VIP badge
 * and stars) or a masked row when other users are hidden. Initialize calls Clear first, since a
 * slot can be filled again. It then either switches to InitializeHide or fills the normal fields
 * through SetPointsAndPlace, which ends in CheckPaperLeague so that its choices win. isMe decides
 * the highlight, the selection frame, row reordering and whether presses respond.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Kiss.Player;
using Kiss.Utils;
using Mellemex.Utils;
using Kiss.Stats;
using Kiss.Config;
using Kiss.Statistics;
using Kiss.Leagues;

namespace Kiss.UI
{

    public class LeaguePlayerSlot : ValidateMonoBehaviour
    {

        [SerializeField] GameObject         _place;
        [SerializeField] ImageEx            _firstPlaceIcon;
        [SerializeField] ImageEx            _secondPlaceIcon;
        [SerializeField] ImageEx            _thirdPlaceIcon;
        [SerializeField] Text               _placeCaption;
        [SerializeField] Text               _pointsCaption;
        [SerializeField] PlayerAvatar       _avatar;
        [SerializeField] TextWithImages     _nameCaption;
        [SerializeField] ImageEx            _select;
        [SerializeField] ImageEx[]          _stars;
        [SerializeField] RectTransform      _allStars;
        [SerializeField] Color              _myPlaceColor;
        [SerializeField] Color              _prizePlaceColor;
        [SerializeField] Color              _regularPlaceColor;
        [SerializeField] GameObject         _pointsPanel;
        [SerializeField] ImageEx            _hideUserAvatar;
        [SerializeField] ImageEx            _hideHeartIcon;
        [SerializeField] Color              _hideTextColor;
        [SerializeField] Color              _defaultTextColor;
        [SerializeField] GameObject         _sVipIcon;

        bool                _hideUsers;

        ShortProfile        _user;
        int                 _starsAmount;

        /// <summary>
        /// Receives the star count and the stars container's screen rect; when null, OnStarsPressed
        /// does nothing.
        /// </summary>
        Action<int, Rect>   _onStarsPressed;

        public void Initialize(ShortProfile user, int place, int points, int stars,
            Action<int, Rect> onStarsPressed = null, bool hideUsers = false)
        {
            // Restores the parts that InitializeHide turns off, so a slot that was shown masked
            // before is drawn normally.
            Clear();

            _user = user;
            _starsAmount = stars;
            _hideUsers = hideUsers;

            // Other players in hidden mode get only the masked layout; the early return skips
            // avatar, name and stars.
            if (hideUsers && !isMe)
            {
                InitializeHide();
                return;
            }

            // In hidden mode the local player's row moves to the top unless it is in first place.
            // For example, at sibling index 4 the row at index 3 is moved to index 0, then this
            // row goes to index 0, which pushes that row to index 1.
            if (hideUsers && isMe && place != 1)
            {
                int currentIndex = gameObject.transform.GetSiblingIndex();
                Transform parentTo = currentIndex > 0 ? gameObject.transform.parent.GetChild(currentIndex - 1) : null;

                if (parentTo != null)
                {
                    parentTo.gameObject.transform.SetAsFirstSibling();                    
                }
                gameObject.transform.SetAsFirstSibling();
            }
            
            _onStarsPressed = onStarsPressed;

            SetPointsAndPlace(place, points);

            _avatar.LoadAvatar(user.photo);
            _nameCaption.textWithImages = user.GetNameWithIcons();

            _sVipIcon.SetActive(GameConfig.instance.superVipEnabled && user.isSuperVip && !hideUsers);

            _select.gameObject.SetActive(isMe);
            // Turns on the first stars images, so stars 2 with five images activates indices 0 and
            // 1; all stay off when league stars are disabled in config.
            for (int i = 0; i < _stars.Length; i++)
                _stars[i].gameObject.SetActive(i < stars && GameConfig.instance.leagueStarsEnabled);

            _allStars.gameObject.SetActive(stars > 0 && GameConfig.instance.leagueStarsEnabled);
        }

        /// <summary>
        /// Can also be called alone to refresh a row. Places 1 to 3 show their medal, and the
        /// number caption shows only for a place above zero.
        /// </summary>
        public void SetPointsAndPlace(int place, int points)
        {
            _firstPlaceIcon.gameObject.SetActive(place == 1);
            _secondPlaceIcon.gameObject.SetActive(place == 2);
            _thirdPlaceIcon.gameObject.SetActive(place == 3);

            if (place > 0)
            {
                _place.SetActive(true);
                _placeCaption.text = place.ToString();
            }
            else
            {
                _place.SetActive(false);
            }

            _pointsCaption.text = points.ToString();
            // Any place up to 3 takes the prize colour before the own-row colour is checked, so a
            // top-three local player gets the prize colour.
            if (place <= 3)
                _placeCaption.color = _prizePlaceColor;
            else if (isMe)
                _placeCaption.color = _myPlaceColor;
            else
                _placeCaption.color = _regularPlaceColor;

            // Runs last so its icon and colour choice overrides the ones set above.
            CheckPaperLeague(points);
        }

        /// <summary>
        /// Logs a profile-open event, then shows this user's profile screen behind the loading
        /// screen while it loads asynchronously.
        /// </summary>
        public void OnPressed()
        {
            if (_hideUsers && !isMe)
                return;

            Statistic.Send(LogKeys.profileOpen, string.Empty, "fromLeagueStars");

            var task = new Mellemex.Utils.FunctionalTaskWithParameter<object>(UIManager.instance.ShowScreenAsync<PlayerProfile.ProfileScreen>, _user.readOnly);
            LoadingScreen.instance.Show(task, showProgress: false);
        }

        public void OnStarsPressed()
        {
            if (_onStarsPressed != null)
            {
                _onStarsPressed(_starsAmount, _allStars.GetScreenRect());
            }
        }

        /// <summary>
        /// Drops place, medals, stars, points and avatar, and shows a localized hidden-name text in
        /// the hide colour with placeholder avatar and heart icons.
        /// </summary>
        void InitializeHide()
        {
            HidePlacesAndStars();
            _select.gameObject.SetActive(isMe);
            _pointsPanel.gameObject.SetActive(false);
            _avatar.rawImage.gameObject.SetActive(false);
            _nameCaption.textWithImages = LocalizationData.instance.GetString("unity_hide_name", "Name is hidden");
            _nameCaption.color = _hideTextColor;

            _hideUserAvatar.gameObject.SetActive(true);
            _hideHeartIcon.gameObject.SetActive(true);
        }

        void HidePlacesAndStars()
        {
            _firstPlaceIcon.gameObject.SetActive(false);
            _secondPlaceIcon.gameObject.SetActive(false);
            _thirdPlaceIcon.gameObject.SetActive(false);
            _place.SetActive(false);
            _allStars.gameObject.SetActive(false);
        }

        void Clear()
        {
            _place.SetActive(true);
            _allStars.gameObject.SetActive(true);
            _pointsPanel.gameObject.SetActive(true);
            _avatar.rawImage.gameObject.SetActive(true);
            _nameCaption.color = _defaultTextColor;

            _hideUserAvatar.gameObject.SetActive(false);
            _hideHeartIcon.gameObject.SetActive(false);
        }

        /// <summary>
        /// Applies only while the local player's own league has id 1 and a current league config
        /// exists. In that case the place medals are dropped and only minPoints matters: with
        /// minPoints 50, a row with 60 points gets the prize colour and the first-place icon
        /// whatever its place.
        /// </summary>
        void CheckPaperLeague(int points)
        {
            var currentLeague = PlayerStats.readOnly.league;
            var currentLeagueConfig = GameConfig.instance.currentLeagueConfig;
            if (currentLeague.leagueId != 1 || currentLeagueConfig == null)
                return;

            _firstPlaceIcon.gameObject.SetActive(false);
            _secondPlaceIcon.gameObject.SetActive(false);
            _thirdPlaceIcon.gameObject.SetActive(false);

            if (points >= currentLeagueConfig.minPoints)
            {
                _placeCaption.color = _prizePlaceColor;
                _firstPlaceIcon.gameObject.SetActive(true);
            }
            else
            {
                _placeCaption.color = isMe ? _myPlaceColor : _regularPlaceColor;
            }
        }

        /// <summary>
        /// False when either the local profile or this row's user is null; otherwise compares user
        /// ids.
        /// </summary>
        bool isMe
        {
            get { return PlayerStats.readOnly.profile != null && _user != null && _user.userId == PlayerStats.readOnly.profile.userId; }
        }
    }
}
