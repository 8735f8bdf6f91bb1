/*
 * Combines several time-limited promotions (magic kiss sale, coin sale, magic boxes and nice
 * offers) into one view of which are active and when each one ends. SetupDependencies stores the
 * controllers and subscribes to their start, complete and reset events. Each of those events
 * recomputes isActive and raises onUpdateOffer, and Clear removes the same subscriptions.
 * Remaining times come from each source on demand, as seconds relative to DateTime.Now, so
 * SetupDependencies must run before any getter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Kiss.Config;
using Kiss.Sales;
using Kiss.UI.Dialogs.MagicBoxes;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss
{
    public class OffersController : SingletonMonoBehaviour<OffersController>
    {
        /// <summary>
        /// Raised after isActive has been recomputed, so listeners can read it right away.
        /// </summary>
        public System.Action onUpdateOffer;
        [HideInInspector]
        public bool isActive;

        private Coroutine _timer;

        private MagicKissSaleController _magicKiss;
        private NiceOffersController _niceOffers;
        private Game _game;
        private RectTransform _customAnimationTransform;

        public void SetupDependencies(Game game)
        {
            _game = game;
            _magicKiss = _game.salesController.magicKiss;
            _niceOffers = _game.niceOffersController;
            _magicKiss.onStarted += FireEventUpdate;
            _magicKiss.onCompleted += FireEventUpdate;
            _game.magicBoxesController.onReset += FireEventUpdate;
            _game.magicBoxesController.initialized += FireEventUpdate;
            _game.magicBoxesController.magicboxesDisabled += FireEventUpdate;
            _niceOffers.onStarted += FireEventUpdate;
            _niceOffers.onCompleted += FireEventUpdate;
        }

        /// <summary>
        /// The coin sale raises no events of its own. A one-shot coroutine fires the update when it
        /// ends, and any earlier coroutine is stopped first so only one is pending.
        /// </summary>
        public void Initialize()
        {
            if (_timer != null) CoroutinesHost.StopCoroutine(_timer);
            if (GetCoinsSaleTimer() > 0)
                _timer = CoroutinesHost.StartCoroutine(CompleteSalesTimer());
        }

        /// <summary>
        /// A sale is listed only when it currently has time left or is flagged active. The order
        /// here is fixed and does not sort by end time.
        /// </summary>
        public List<OffersSales> GetActiveSales()
        {
            List<OffersSales> values = new List<OffersSales>();
            if (_magicKiss.isActive)
                values.Add(OffersSales.kiss2);
            if (GetCoinsSaleTimer() > 0)
                values.Add(OffersSales.sale30);
            if (GetMagicBoxTimer() > 0)
                values.Add(OffersSales.magicBox);
            if (_niceOffers.CheckActive(NiceOfferType.goldRush))
                values.Add(OffersSales.niceGoldenRush);
            if (_niceOffers.CheckActive(NiceOfferType.superStyle))
                values.Add(OffersSales.niceSuperStyle);
            if (_niceOffers.CheckActive(NiceOfferType.roomMaster))
                values.Add(OffersSales.niceLordOfTheRoom);

            return values;
        }

        /// <summary>
        /// A sale not handled in the switch keeps timeLeft 0 and yields the current time.
        /// </summary>
        public DateTime GetOfferTimer(OffersSales offersSale)
        {
            int timeLeft = 0;
            switch (offersSale)
            {
                case OffersSales.kiss2:
                    timeLeft = GetMagicKissTimer();
                    break;
                case OffersSales.magicBox:
                    timeLeft = GetMagicBoxTimer();
                    break;
                case OffersSales.sale30:
                    timeLeft = GetCoinsSaleTimer();
                    break;
                case OffersSales.niceGoldenRush:
                    timeLeft = GetNiceOffersTimer(NiceOfferType.goldRush);
                    break;
                case OffersSales.niceSuperStyle:
                    timeLeft = GetNiceOffersTimer(NiceOfferType.superStyle);
                    break;
                case OffersSales.niceLordOfTheRoom:
                    timeLeft = GetNiceOffersTimer(NiceOfferType.roomMaster);
                    break;
            }

            return DateTime.Now.AddSeconds(timeLeft);
        }

        /// <summary>
        /// If no source has positive time left, the seconds are int.MaxValue.
        /// </summary>
        public DateTime GetNearestEndTime()
        {
            var timeLeft = GetNearestTimerInSec();
            return DateTime.Now.AddSeconds(timeLeft);
        }

        public void Clear()
        {
            _game.magicBoxesController.onReset -= FireEventUpdate;
            _game.magicBoxesController.initialized -= FireEventUpdate;
            _game.magicBoxesController.magicboxesDisabled -= FireEventUpdate;
            _game.salesController.magicKiss.onStarted -= FireEventUpdate;
            _game.salesController.magicKiss.onCompleted -= FireEventUpdate;
            _niceOffers.onStarted -= FireEventUpdate;
            _niceOffers.onCompleted -= FireEventUpdate;
        }

        public void SetAnimationRT(RectTransform rt)
        {
            _customAnimationTransform = rt;
        }
        
        public RectTransform GetAnimationRT()
        {
            return _customAnimationTransform;
        }

        /// <summary>
        /// Keeps the smallest strictly positive value. For example, the timers {0, 120, -5, 45, 0,
        /// 0} give 45. If no timer is positive, it returns int.MaxValue.
        /// </summary>
        private int GetNearestTimerInSec()
        {
            int ret = int.MaxValue;

            var timers = new[]
            {
                GetCoinsSaleTimer(),
                GetMagicKissTimer(),
                GetMagicBoxTimer(),
                GetNiceOffersTimer(NiceOfferType.goldRush),
                GetNiceOffersTimer(NiceOfferType.superStyle),
                GetNiceOffersTimer(NiceOfferType.roomMaster),
            };

            foreach (var timer in timers)
            {
                if (timer < ret && timer > 0)
                {
                    ret = timer;
                }
            }

            return ret;
        }

        private void FireEventUpdate()
        {
            isActive = CheckActive();
            if (onUpdateOffer != null) onUpdateOffer();
        }

        /// <summary>
        /// Matches the Action&lt;NiceOfferType&gt; signature of the nice-offer events. The type
        /// argument is ignored.
        /// </summary>
        private void FireEventUpdate(NiceOfferType type)
        {
            isActive = CheckActive();
            if (onUpdateOffer != null) onUpdateOffer();
        }

        /// <summary>
        /// The config flag turns the whole block off. When it is false, isActive stays false
        /// whatever the timers say.
        /// </summary>
        private bool CheckActive(NiceOfferType type = NiceOfferType.none)
        {
            if (!GameConfig.instance.offersBlockEnabled)
            {
                return false;
            }
            return 
                _magicKiss.isActive ||
                GetCoinsSaleTimer() > 0 ||
                GetMagicBoxTimer() > 0 ||
                _niceOffers.CheckActive(type);
        }

        /// <summary>
        /// The result may be negative once finishTime has passed while isActive is still true.
        /// </summary>
        private int GetMagicKissTimer()
        {
            if (!_magicKiss.isActive)
                return 0;

            return (int) (_magicKiss.finishTime - DateTime.Now).TotalSeconds;
        }

        /// <summary>
        /// Returns the earliest end among all packs, in seconds, and it can be negative. With boxes
        /// unavailable or no packs it returns 0.
        /// </summary>
        private int GetMagicBoxTimer()
        {
            int result = int.MaxValue;
            var packs = MagicBoxesController.instance.magicboxPacks;

            if (MagicBoxesController.instance.isBoxesAvailable && packs != null && packs.Count > 0)
            {
                foreach (var pack in packs)
                {
                    int time = (int) ((DateUtils.ConvertToDateTime(pack.pack.endDate) - DateTime.Now).TotalSeconds);

                    if (time < result)
                        result = time;
                }
            }
            else
            {
                return 0;
            }

            return result;
        }

        private int GetNiceOffersTimer(NiceOfferType type)
        {
            return _niceOffers.GetLeftTimer(type);
        }

        private IEnumerator CompleteSalesTimer()
        {
            yield return new WaitForSeconds(GetCoinsSaleTimer());
            FireEventUpdate();
            _timer = null;
        }

        /// <summary>
        /// Returns 0 without a coin sale config, and a negative value once its finish time has
        /// passed.
        /// </summary>
        private int GetCoinsSaleTimer()
        {
            var time = 0;

            if (GameConfig.instance.sales != null && GameConfig.instance.sales.coinsSale != null)
            {
                time = (int) (GameConfig.instance.sales.coinsSale.finishTime - DateTime.Now).TotalSeconds;
            }

            return time;
        }
    }
}
