/*
 * Shows one clan member as a name label and an avatar, and reports clicks with the avatar's
 * transform and the member's profile. The avatar stays reset instead of loading the photo when the
 * player's black list contains this user.
 */
using System;
using Kiss.Player;
using Kiss.Stats;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.UI;
using Mellemex.Utils;
using Mellemex.Utils.UI;

namespace Kiss.UI.Clans
{
    public class ClanParticipaterVerticalView : ValidateMonoBehaviour
    {
        [Header ("Controls")]
        [SerializeField] private Button _playerButton;

        [SerializeField] private PlayerAvatar _avatar;
        [SerializeField] private TextWithImages _name;

        [Header ("Options")]
        [SerializeField]private int _maxCharInName = 10;

        public Action<Transform, Profile> onButtonClick;
        private Profile _user;

        public void Initialize(Profile user)
        {
            _user = user;
            int age = user.age;
            // Age is appended only when positive: age 25 adds ", 25", age 0 adds nothing, and the
            // joined text is then shortened with _maxCharInName.
            _name.textWithImages = (user.firstName + (age > 0 ? ", " + age.ToString() : string.Empty)).GetShortString(_maxCharInName);
            var blackList = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.blackList;
            // A missing black list is treated as listing no one, so the photo is loaded.
            if (blackList != null && blackList.IsPlayerInBlackList(user.userId))
                _avatar.Reset();
            else
                _avatar.LoadAvatar(user.photo);
            _playerButton.onClick.RemoveAllListeners();
            // The avatar transform, not the button, is passed so listeners can anchor to the
            // picture.
            _playerButton.onClick.AddListener(() => onButtonClick(_avatar.transform, _user));
        }
    }
}
