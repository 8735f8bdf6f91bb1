/*
 * Fills one player row: a truncated first name plus age, and an avatar that stays blank for
 * blacklisted users. Clicking the row calls onButtonClick with that user and then the optional
 * hide-menu callback.
 */
using System;
using Kiss.Player;
using Kiss.Stats;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Room {
    public class JoinFriendElementWidget : ValidateMonoBehaviour {
        [Header("Controls")]
        [SerializeField] private Button _playerButton;

        [SerializeField] private PlayerAvatar _avatar;
        [SerializeField] private TextWithImages _name;

        public Action<ShortProfile> onButtonClick;
        public Action onButtonClickHideMenu;

        [Header("Options")]
        [SerializeField] private int _maxCharInName = 10;

        public void Initialize(ShortProfile user) {
            var age = user.age;

            var сutAge = string.Empty;

            // An age of zero or less is omitted along with its separator.
            if (age > 0) {
                сutAge = ", " + age;
                // Keeps room for the age suffix, so a limit of 10 becomes 6. The field itself is
                // lowered, so each later call with an age lowers it again.
                _maxCharInName -= 4;
            }

            _name.textWithImages = user.firstName.GetShortString(_maxCharInName) + сutAge;

            if (ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.blackList != null
                && ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.blackList.IsPlayerInBlackList(user.userId)) {
                _avatar.Reset();
            } else {
                _avatar.LoadAvatar(user.photo);
            }

            // Drops the handler from a previous Initialize so one click does not fire twice.
            _playerButton.onClick.RemoveAllListeners();

            // Both callbacks are read at click time, so they can be assigned after Initialize.
            // onButtonClick has no null check and must be set before any click.
            _playerButton.onClick.AddListener(() => {
                onButtonClick(user);

                if (onButtonClickHideMenu != null) {
                    onButtonClickHideMenu();
                }
            });
        }
    }
}
