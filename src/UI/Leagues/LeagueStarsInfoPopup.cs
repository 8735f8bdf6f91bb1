/*
 * Opens an anchored popup whose localized text is picked by star count, with {amount} replaced by
 * the star price.
 */
using UnityEngine;
using Kiss.Utils;
using System;

namespace Kiss.UI.Leagues
{
    public class LeagueStarsInfoPopup : PopupWithArrow
    {

        [SerializeField]
        TextWithImages _text;

        public void Show(int stars, int starPrice, Rect rect)
        {
            _text.textWithImages = LocalizationData.instance.GetString("league_stars_stars_info" + stars.ToString(), "You get some stars").Replace("{amount}", starPrice.ToString());
            Show(rect);
        }
    }
}
