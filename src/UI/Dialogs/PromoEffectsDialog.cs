/*
 * Decides whether the effects promo should appear and fills it with three sample effect cards.
 * needToShowPromo tracks up to three shows in a PlayerPrefs bit mask and caches the league
 * expiration time on each read that passes the config check, so a read changes the state the next
 * read sees. After the base OnShow finishes, the model builds one effect item per effect type,
 * looks up a league config for each, and the view instantiates one card per item.
 */
using System;
using System.Collections;
using Kiss.Config;
using Kiss.Effects;
using Kiss.Leagues;
using Kiss.Player;
using Kiss.Stats;
using Kiss.UI.Inventory;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Kiss.UI.Dialogs
{
    [DialogResource("PromoEffectsDlg", typeof(PromoEffectsDialogView))]
    public class PromoEffectsDialog : ADialog<PromoEffectsDialogView>
    {
        /// <summary>
        /// Bit 0x1 is the first-ever show; 0x2 and 0x4 allow two more, each only during a first
        /// session of a league, and a single read sets at most one bit. Example: mask 0 gives true
        /// and mask 1; with the same league the next read gives false and leaves the mask at 1.
        /// </summary>
        public static bool needToShowPromo
        {
            get
            {
                // Returns before touching PlayerPrefs, so while effects are off neither the mask
                // nor the cached expiry changes.
                if(!SingletonMonoBehaviour<GameConfig>.instance.effectsEnabled) return false;

                bool isNeedToShow = false;

                var bitMask = PlayerPrefs.GetInt(PlayerPrefsKeys.effectsPromoShows);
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
                    PlayerPrefs.SetInt(PlayerPrefsKeys.effectsPromoShows, bitMask);
                }
                // Runs whether or not the promo shows. The key is the same leagueExpirationTime
                // used by the action-frames promo, so whichever getter is read first caches the
                // expiry that the other then compares against.
                CacheExpirationTimeInfo();

                return isNeedToShow;
            }
        }

        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            yield return state.SafeContinue(base.OnShow(state, parameter));
            // Cards are added only after the base OnShow has finished.
            ShowEffectCards();
        }

        /// <summary>
        /// Adds three cards, for RoomEnter, RoomExit and MoveToCenter, each with effectId 1 and
        /// paired with the league config whose leagueId is 15, 16 and 17 in that order. The
        /// roomEnterEffect variable is reused, but each AddEffectCard call receives a new
        /// EffectItem.
        /// </summary>
        public void ShowEffectCards()
        {
            var roomEnterEffect = new EffectItem();
            roomEnterEffect.effectId = 1;
            roomEnterEffect.type = EffectType.RoomEnter;
            
            var league = SingletonMonoBehaviour<GameConfig>.instance.leaguesConfig.Find(l=>l.leagueId == 15);
            _view.AddEffectCard(roomEnterEffect, league);

            roomEnterEffect = new EffectItem();
            roomEnterEffect = new EffectItem();
            roomEnterEffect.effectId = 1;
            roomEnterEffect.type = EffectType.RoomExit;
            
            league = SingletonMonoBehaviour<GameConfig>.instance.leaguesConfig.Find(l=>l.leagueId == 16);
            _view.AddEffectCard(roomEnterEffect, league);
            
            roomEnterEffect = new EffectItem();
            roomEnterEffect.effectId = 1;
            roomEnterEffect.type = EffectType.MoveToCenter;

            league = SingletonMonoBehaviour<GameConfig>.instance.leaguesConfig.Find(l=>l.leagueId == 17);
            _view.AddEffectCard(roomEnterEffect, league);
        }

        public void HowToGet()
        {
            SingletonMonoBehaviour<KissUI>.instance.OpenHowToGetEffectsDialog();
        }

        /// <summary>
        /// A stored expiry that is missing or cannot be parsed becomes DateTime.MinValue and counts
        /// as a new session; otherwise an expected expiry (now plus league.expire seconds) within
        /// half a day of the stored one means the same league, and the result is false.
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
            // Written with the default DateTime.ToString format so TryParse in
            // IsLeagueFirstSession can read it back.
            var expirationTime = DateTime.UtcNow.AddSeconds(ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.league.expire);
            PlayerPrefs.SetString(PlayerPrefsKeys.leagueExpirationTime, expirationTime.ToString());
        }
    }

    public class PromoEffectsDialogView : AnimatedAppearDialogView<PromoEffectsDialog>
    {
        [SerializeField] private PromoEffectView _promoEffectPrefab;
        [SerializeField] private Transform _effectsParent;

        public void Close()
        {
            Hide();
        }

        public void ShowHowToGetDialog()
        {
            Hide();
            SingletonMonoBehaviour<KissUI>.instance.OpenHowToGetEffectsDialog();
        }

        /// <summary>
        /// Each call instantiates a new card from the prefab under _effectsParent and hands it the
        /// item and league.
        /// </summary>
        public void AddEffectCard(EffectItem item, LeagueConfig league)
        {
            var card = Object.Instantiate(_promoEffectPrefab, _effectsParent);
            card.SetData(item, league);
        }
    }
}
