/*
 * Records when the coins bonus sale promo was shown, so that canShowByDelay allows it again only
 * after 12 hours, except in debug builds. OnShow stamps the current time, then loads the
 * background for the current resolution. It hands the background to the view before the base show
 * runs.
 */
using System;
using System.Collections;
using Kiss.Config;
using Kiss.Utils;
using UnityEngine;
using Mellemex.Utils;

namespace Kiss.UI.Dialogs
{
    [DialogResource("CoinsBonusSalePromoDlg", typeof(CoinsBonusSalePromoDialogView))]
    public class CoinsBonusSalePromoDialog : ADialogWithStatistics<CoinsBonusSalePromoDialogView>
    {
        private RemoteTexture.Reference _backRef;

        public static bool canShowByDelay
        {
            get
            {
                if (Debug.isDebugBuild) return true;
                DateTime date;
                if(PlayerPrefs.HasKey(PlayerPrefsKeys.coinsBonusSalePromoShownDate) && DateTime.TryParse(PlayerPrefs.GetString(PlayerPrefsKeys.coinsBonusSalePromoShownDate), out date))
                {
                    // E.g. if the promo was shown at 08:00, it is allowed again from 20:00; a
                    // missing or unparsable stamp allows it at once.
                    return (DateTime.Now - date).TotalHours >= 12;
                }
                return true;
            }
        }

        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            // Stored in the current culture's format, which TryParse reads back.
            PlayerPrefs.SetString(PlayerPrefsKeys.coinsBonusSalePromoShownDate, DateTime.Now.ToString());
            // The {resolution} placeholder is replaced by the current resolution name.
            _backRef = RemoteTexture.GetTexture(GameConfig.instance.coinsBonusSale.promo.backgroundUrlTemplate.Replace("{resolution}", Kiss.Utils.Resolution.currentName));
            yield return _backRef;
            _view.SetBackTexture(_backRef);
            yield return base.OnShow(state, parameter);
        }

        public override void OnHide()
        {
            // Drops the texture reference on hide.
            _backRef = null;
        }
    }
}
