/*
 * Gathers sale settings from config data: a self-gift coefficient, finish times for the x2 league,
 * clan league and contest events, and the coin, XN coin, magic kiss and stickers sales. The point
 * multipliers are not stored. Each getter asks the SalesController singleton whether the matching
 * x2 sale is active and returns 2 or 1. Initialize must be called after deserialization to start
 * the sales' finish timers. The Update methods let later events replace the finish times, the
 * magic kiss data and the stickers sale.
 */
using System.Runtime.Serialization;
using UnityEngine;
using Mellemex.Utils;
using Kiss.Sales;
using Kiss.IAP;
using Kiss.Network.Events;
using Kiss.Config.Sales;

namespace Kiss.Config
{
    [DataContract]
    [System.Serializable]
    public class SalesConfig
    {
        [DataMember(Name = "self_gift_sending_coefficient")]
        public float selfGiftSendingCoefficient { get; private set; }
        /// <summary>
        /// Computed on every read from the controller, so it follows the controller's state rather
        /// than leagueX2FinishTime stored here.
        /// </summary>
        public float giftsLeaguePointsCoefficient { 
            get {
                return SingletonMonoBehaviour<SalesController>.instance.x2League.isActive ? 2 : 1;
            }
        }
        /// <summary>
        /// A raw integer from x2_league_finish_time, which UpdateLeagueX2FinishTime overwrites.
        /// </summary>
        [DataMember(Name = "x2_league_finish_time")]
        public int leagueX2FinishTime { get; private set; }
        public float giftsClanLeaguePointsCoefficient { 
            get {
                return SingletonMonoBehaviour<SalesController>.instance.x2ClanLeague.isActive ? 2 : 1;
            }
        }
        [DataMember(Name = "x2_clan_finish_time")]
        public int clanLeagueX2FinishTime { get; private set; }
        public float giftsContestPointsCoefficient { 
            get {
                return SingletonMonoBehaviour<SalesController>.instance.x2Contest.isActive ? 2 : 1;
            }
        }
        [DataMember(Name = "x2_contest_finish_time")]
        public int contestX2FinishTime { get; private set; }

        /// <summary>
        /// For example, with the x2 league active and selfGiftSendingCoefficient 0.5, this gives 2
        /// * 0.5 = 1; with it inactive, it gives 0.5.
        /// </summary>
        public float selfGiftsLeaguePointsCoefficient {
            get {
                return giftsLeaguePointsCoefficient * selfGiftSendingCoefficient;
            }
        }

        /// <summary>
        /// Unlike the league and contest variants, this one does not apply
        /// selfGiftSendingCoefficient, so it is just 2 or 1.
        /// </summary>
        public float selfGiftsClanLeaguePointsCoefficient {
            get {
                return giftsClanLeaguePointsCoefficient;
            }
        }

        public float selfGiftsContestPointsCoefficient {
            get {
                return giftsContestPointsCoefficient * selfGiftSendingCoefficient;
            }
        }

        [DataMember(Name = "coin_sale")]
        public CoinsSale coinsSale { get; private set; }
        [DataMember(Name = "coin_sale_xn")]
        public CoinsXNSale coinsXNSale { get; private set; }
        [DataMember(Name = "magic_kiss_sale")]
        public MagicKiss magicKiss { get; private set; }
        [DataMember(Name = "stickers_sale")]
        public StickersSale stickers { get; private set; }

        /// <summary>
        /// A missing coin sale is replaced by a blank instance that is never initialized, so
        /// callers can read it without null checks and its isActive stays false. A missing stickers
        /// sale stays null. Each call starts another finish coroutine for every sale that is
        /// present.
        /// </summary>
        public void Initialize()
        {
            if(coinsSale != null)
                coinsSale.Initialize();
            else
                coinsSale = new CoinsSale();

            if(coinsXNSale != null)
                coinsXNSale.Initialize();
            else
                coinsXNSale = new CoinsXNSale();
            
            if (stickers != null)
                stickers.Initialize();
        }

        /// <summary>
        /// Creates the sale on the first event, then overwrites all of its fields from the event.
        /// </summary>
        public void UpdateMagicKissConfig(MagicKissSaleStart data)
        {
            if (magicKiss == null)
            {
                magicKiss = new MagicKiss();
            }
            magicKiss.Update(data);
        }

        public void UpdateLeagueX2FinishTime(int finishTime)
        {
            leagueX2FinishTime = finishTime;
        }

        public void UpdateClanLeagueX2FinishTime(int finishTime)
        {
            clanLeagueX2FinishTime = finishTime;
        }

        public void UpdateContestX2FinishTime(int finishTime)
        {
            contestX2FinishTime = finishTime;
        }

        /// <summary>
        /// Initializes the new sale right away, so sale must not be null or this throws.
        /// </summary>
        public void UpdateStickersSaleConfig(StickersSale sale)
        {
            stickers = sale;
            stickers.Initialize();
        }
    }
}
