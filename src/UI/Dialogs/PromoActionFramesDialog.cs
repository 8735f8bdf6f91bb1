/*
 * Decides whether the action-frames promo should appear, and presents it. needToShowPromo has side
 * effects: it marks used show slots in a PlayerPrefs bit mask and caches the league expiration
 * time on each read that passes the config check, so one read can change the answer of the next.
 * The view either closes itself or hides and opens the how-to-get dialog.
 */
using System;
using System.Collections;
using Kiss.Config;
using Kiss.Player;
using Kiss.Stats;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
    [DialogResource("PromoActionFramesDlg", typeof(PromoActionFramesDialogView))]
    public class PromoActionFramesDialog : ADialog<PromoActionFramesDialogView>
    {
        /// <summary>
        /// Bit 0x1 is the first-ever show; 0x2 and 0x4 allow two more, each only in a first session
        /// of a league, and a single read sets at most one bit. Example: mask 1 with a new league
        /// gives true and mask 3, a later new league gives true and mask 7, and from then on the
        /// getter returns false.
        /// </summary>
        public static bool needToShowPromo
        {
            get
            {
                // Returns before touching PlayerPrefs, so while action items are off neither the
                // mask nor the cached expiry changes.
                if(!SingletonMonoBehaviour<GameConfig>.instance.actionItemsEnabled) return false;

                bool isNeedToShow = false;

                var bitMask = PlayerPrefs.GetInt(PlayerPrefsKeys.actionFramesPromoShows);
                bool isFirstLeagueSession = IsLeagueFirstSession();

                if((bitMask & 0x1) == 0)
                {
                    isNeedToShow = true;
                    bitMask = bitMask | 0x1;
                }
                else if((bitMask & 0x2) == 0 && isFirstLeagueSession)
                {
                    isNeedToShow = true;
                    bitMask = bitMask | 0x2;
                }
                else if((bitMask & 0x4) == 0 && isFirstLeagueSession)
                {
                    isNeedToShow = true;
                    bitMask = bitMask | 0x4;
                }

                if(isNeedToShow)
                {
                    PlayerPrefs.SetInt(PlayerPrefsKeys.actionFramesPromoShows, bitMask);
                }
                // Runs whether or not the promo shows, so the next IsLeagueFirstSession compares
                // against the expiry computed during this read.
                CacheExpirationTimeInfo();

                return isNeedToShow;
            }
        }

        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            yield return state.SafeContinue(base.OnShow(state, parameter));
        }

        public void HowToGet()
        {
            SingletonMonoBehaviour<KissUI>.instance.OpenHowToGetActionFramesDialog();
        }
        
        /// <summary>
        /// A stored expiry that is missing or cannot be parsed becomes DateTime.MinValue and so
        /// counts as a new session. The expected expiry is now plus league.expire seconds; if it
        /// lies within half a day of the stored one, the league is taken to be the same and this
        /// returns false. Example: a computed expiry 2 hours off the stored one is not a first
        /// session, while 20 hours off is.
        /// </summary>
        private static bool IsLeagueFirstSession()
        {
            var rawLeagueExpirationTime = PlayerPrefs.GetString(PlayerPrefsKeys.leagueExpirationTime);
            var aDayAhead = new TimeSpan(1, 0, 0, 0).Ticks;
            DateTime lastExpirationTime;
            if(string.IsNullOrEmpty(rawLeagueExpirationTime) || !DateTime.TryParse(rawLeagueExpirationTime, out lastExpirationTime))
                lastExpirationTime = DateTime.MinValue;
            var newExpirationTime = DateTime.UtcNow.AddSeconds(ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.league.expire);

            if(Math.Abs(lastExpirationTime.Ticks - newExpirationTime.Ticks) < aDayAhead * 0.5f) return false;

            return true;
        }

        private static void CacheExpirationTimeInfo()
        {
            var expirationTime = DateTime.UtcNow.AddSeconds(ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.league.expire);
            // Written with the default DateTime.ToString format, which DateTime.TryParse in
            // IsLeagueFirstSession reads back.
            PlayerPrefs.SetString(PlayerPrefsKeys.leagueExpirationTime, expirationTime.ToString());
        }
    }

    public class PromoActionFramesDialogView : AnimatedAppearDialogView<PromoActionFramesDialog>
    {
        public void Close()
        {
            Hide();
        }

        public void ShowHowToGetDialog()
        {
            Hide();
            SingletonMonoBehaviour<KissUI>.instance.OpenHowToGetActionFramesDialog();
        }
    }
}
