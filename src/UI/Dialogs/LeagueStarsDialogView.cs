/*
 * Shows the player's daily place in a league group. It sets the place caption, the star images and
 * the description from the player's index in the list, builds one row per group member, and then
 * scrolls the list toward the player. Pressing the claim button marks the stars as seen through
 * the model and closes the dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Kiss.Leagues;
using Kiss.Stats;
using Kiss.Utils;
using Mellemex.Utils;

namespace Kiss.UI.Dialogs
{
    public class LeagueStarsDialogView : AnimatedAppearDialogView<LeagueStarsDialog> 
    {
        [SerializeField] private Text _placeCaption = null;
        [SerializeField] private ImageEx _firstStar = null;
        [SerializeField] private ImageEx _secondStar = null;
        [SerializeField] private ImageEx _thirdStar = null;
        [SerializeField] private TextWithImages _placeDescription = null;
        [SerializeField] private RectTransform _playersList = null;
        [SerializeField] private ScrollRect _playersScroll = null;
        [SerializeField] private LeaguePlayerSlot _playerSlotPrefab = null;
        [SerializeField] private PopupWithArrow _helpPopup = null;
        [SerializeField] private RectTransform _helpIcon = null;

        public void Initialize(System.Collections.Generic.List<GroupProfile> group)
        {
            // The player's index is their zero-based place; it is -1 without a profile or when the
            // player isn't in the group, and then the caption and stars are left unchanged.
            var playerIndex = PlayerStats.readOnly.profile != null ? group.FindIndex(x => x.profile.userId == PlayerStats.readOnly.profile.userId) : -1;
            if (playerIndex >= 0)
            {
                var profile = group[playerIndex];
                _placeCaption.text = LocalizationData.instance.GetString("league_stars_day_place_caption", "For <b><color=#f22c4cff>{number} place</color></b> you get")
                    .Replace("{number}", (playerIndex + 1).ToString());
                // First place shows all three stars, second shows two, third shows one, and lower
                // places show none.
                _firstStar.enabled = playerIndex < 3;
                _secondStar.enabled = playerIndex < 2;
                _thirdStar.enabled = playerIndex < 1;
                if (playerIndex == 0)
                {
                    _placeDescription.textWithImages = LocalizationData.instance.GetString("league_stars_day_first_place_description", "First");
                }
                else if (playerIndex == 1)
                {
                    _placeDescription.textWithImages = LocalizationData.instance.GetString("league_stars_day_second_place_description", "Second");
                }
                else if (playerIndex == 2)
                {
                    _placeDescription.textWithImages = LocalizationData.instance.GetString("league_stars_day_third_place_description", "Third");
                }
                else
                {
                    _placeDescription.textWithImages = LocalizationData.instance.GetString("league_stars_day_non_prize_place_description", "None");
                }
            }

            var index = 1;
            foreach (var invite in group)
            {
                var go = Instantiate(_playerSlotPrefab.gameObject, _playersList);
                var slot = go.GetComponent<LeaguePlayerSlot>();
                slot.Initialize(invite.profile, index, invite.points, invite.stars);
                index += 1;
            }

            // Rows are treated as 68 units tall, and the scroll target sits two rows above the
            // player. For example, index 10 gives 68 × 8 = 544; index 1 or a missing player (-1)
            // gives a negative value, which is clamped to 0. The upper clamp is the full height of
            // the list.
            var topHeight = 68f * group.Count;
            var playerScrollY = 68f * (playerIndex - 2);
            if (playerScrollY > topHeight)
            {
                playerScrollY = topHeight;
            }
            if (playerScrollY < 0)
            {
                playerScrollY = 0;
            }
            // The scroll position is applied through a 0.2 s delayed call instead of immediately,
            // keeping the content's horizontal position.
            CoroutinesHost.DelayedInvoke(0.2f,
                () => { _playersScroll.content.anchoredPosition = new Vector2(_playersScroll.content.anchoredPosition.x, playerScrollY); });
        }

        public void OnGetStartsPressed()
        {
            // The seen request goes out without waiting for a reply, and the dialog closes at
            // once.
            _model.GetRewards();
            Hide();
        }

        public void OnHelpPressed()
        {
            UIManager.instance.ShowDialog<StarsHelpDialog>();
        }
    }
}
