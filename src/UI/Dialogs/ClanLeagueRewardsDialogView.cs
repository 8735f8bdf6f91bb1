/*
 * Fills a clan league result dialog from a ClanLeagueRewardsReadOnly and runs the reward handoff.
 * Initialize first resets the slot lists. It then fills the cup image and place number, the result
 * text, three reward sections and the button caption. Each section reuses child slots already in
 * its container and instantiates more from a prefab only when it runs out. OnGetRewardPressed uses
 * the slots kept in _productsSlots and _prizeIcons to choose between hiding at once and queueing
 * fly-away animations. The animation coroutine handle is shared by three methods: the press stores
 * it, OnHide stops it, and OnAnimationCompleted clears it and hides a second later.
 */
using System.Linq;
using System.Collections.Generic;
using Kiss.Artifacts;
using Kiss.Basic;
using Kiss.Config;
using Kiss.Leagues;
using Kiss.Stats;
using Kiss.UI.Effects;
using Kiss.UI.Leagues;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;
using Kiss.Advertisement;

namespace Kiss.UI.Dialogs
{
    public class ClanLeagueRewardsDialogView : AnimatedAppearDialogView<ClanLeagueRewardsDialog>
    {
        [Header("Header")]
        [SerializeField] private Text _captionText = null;
        [SerializeField] private RemoteRawImage _cupImage = null;
        /// <summary>
        /// Receives the rewarded place number, set in InitializeCupImage.
        /// </summary>
        [SerializeField] private Text _cupsCountText = null;
        [SerializeField] private Text _placeRewardText = null;

        [Header("Products")]
        [SerializeField] private Transform _productsContainer = null;
        [SerializeField] private ProductRewardSlot _productSlotPrefab = null;

        [SerializeField] private GameObject _goodsPanel = null;
        [SerializeField] private Transform _goodsContainer = null;
        [SerializeField] private PrizeIcon _goodsPrefab = null;

        [SerializeField] private GameObject _newGiftsPanel = null;
        [SerializeField] private Transform _newGiftsContainer = null;

        [Header("Other")] [SerializeField] private Text _buttonText = null;
        [SerializeField] private PrizeIcon _newGiftsPrefab = null;
        [SerializeField] private Button _okButton = null;


        /// <summary>
        /// Product slots built by the last Initialize call; cleared at its start so only the
        /// current rewards are animated.
        /// </summary>
        private List<ProductRewardSlot> _productsSlots = new List<ProductRewardSlot>();
        /// <summary>
        /// Goods and new gift icons from the last Initialize, each animated as a single image.
        /// </summary>
        private List<PrizeIcon> _prizeIcons = new List<PrizeIcon>();
        /// <summary>
        /// Handle of the flush coroutine, kept so OnHide can stop an animation that is still
        /// running.
        /// </summary>
        private Coroutine _prizesAnimationCoroutine = null;
        /// <summary>
        /// Kept for the coins check in OnGetRewardPressed.
        /// </summary>
        private ClanLeagueRewardsReadOnly _rewards = null;

        public void Initialize(ClanLeagueRewardsReadOnly rewards)
        {
            _rewards = rewards;
            // The lists are cleared before the null check, so with null rewards there is nothing
            // to animate and a later press just hides the dialog.
            _productsSlots.Clear();
            _prizeIcons.Clear();

            if (rewards == null)
            {
                Debug.LogError("ClubLeagueRewardsDialogView: Can't initialize cups: rewards is null");
                return;
            }

            InitializeCupImage(rewards);
            InitializePlaceText(rewards);
            InitializeProducts(rewards);
            InitializeGoods(rewards);
            InitializeNewGifts(rewards);
            InitializeButtonText(rewards);
        }

        /// <summary>
        /// При нажатии на кнопку "получить награду"
        /// </summary>
        public void OnGetRewardPressed()
        {
            // The visible coins panel is told about a manual change before _model.GetReward runs,
            // and only when a coins product is among the rewards.
            if (CoinsPanel.currentVisible != null && _rewards != null && _rewards.prizes != null && _rewards.prizes.products != null)
            {
                if (_rewards.prizes.products.Any(x => x.productId == ProductType.Coins))
                {
                    CoinsPanel.currentVisible.WillManuallyChangeValue();
                }
            }

            _model.GetReward();
            // With no slots built there is nothing to fly, so the dialog closes right away.
            if (_productsSlots.Count == 0 && _prizeIcons.Count == 0)
            {
                Hide();
            }
            else
            {
                // The button is disabled so it cannot be pressed again while the icons fly; OnShow
                // turns it back on.
                _okButton.interactable = false;
                // The interstitial is shown only when the ad point is active and its probability
                // check also passes.
                if (Advertising.instance.IsAdPointActive("interstitial_reward") &&
                    Advertising.instance.CheckAdProbability("interstitial_reward"))
                {
                    Advertising.instance.ShowStaticAds("interstitial_reward");
                }

                foreach (ProductRewardSlot productReward in _productsSlots)
                {
                    // Each product slot queues one animation with its product type, icon position
                    // and count.
                    FlyingPrizesAnimator.instance.Animate(
                        productReward.productType,
                        productReward.icon.rectTransform,
                        productReward.count
                    );
                }

                foreach (PrizeIcon productReward in _prizeIcons)
                {
                    // Goods and gift icons queue as one item each, identified by their image URL,
                    // with "all" passed as the second argument.
                    FlyingPrizesAnimator.instance.Animate(
                        productReward.image.url,
                        "all",
                        productReward.image.rectTransform,
                        1);
                }

                // Flush starts the queued animations and receives OnAnimationCompleted as its
                // callback; the returned coroutine is stored so OnHide can stop it.
                _prizesAnimationCoroutine = FlyingPrizesAnimator.instance.Flush(OnAnimationCompleted);
            }
        }

        private void InitializeCupImage(ClanLeagueRewardsReadOnly rewards)
        {
            // The cup image URL is looked up in the config by league id.
            _cupImage.Load(GameConfig.instance.GetClanLeagueCupImageUrl(rewards.LeagueRewardsLevel.leagueId));
            
            _cupsCountText.text = rewards.LeagueRewardsLevel.place.ToString();
        }
        
        private void InitializePlaceText(ClanLeagueRewardsReadOnly rewards)
        {
            // Config entry for the rewarded league; null when the id is not in the list, and both
            // branches below fall back in that case.
            ClanLeague clanLeague = GameConfig.instance.clanLeagueConfig.leagues.Find(x=>x.leagueId == rewards.LeagueRewardsLevel.leagueId);
            if (rewards.prizes == null || rewards.prizes.isEmpty)
            {
                // With no prizes, {amount} is replaced by the league limit, or by 0 when the
                // league is unknown.
                var litmit = 0;
                if (clanLeague != null)
                {
                    litmit = clanLeague.limit;
                }
                _placeRewardText.text = LocalizationData.instance.GetString("club_league_fail", "Unfortunately, you did not take the prize place. Next time, score more points to win and receive a reward").Replace("{amount}", litmit.ToString());
            }
            else
            {
                // With prizes, {amount} becomes the place and {league} the league name, or the
                // localized word for league when the config has no entry; e.g. place 2 in a league
                // named Gold gives "2 place in Gold".
                string leagueName = clanLeague!=null ? clanLeague.name : LocalizationData.instance.GetString("league", "League");
                _placeRewardText.text = LocalizationData.instance.GetString("club_league_congrats", "Сongratulations! You get reward for <color=#f22c4c>{amount} place</color> in {league}!").Replace("{amount}", rewards.LeagueRewardsLevel.place.ToString()).Replace("{league}", leagueName);
            }
        }

        private void InitializeProducts(ClanLeagueRewardsReadOnly rewards)
        {
            Prizes prizes = default(Prizes);
            if (rewards != null && rewards.prizes != null)
            {
                prizes = rewards.prizes;
            }

            if (prizes == null || prizes.isEmpty)
            {
                // Hides the parent of the products container, that is the whole products area,
                // when there is nothing to show.
                _productsContainer.transform.parent.gameObject.SetActive(false);
                return;
            }

            _productsContainer.transform.parent.gameObject.SetActive(true);
            var items = prizes.products;

            var slots = new List<ProductRewardSlot>();
            // Existing slot children are collected and hidden first; any left unused at the end
            // stay hidden.
            foreach (Transform item in _productsContainer)
            {
                var slot = item.GetComponent<ProductRewardSlot>();
                if (slot != null)
                {
                    slots.Add(slot);
                    slot.gameObject.SetActive(false);
                }
            }
            
            foreach (var reward in items)
            {
                ProductRewardSlot productSlot = null;
                if (slots.Count > 0)
                {
                    // Slots are taken from the end of the list and moved to last sibling so the
                    // visible order follows the reward order; e.g. 2 existing slots and 3 rewards
                    // reuse both and instantiate one more.
                    productSlot = slots[slots.Count - 1];
                    slots.RemoveAt(slots.Count - 1);
                    productSlot.gameObject.SetActive(true);
                    productSlot.transform.SetAsLastSibling();
                }
                else
                {
                    productSlot = Instantiate(_productSlotPrefab.gameObject, _productsContainer).GetComponent<ProductRewardSlot>();
                }
                
                // The reward count is cast to int for the slot.
                productSlot.Initialize(reward.productId, (int) reward.count, ProductSize.small);
                _productsSlots.Add(productSlot);
            }
        }

        private void InitializeGoods(ClanLeagueRewardsReadOnly rewards)
        {
            List<EstimatedGood> goods = new List<EstimatedGood>();
            if (rewards != null && rewards.prizes != null && rewards.prizes.goods != null)
            {
                goods = rewards.prizes.goods;
            }

            if (goods == null || goods.Count == 0)
            {
                // The goods panel is hidden when there are no goods, independently of the products
                // area.
                _goodsPanel.SetActive(false);
                return;
            }

            _goodsPanel.SetActive(true);
            
            var slots = new List<PrizeIcon>();
            // Same reuse scheme as for products: existing icons are hidden and reused first, and
            // new prefab instances are made only when they run out.
            foreach (Transform item in _goodsContainer)
            {
                var slot = item.GetComponent<PrizeIcon>();
                if (slot != null)
                {
                    slots.Add(slot);
                    slot.gameObject.SetActive(false);
                }
            }
            
            foreach (var reward in goods)
            {
                PrizeIcon productSlot = null;
                if (slots.Count > 0)
                {
                    productSlot = slots[slots.Count - 1];
                    slots.RemoveAt(slots.Count - 1);
                    productSlot.gameObject.SetActive(true);
                    productSlot.transform.SetAsLastSibling();
                }
                else
                {
                    productSlot = Instantiate(_goodsPrefab.gameObject, _goodsContainer).GetComponent<PrizeIcon>();
                }

                var url = string.Empty;
                // The image URL depends on which inventory group the good's type matches; hats and
                // frames also depend on the player's gender, and a type matching none keeps an
                // empty URL.
                if (reward.type == GameConfig.instance.inventory.iconsGroup.type)
                {
                    url = GameConfig.instance.inventory.GetIconUrl(reward.id, IconSize.Large);
                }
                else if (reward.type == GameConfig.instance.inventory.hatsGroup.type)
                {
                    url = GameConfig.instance.inventory.GetHatStaticUrl(reward.id, ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.gender);
                }
                else if (reward.type == GameConfig.instance.inventory.framesGroup.type)
                {
                    url = GameConfig.instance.inventory.GetFrameStaticUrl(reward.id, ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.gender);
                }

                // Only the URL is passed; every other field is empty or zero.
                productSlot.Initialize(string.Empty, url, string.Empty, string.Empty, string.Empty, 0);
                _prizeIcons.Add(productSlot);
            }
        }
        
        private void InitializeNewGifts(ClanLeagueRewardsReadOnly rewards)
        {
            List<int> newGifts = new List<int>();
            if (rewards != null && rewards.prizes != null && rewards.prizes.newGifts != null)
            {
                newGifts = rewards.prizes.newGifts;
            }

            if (newGifts == null || newGifts.Count == 0)
            {
                // Hidden when there are no new gifts.
                _newGiftsPanel.SetActive(false);
                return;
            }

            _newGiftsPanel.SetActive(true);
            
            var slots = new List<PrizeIcon>();
            foreach (Transform item in _newGiftsContainer)
            {
                var slot = item.GetComponent<PrizeIcon>();
                if (slot != null)
                {
                    slots.Add(slot);
                    slot.gameObject.SetActive(false);
                }
            }
            
            foreach (var reward in newGifts)
            {
                PrizeIcon productSlot = null;
                if (slots.Count > 0)
                {
                    productSlot = slots[slots.Count - 1];
                    slots.RemoveAt(slots.Count - 1);
                    productSlot.gameObject.SetActive(true);
                    productSlot.transform.SetAsLastSibling();
                }
                else
                {
                    productSlot = Instantiate(_newGiftsPrefab.gameObject, _newGiftsContainer).GetComponent<PrizeIcon>();
                }

                // Each gift id is turned into a string to look up its image URL.
                productSlot.Initialize(string.Empty, GameConfig.instance.gifts.GetGiftImageUrl(reward.ToString()), string.Empty, string.Empty, string.Empty, 0);
                _prizeIcons.Add(productSlot);
            }
        }

        private void InitializeButtonText(ClanLeagueRewardsReadOnly reward)
        {
            // The close caption is used when there are no prizes or the subgroup id is above 3;
            // e.g. subgroup 4 with prizes still reads Close, while subgroup 3 with prizes reads
            // Get reward.
            if (reward.prizes == null || reward.prizes.isEmpty || reward.LeagueRewardsLevel.subgroupId > 3)
            {
                _buttonText.text = LocalizationData.instance.GetString("close", "Close");
            }
            else
            {
                _buttonText.text = LocalizationData.instance.GetString("take_reward", "Get reward");
            }
        }

        #region Public methods

        public override void OnShow()
        {
            // Re-enables the button that OnGetRewardPressed disabled when the dialog was last
            // used.
            _okButton.interactable = true;
            base.OnShow();
        }

        public override void OnHide()
        {
            base.OnHide();
            // Stops a flush that is still in progress and drops its handle.
            if (_prizesAnimationCoroutine != null)
            {
                CoroutinesHost.StopCoroutine(_prizesAnimationCoroutine);
                _prizesAnimationCoroutine = null;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// При завершении анимации иконки призов
        /// </summary>
        private void OnAnimationCompleted()
        {
            // Clears the handle so OnHide does not try to stop a finished coroutine, then hides
            // after one second.
            _prizesAnimationCoroutine = null;
            CoroutinesHost.DelayedInvoke(1.0f, Hide);
        }

        #endregion
    }
}
