/*
 * Opens an anchored popup whose localized text is picked by the user's star count, with {amount}
 * replaced by that same count.
 */
using UnityEngine;
using Kiss.Utils;
using System;

namespace Kiss.UI.Leagues
{
    public class LeagueUserStarsInfoPopup : PopupWithArrow
    {

        [SerializeField]
        TextWithImages _text;

        public void Show(int stars, Rect rect)
        {
            _text.textWithImages = LocalizationData.instance.GetString("league_star_user_info" + stars.ToString(), "user got {amount} :leaguestar:").Replace("{amount}", stars.ToString());
            Show(rect);
        }
    }
}
