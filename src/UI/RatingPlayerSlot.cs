/*
 * One row of a player rating list. It holds the place number with an optional medal, the avatar,
 * the name with icons and clan emblem, the points, a highlight for the local player and an
 * optional loot box button. Both public Initialize overloads share a private one for the row
 * itself and differ only in the loot box: the short one always hides it, while the long one shows
 * gold, silver or bronze for place ids 1 to 3 when prizes are given. Pressing the row opens the
 * profile behind the loading screen, and pressing the loot box hands the stored values to the
 * caller's callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Kiss.Leagues.Lootbox;
using Kiss.Player;
using Kiss.Stats;
using Kiss.Statistics;
using Kiss.UI.Common;
using Kiss.UI.PlayerProfile;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI
{
    /// <summary>
    /// Слот игрока в списке
    /// </summary>
    public class RatingPlayerSlot : ValidateMonoBehaviour
    {
        [SerializeField]
        private ImageEx             _firstPlaceIcon = null;
        [SerializeField]
        private Text                _placeCaption = null;
        [SerializeField]
        private PlayerAvatar        _avatar = null;
        [SerializeField]
        private TextWithImages      _nameCaption = null;
        [SerializeField]
        private Text                _pointsCaption = null;
        [SerializeField]
        private ImageEx             _select = null;
        [SerializeField]
        private Button              _lootBoxButton = null;
        /// <summary>
        /// Expected to hold the gold, silver and bronze sprites at indices 0, 1 and 2, which the
        /// LootBox properties read.
        /// </summary>
        [SerializeField]
        private SpriteRef[]         _lootBoxButtonSprites = null;
        [SerializeField]
        private Color               _firstPlaceColor = Color.white;
        [SerializeField]
        private Color               _notFirstPlaceColor = Color.black;

        private RangePrizes                                                                           _lootPrizes;
        private Action<int, RangePrizes, Button, ShortProfile>                                        _onLootBoxPressed;
        private int                                                                                   _levelPlaceId;

        private ShortProfile _user;

        public Sprite LootBoxGold
        {
            get
            {
                return _lootBoxButtonSprites[0].sprite;
            }
        }

        public Sprite LootBoxSilver
        {
            get
            {
                return _lootBoxButtonSprites[1].sprite;
            }
        }

       public Sprite LootBoxBronze
        {
            get
            {
                return _lootBoxButtonSprites[2].sprite;
            }
        }

        public void Initialize(ShortProfile user, int place, int points, bool hiddenPlace, bool medal)
        {
            Initialize(user, place, hiddenPlace, medal);
            SetPoints(points, place);

            // Clearing the prizes keeps OnLootBoxPressed inert for a reused row, even though an
            // older callback is still stored.
            _lootPrizes = null;
            SetLootBoxButtonView(-1);
        }

        public void Initialize(int levelPlaceId, ShortProfile user, int place, int points, bool hiddenPlace,
            bool medal, RangePrizes lootPrizes, Action<int, RangePrizes, Button, ShortProfile> onLootBoxPressed)
        {
            Initialize(user, place, hiddenPlace, medal);
            SetPoints(points, place);
            _levelPlaceId = levelPlaceId;
            _lootPrizes = lootPrizes;
            _onLootBoxPressed = onLootBoxPressed;
            if (_lootPrizes != null)
            {
                // Only place ids 1, 2 and 3 show a button; any other id hides it even when prizes
                // exist.
                SetLootBoxButtonView(levelPlaceId);
            }
            else
            {
                SetLootBoxButtonView(-1);
            }
        }

        private void Initialize(ShortProfile user, int place, bool hiddenPlace, bool medal)
        {
            _user = user;
            if (_firstPlaceIcon != null)
            {
                // The medal icon needs both a medal and a visible place; the place color depends
                // on the medal alone and is set only when the medal icon exists.
                _firstPlaceIcon.gameObject.SetActive(medal && hiddenPlace == false);
                _placeCaption.color = medal ? _firstPlaceColor : _notFirstPlaceColor;
            }
            _placeCaption.text = place + ".";
            _placeCaption.gameObject.SetActive(hiddenPlace == false);

            // Blacklisted players get a reset avatar instead of their photo, and when no blacklist
            // is loaded every photo is loaded.
            if (PlayerStats.readOnly.blackList != null && PlayerStats.readOnly.blackList.IsPlayerInBlackList(user.userId))
            {
                _avatar.Reset();
            }
            else
            {
                _avatar.LoadAvatar(user.photo);
            }

            _nameCaption.textWithImages =
                user.GetNameWithIconsAndClanEmblem(IconSize.Small);

            if (_select != null)
            {
                // Highlights the row when it belongs to the local player's profile.
                _select.gameObject.SetActive((PlayerStats.readOnly.profile != null) && (user.userId == PlayerStats.readOnly.profile.userId));
            }
        }

        private void SetLootBoxButtonView(int LootBoxCa)
        {
            if (_lootBoxButton != null)
            {
                switch (LootBoxCa)
                {
                    case 1:
                        _lootBoxButton.image.sprite = LootBoxGold;
                        _lootBoxButton.gameObject.SetActive(true);
                        break;
                    case 2:
                        _lootBoxButton.image.sprite = LootBoxSilver;
                        _lootBoxButton.gameObject.SetActive(true);
                        break;
                    case 3:
                        _lootBoxButton.image.sprite = LootBoxBronze;
                        _lootBoxButton.gameObject.SetActive(true);
                        break;
                    case -1:
                    case 0:
                    default:
                        _lootBoxButton.gameObject.SetActive(false);
                        break;

                }
            }
        }

        /// <summary>
        /// Sets the name again at the end of the frame, and the caller has to start it as a
        /// coroutine.
        /// </summary>
        public IEnumerator InitializeNameCaptionWithDelay(ShortProfile user)
        {
            yield return new WaitForEndOfFrame();

            _nameCaption.textWithImages =
                user.GetNameWithIconsAndClanEmblem(IconSize.Small);
        }

        /// <summary>
        /// Also rewrites the place caption, so a row can be updated with new points and place
        /// without a full Initialize.
        /// </summary>
        public void SetPoints(int points, int place)
        {
            _placeCaption.text = place + ".";
            _pointsCaption.text = points.ToString();
        }

        public void OnPressed()
        {
            Statistic.Send(LogKeys.profileOpen, string.Empty, "fromLeague");

            // Opening the profile is wrapped in a task and handed to LoadingScreen.Show, which
            // starts the task only after its appearTime delay and hides itself when the task
            // finishes.
            var task = new FunctionalTaskWithParameter<object>(
                SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<ProfileScreen>,_user.readOnly);

            SingletonMonoBehaviour<LoadingScreen>.instance.Show(task);
        }

        public void OnLootBoxPressed()
        {
            // The callback receives the same four values, in the same order, that
            // LootDataForPopup's constructor takes.
            if (_lootPrizes != null && _onLootBoxPressed != null && _user != null)
            {
                _onLootBoxPressed(_levelPlaceId, _lootPrizes, _lootBoxButton, _user);
            }
        }
    }
}
