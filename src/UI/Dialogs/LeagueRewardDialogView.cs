/*
 * Shows a league's end-of-season result and hands out its reward. Initialize stores the Reward and
 * fills each section in turn: caption, cup, place text, star payout, product slots, effects,
 * goods, new gifts, button text and the diamond-status promo. Product, goods and gift icons are
 * pooled from the existing children of their containers and recorded in _productsSlots and
 * _prizeIcons. OnGetRewardPressed reads those lists and the stored reward, so Initialize must run
 * first. Pressing the button claims the reward through the model, then either hides the dialog at
 * once or flies every prize icon and hides one second after the flush completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Kiss.Advertisement;
using Kiss.Artifacts;
using Kiss.Basic;
using Kiss.Config;
using Kiss.Stats;
using Kiss.UI.Common;
using Kiss.UI.Effects;
using Kiss.UI.Leagues;
using Kiss.Utils;
using Kiss.UI.Vip;
using Mellemex.Utils;
using Mellemex.Utils.UI;

namespace Kiss.UI.Dialogs
{
    public class LeagueRewardDialogView : AnimatedAppearDialogView<LeagueRewardDialog>
    {
        [Header("Header")]
        [SerializeField] private Text _captionText = null;
        [SerializeField] private RemoteRawImage _cupImage = null;
        [SerializeField] private Text _cupsCountText = null;
        [SerializeField] private TextWithImages _placeRewardText = null;

        [Header("Products")]
        [SerializeField] private Transform _productsContainer = null;
        [SerializeField] private ProductRewardSlot _productSlotPrefab = null;
        [SerializeField] private GameObject _goodsPanel = null;
        [SerializeField] private Transform _goodsContainer = null;
        [SerializeField] private PrizeIcon _goodsPrefab = null;
        [SerializeField] private GameObject _newGiftsPanel = null;
        [SerializeField] private Transform _newGiftsContainer = null;
        [SerializeField] private LeagueRewardEffect _effectPrefab = null;
        [SerializeField] private Transform _effectsBlock = null;
        [SerializeField] private Transform _effectContainer = null;

        [Header("Stars")]
        [SerializeField] private GameObject _starsContainer = null;
        [SerializeField] private Text _baseCoinsText = null;
        [SerializeField] private Text _starsCountText = null;
        [SerializeField] private Text _starCostText = null;
        [SerializeField] private Text _resultText = null;
        [SerializeField] private RectTransform _resultCoinRect = null;

        [Header("No Stars")]
        [SerializeField] private GameObject _noStarsContainer = null;
        [SerializeField] private List<ImageEx> _noStars = null;
        [SerializeField] private Material _grayscale = null;
        [SerializeField] private Text _noStarsCaption = null;
        [SerializeField] private RectTransform _helpTarget = null;
        [SerializeField] private PopupWithArrow _helpPopup = null;
        [SerializeField] private RectTransform _effectsHelpTarget = null;
        [SerializeField] private PopupWithArrow _effectsHelpPopup = null;

        [Header("Other")]
        [SerializeField] private Text _buttonText = null;
        [SerializeField] private PrizeIcon _newGiftsPrefab = null;
        [SerializeField] private Button _okButton = null;
        [SerializeField] private GameObject _successPanel = null;
        [SerializeField] private TextWithImages _successText = null;

        private Coroutine _prizesAnimationCoroutine = null;
        /// <summary>
        /// Slots filled by the current Initialize, in product order; OnGetRewardPressed flies each
        /// one with its own type and count.
        /// </summary>
        private List<ProductRewardSlot> _productsSlots = new List<ProductRewardSlot>();
        /// <summary>
        /// Goods icons and new-gift icons together; both kinds fly as a single item with the icon's
        /// image URL.
        /// </summary>
        private List<PrizeIcon> _prizeIcons = new List<PrizeIcon>();
        private List<LeagueRewardEffect> _effectsIcons = new List<LeagueRewardEffect>();

        /// <summary>
        /// Total coins shown in the star payout block, set only by InitializeStars when that block
        /// is active; OnGetRewardPressed flies it as one coin amount.
        /// </summary>
        private int _resultCoins = 0;
        private Kiss.Leagues.Reward _rewards;

        public void Initialize(Kiss.Leagues.Reward rewards)
        {
            _rewards = rewards;
            // Only the tracking lists are emptied; the slot objects stay under their containers
            // and are reused by the Initialize methods below.
            _productsSlots.Clear();
            _prizeIcons.Clear();

            InitializeCaptionText(rewards);
            InitializeCupImage(rewards);
			InitializePlaceText(rewards);
            InitializeStars(rewards);
            InitializeProducts(rewards.prizes);
			InitializeEffects(rewards.prizes);
            InitializeGoods(rewards.prizes.goods);
            InitializeNewGifts(rewards.prizes.newGifts);
			InitializeButtonText(rewards);
            InitializeSuccessPanel();
        }        

        public void OnShowHelpPressed()
        {
            UIManager.instance.ShowDialog<StarsHelpDialog>();
        }

        public void OnGetRewardPressed()
        {
			// When the reward contains a coins product and a coins panel is visible, the panel is
			// told its value will be changed manually, and this happens before the model credits
			// the reward.
			if (CoinsPanel.currentVisible != null && _rewards != null && _rewards.prizes != null && _rewards.prizes.products != null)
			{
                if (_rewards.prizes.products.Any(x => x.productId == ProductType.Coins))
                {
                    CoinsPanel.currentVisible.WillManuallyChangeValue();
                }
			}

            _model.GetReward();        

            // With no product slots and no goods or gift icons there is nothing to fly, so the
            // dialog closes straight after claiming.
            if (_productsSlots.Count == 0 && _prizeIcons.Count == 0)
            {
                Hide();
            }
            else
            {
				// The interstitial is shown only if the ad point is active and its probability
				// check also passes.
				if (Advertising.instance.IsAdPointActive("interstitial_reward") && Advertising.instance.CheckAdProbability("interstitial_reward"))
				{
					Advertising.instance.ShowStaticAds("interstitial_reward");
				}

				// The button is re-enabled only in OnShow, so the claim can't be pressed again
				// while the prizes are flying.
				_okButton.interactable = false;
                // With a star payout, coins fly once as the combined total from the result text;
                // InitializeProducts leaves out the coins slot in that case. For example, 200 base
                // coins plus 2 stars at 50 each gives 300 coins from _resultCoins.
                if (GameConfig.instance.leagueStarsEnabled && _resultCoins > 0)
                {
                    FlyingPrizesAnimator.instance.Animate(ProductType.Coins, _resultCoinRect, _resultCoins);
                }
                foreach (ProductRewardSlot productsSlot in _productsSlots)
                {
                    FlyingPrizesAnimator.instance.Animate(productsSlot.productType, productsSlot.icon.rectTransform, productsSlot.count);
                }
                
                // Each effect icon flies one unit of the effect's image, with the URL taken from
                // the effects config.
                if (_rewards.prizes.effects != null && GameConfig.instance.effects != null) {
                    foreach (var effIcon in _effectsIcons) {
                        if (effIcon.effect != null) {
                            FlyingPrizesAnimator.instance.Animate(GameConfig.instance.effects.GetEffectImgUrl(effIcon.effect), "all", effIcon.imageRect, 1);
                        }
                    }
                }
                
                foreach (var prizeIcon in _prizeIcons)
                {
                    FlyingPrizesAnimator.instance.Animate(prizeIcon.image.url, "all", prizeIcon.image.rectTransform, 1);
                }

                // The flush coroutine is kept so that OnHide can stop it; OnAnimationCompleted
                // clears it when it finishes normally.
                _prizesAnimationCoroutine = FlyingPrizesAnimator.instance.Flush(OnAnimationCompleted);
            }
        }

        public void OnEffectsInfoPressed()
        {
            _effectsHelpPopup.Show(_effectsHelpTarget.GetRelativeRect(ScreenRect.instance.rectTransform));
        }

		public override void OnShow()
		{
			_okButton.interactable = true;
			base.OnShow();
		}

        public override void OnHide()
        {
            base.OnHide();
            // If the dialog is hidden before the flush completes, the running coroutine is stopped
            // and its handle is cleared.
            if (_prizesAnimationCoroutine != null)
            {
                CoroutinesHost.StopCoroutine(_prizesAnimationCoroutine);
                _prizesAnimationCoroutine = null;
            }
        }        

        public void OnSuccessButtonPressed()
        {
            // Opens the diamond-status screen, tagged with this dialog as the source, and closes
            // the reward dialog.
            UIManager.instance.ShowScreen<SuperVipScreen>("fromLeagueReward");
            Hide();
        }

        private void InitializeCaptionText(Kiss.Leagues.Reward rewards)
        {
            // An empty prize set means the league ended without a reward, so the caption reports
            // completion instead of a reward.
            if (rewards.prizes.isEmpty)
            {
                _captionText.text = LocalizationData.instance.GetString("league_completed", "League completed");
            }
            else
            {
                _captionText.text = LocalizationData.instance.GetString("your_reward", "Your reward");
            }
        }

        private void InitializeCupImage(Kiss.Leagues.Reward rewards)
        {
            // The cup is loaded for the league the reward belongs to (prevLeagueId), and the
            // number beside it is the final place.
            _cupImage.Load(GameConfig.instance.GetLeagueCupImageUrl((uint)rewards.prevLeagueId));
            _cupsCountText.text = rewards.lastPlace.ToString();
        }

		private void InitializePlaceText(Kiss.Leagues.Reward rewards)
		{
            // Without a reward or a leagues config, the place text is left unchanged.
            if (rewards == null || GameConfig.instance.leaguesConfig == null) {
                return;
            }

			// No prize: the text depends on whether the player reached the league's minimum
			// points. For example, with minPoints 500, a score of 620 gives the honorable-place
			// message with the place and league name, while 300 gives the not-passed message
			// quoting 500. An unknown league leaves the limit at 0, and a player missing from
			// rewards.users scores 0.
			if (rewards.prizes.isEmpty)
			{
				var league = GameConfig.instance.leaguesConfig.Find(x => x.leagueId == rewards.prevLeagueId);
				var leagueLimitScore = 0;
				var leagueName = string.Empty;
				if (league != null)
				{
					leagueLimitScore = league.minPoints;
					leagueName = league.nameGenitiveCase;
				}        			

				var userId = PlayerStats.readOnly.profile != null ? PlayerStats.readOnly.profile.userId : 0u;
				var playerReward = rewards.users.Find(x => x.profile.userId == userId);
				var playerScore = 0;
				if (playerReward != null)
				{
					playerScore = playerReward.score;
				}
				if (playerScore >= leagueLimitScore)
				{
					_placeRewardText.textWithImages = LocalizationData.instance.GetString("get_league_reward_low_place", "You took an honorable {amount} place in {league}. To receive the reward, take place from 1 to 3.\n\nGive more gifts and definitely win!")
						.Replace("{amount}", rewards.lastPlace.ToString())
						.Replace("{league}", leagueName);
				}
                else
				{
					_placeRewardText.textWithImages = LocalizationData.instance.GetString("get_league_reward_not_pass", "Unfortunately, you did not score a passing score :heart:{amount}.\n\nNext time give gifts, kiss and you will necessarily take prize-winning place")
                        .Replace("{amount}", leagueLimitScore.ToString());
				}
			}
			else
			{
				var leagueName = string.Empty;
				// The league name is looked up only when prevLeagueId is below the number of
				// configured leagues; otherwise an empty name is substituted.
				if (rewards.prevLeagueId < GameConfig.instance.leaguesConfig.Count)
				{
					leagueName = GameConfig.instance.leaguesConfig.Find(x => x.leagueId == rewards.prevLeagueId).nameGenitiveCase;
				}
				var text = LocalizationData.instance.GetString("get_reward_for_in", "You get reward for {amount} place in {league} league");
				_placeRewardText.textWithImages = text.Replace("{amount}", rewards.lastPlace.ToString()).Replace("{league}", leagueName);
			}
		}

        private void InitializeStars(Kiss.Leagues.Reward rewards)
        {
            // Both star blocks start hidden, so a reward with no stars data shows neither.
            _starsContainer.SetActive(false);
            _noStarsContainer.SetActive(false);
            
            var stars = rewards.prizes.stars;
            if (stars != null)
            {
                // The payout block appears only when there are prizes and a star has a coin cost.
                // The result is the base coins plus stars times cost; for example, 200 + 3 × 40 =
                // 320.
                if (!rewards.prizes.isEmpty && stars.cost > 0)
                {
	                var coinsProduct = rewards.prizes.products.Find(x => x.productId == ProductType.Coins); 
					var coinsCount = 0;
					if (coinsProduct != null)
					{
						coinsCount = (int)coinsProduct.count;
					} 
                    _resultCoins = coinsCount + (stars.count * stars.cost);
                    _baseCoinsText.text = coinsCount.ToString();
                    _starsCountText.text = stars.count.ToString();
                    _starCostText.text = stars.cost.ToString();
                    _resultText.text = _resultCoins.ToString();

                    _starsContainer.SetActive(true);
                }
                else
                {
                    // Star images below stars.count keep their own material and the rest turn
                    // grayscale. For example, with 1 star and 3 images, the first stays colored
                    // and two are grayed.
                    for (int i = 0; i < _noStars.Count; i++)
                    {
                        _noStars[i].material = i < stars.count ? null : _grayscale;
                    }

                    // The caption separates earning no stars from earning stars that paid nothing
                    // (the prizes were empty or the star cost was zero).
                    if (stars.count == 0)
                    {
                        _noStarsCaption.text = LocalizationData.instance.GetString("league_stars_result_no_stars", "You have not earned stars");
                    }
                    else
                    {
                        _noStarsCaption.text = LocalizationData.instance.GetString("league_stars_result_stars_no_money", "You don't getting reward for stars");
                    }

                    _noStarsContainer.SetActive(true);
                }                
            }
        }

        private void InitializeProducts(Prizes prizes)
        {
            if (prizes.isEmpty)
            {
                // The products section is toggled through the container's parent, so the whole
                // panel disappears when the prize set is empty.
                _productsContainer.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                _productsContainer.transform.parent.gameObject.SetActive(true);

                var products = prizes.products;
                var productSlots = new List<ProductRewardSlot>();
                // Every existing ProductRewardSlot child is collected into a pool and hidden;
                // slots left unused stay hidden.
                foreach (var child in _productsContainer)
                {
                    var productSlot = ((Transform) child).GetComponent<ProductRewardSlot>();
                    if (productSlot != null)
                    {
                        productSlots.Add(productSlot);
                        productSlot.gameObject.SetActive(false);
                    }
                }

                foreach (var product in products)
                {
                    // When stars have a cost, coins are already shown inside the star payout
                    // total, so no separate coins slot is made.
                    if (product.productId == ProductType.Coins && prizes.stars != null && prizes.stars.cost > 0)
                    {
                        continue;
                    }

                    ProductRewardSlot slot = null;
                    if (productSlots.Count > 0)
                    {
                        // Slots are taken from the end of the pool and moved to the last sibling,
                        // so on-screen order follows the product list; new slots are created from
                        // the prefab only when the pool runs out.
                        slot = productSlots[productSlots.Count - 1];
                        productSlots.RemoveAt(productSlots.Count - 1);
                        slot.gameObject.SetActive(true);
                        slot.transform.SetAsLastSibling();
                    }
                    else
                    {
                        slot = Instantiate(_productSlotPrefab.gameObject, _productsContainer).GetComponent<ProductRewardSlot>();
                    }
					slot.Initialize(product.productId, (int)product.count, ProductSize.small);
					_productsSlots.Add(slot);
                }
            }       
        }

		private void InitializeEffects(Prizes prizes)
		{
			if (prizes.effects == null || prizes.effects.allEffects.Count == 0)
			{
				_effectsBlock.gameObject.SetActive(false);
			}
			else
			{
				_effectsBlock.gameObject.SetActive(true);
				// Each effect gets a freshly instantiated icon with no pooling. The effect's
				// rarity is overwritten from the effects config before the icon reads it.
				foreach (var effect in prizes.effects.allEffects) {
					var effectIcon = Instantiate(_effectPrefab, _effectContainer);
                    effect.rarity = GameConfig.instance.effects.GetEffectRarity(effect);
					effectIcon.Initialize(effect);
					_effectsIcons.Add(effectIcon);
				}
			}
		}

        private void InitializeGoods(List<EstimatedGood> goodsRewards)
        {
            if (goodsRewards == null || goodsRewards.Count == 0)
            {
                _goodsPanel.SetActive(false);
            }
            else
            {
                _goodsPanel.SetActive(true);
                // Same pooling as the product slots: existing PrizeIcon children are reused from
                // the end, and extra icons come from the goods prefab.
                var iconSlots = new List<PrizeIcon>();
                foreach (var child in _goodsContainer)
                {
                    var prizeIcon = ((Transform) child).GetComponent<PrizeIcon>();
                    if (prizeIcon != null)
                    {
                        iconSlots.Add(prizeIcon);
                        prizeIcon.gameObject.SetActive(false);
                    }
                }

                foreach (var goodsReward in goodsRewards)
                {
					PrizeIcon prizeSlot = null;
					if (iconSlots.Count > 0)
					{
						prizeSlot = iconSlots[iconSlots.Count - 1];
						iconSlots.RemoveAt(iconSlots.Count - 1);
						prizeSlot.gameObject.SetActive(true);
						prizeSlot.transform.SetAsLastSibling();
					}
					else
					{
						prizeSlot = Instantiate(_goodsPrefab.gameObject, _goodsContainer).GetComponent<PrizeIcon>();
					}
                    var imgUrl = string.Empty;
					var actionImgUrl = string.Empty;
					var inventory = GameConfig.instance.inventory;
                    // Without a profile, hats and frames use the male image variant.
                    var gender = PlayerStats.readOnly.profile != null ? PlayerStats.readOnly.profile.gender : Gender.Male;
                    // The image is chosen by matching the good's type against the inventory's
                    // icon, hat and frame groups. Icons use the large size, and hats and frames
                    // use static images for the player's gender. Any other type, or a missing
                    // inventory, leaves the URL empty.
                    if (inventory != null)
                    {
                        if (goodsReward.type == inventory.iconsGroup.type)
                        {
                            imgUrl = inventory.GetIconUrl(goodsReward.id, IconSize.Large);
                        }
                        else if (goodsReward.type == inventory.hatsGroup.type)
                        {
                            imgUrl = inventory.GetHatStaticUrl(goodsReward.id, gender);
                        }
                        else if (goodsReward.type == inventory.framesGroup.type)
                        {
                            imgUrl = inventory.GetFrameStaticUrl(goodsReward.id, gender);
							// A frame gets an extra action image URL only when action items are
							// enabled and the config marks this good as one.
							if (GameConfig.instance.actionItemsEnabled
								&& GameConfig.instance.actionItemsConfig.IsActionItem(goodsReward))
							{
								actionImgUrl = GameConfig.instance.actionItemsConfig.GetActionImagesUrl(goodsReward);
							}
                        }
                    }

                    prizeSlot.Initialize(
						string.Empty, 
						imgUrl, 
						actionImgUrl, 
						string.Empty, 
						string.Empty, 
						FrameRarityData.instance.GetRarityOfGood(goodsReward));
					_prizeIcons.Add(prizeSlot);
                }
            }
        }
        
        private void InitializeNewGifts(List<int> newGiftsRewards)
        {
            if (newGiftsRewards == null || newGiftsRewards.Count == 0)
            {
                _newGiftsPanel.SetActive(false);
            }
            else
            {
                _newGiftsPanel.SetActive(true);

                // Same pooling again for gift icons; each gift id is turned into a string to look
                // up its image URL.
                var iconSlots = new List<PrizeIcon>();
                foreach (Transform child in _newGiftsContainer)
                {
                    var newGiftIcon = child.GetComponent<PrizeIcon>();
                    if (newGiftIcon != null)
                    {
                        iconSlots.Add(newGiftIcon);
                        newGiftIcon.gameObject.SetActive(false);
                    }
                }

                foreach (int newGift in newGiftsRewards)
                {
                    PrizeIcon iconSlot = null;
                    if (iconSlots.Count > 0)
                    {
                        iconSlot = iconSlots[iconSlots.Count - 1];
                        iconSlots.RemoveAt(iconSlots.Count - 1);
                        iconSlot.gameObject.SetActive(true);
                        iconSlot.transform.SetAsLastSibling();
                    }
                    else
                    {
                        iconSlot = Instantiate(_newGiftsPrefab.gameObject, _newGiftsContainer).GetComponent<PrizeIcon>();
                    }

                    iconSlot.Initialize(string.Empty, GameConfig.instance.gifts.GetGiftImageUrl(newGift.ToString()),
                        string.Empty, string.Empty, string.Empty);
                    _prizeIcons.Add(iconSlot);
                }
            }
        }

        private void InitializeButtonText(Kiss.Leagues.Reward reward)
        {
            if (reward.prizes.isEmpty)
            {
                // With no prizes the button only closes the dialog, so its label says Close
                // instead of Get reward.
                _buttonText.text = LocalizationData.instance.GetString("close", "Close");
            }
            else
            {
                _buttonText.text = LocalizationData.instance.GetString("take_reward", "Get reward");
            }
        }

        private void OnAnimationCompleted()
        {
            // The handle is cleared first so that OnHide won't try to stop a coroutine that has
            // already finished; the dialog then hides after 1 second.
            _prizesAnimationCoroutine = null;
            CoroutinesHost.DelayedInvoke(1.0f, Hide);
        }
        
        private void InitializeSuccessPanel()
        {
            // The diamond-status promo appears only if the feature is on, its config exists, the
            // player doesn't already have the status and didn't finish first; the success percent
            // from the config replaces {percent}.
            if (GameConfig.instance.superVipEnabled && GameConfig.instance.superVipConfig != null && !PlayerStats.readOnly.isSuperVip
                && _rewards.lastPlace != 1)
            {
                _successPanel.SetActive(true);
                _successText.textWithImages = LocalizationData.instance.GetString("unity_super_vip_success", "Players with diamond status win the league by <b>{percent}% more </b>")
                    .Replace("{percent}", GameConfig.instance.superVipConfig.successPercent.ToString());
            }
            else
            {
                _successPanel.SetActive(false);
            }
        }
    }
}
