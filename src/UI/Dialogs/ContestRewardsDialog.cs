/*
 * Shows a finished contest's result and prizes, and claims them when the player confirms. The
 * dialog receives the ContestReward as its show parameter and passes it to the view. The view
 * fills one panel per prize kind, reusing slot objects already under each container before
 * instantiating new ones, and records every filled slot for the fly-out animation. On the reward
 * button the model grants prizes locally, drops the reward from contest stats and starts the
 * server accept request. The view then animates the recorded slots and hides itself one second
 * after the animation finishes.
 */
using Kiss;
using Kiss.Artifacts;
using Kiss.Basic;
using Kiss.Config;
using Kiss.Network;
using Kiss.Stats;
using Kiss.UI.Common;
using Kiss.UI.Contest;
using Kiss.UI.Effects;
using Kiss.UI.Leagues;
using Kiss.Utils;
using Newtonsoft.Json.Linq;
using Mellemex.Utils;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
    [DialogResource("ContestRewardsDialog", typeof(ContestRewardsDialogView))]
    public class ContestRewardsDialog : ADialogWithStatistics<ContestRewardsDialogView>
    {
        private ContestReward _reward;

        public override int queueWeight { get { return 10; } }

        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            // The reward is read only after base show completes; a parameter that is not a
            // ContestReward becomes null.
            yield return state.SafeContinue(base.OnShow(state, parameter));

			_reward = parameter as ContestReward;
            _view.InitializeContestReward(_reward);
        }

        /// <summary>
        /// Prizes are added to local stats and the reward is removed from the pending list first.
        /// Reward-change listeners are notified next, and the accept request for this contest code,
        /// built earlier, is started last.
        /// </summary>
        public void GetReward()
        {
            _game.playerStats.AddContestPrizes(_reward.rewards);
			_game.playerStats.contestStats.rewards.Remove(_reward);

            var task = new FunctionalTaskWithResultAndParameter<JObject, ContestAcceptPrizeRequest>(_game.backendConnection.SendServerRequestAsync<ContestAcceptPrizeRequest, JObject>,
                new ContestAcceptPrizeRequest { id = _reward.contestCode });

			if (ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.contestStats.onRewardChanged != null)
			{
				ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.contestStats.onRewardChanged.Invoke();
		    }

            task.Start();
        }
    }

    public class ContestRewardsDialogView : AnimatedAppearDialogView<ContestRewardsDialog>
    {
        [SerializeField]
        private RemoteRawImage _contestImage;
        [SerializeField]
        private Text _contestPlaceText;
        [SerializeField]
        private Text _placeRewardText;
        [SerializeField]
        private GameObject _productsPanel;
        [SerializeField]
        private Transform _productsContainer;
        [SerializeField]
        private ProductRewardSlot _productSlotPrefab;
        [SerializeField]
        private GameObject _goodsPanel;
        [SerializeField]
        private Transform _goodsContainer;
        [SerializeField]
        private PrizeIcon _goodsPrefab;
        [SerializeField]
        private GameObject _newGiftsPanel;
        [SerializeField]
        private Transform _newGiftsContainer;
        [SerializeField]
        private PrizeIcon _newGiftsPrefab;
        [SerializeField]
        private GameObject _collectionGiftsPanel;
        [SerializeField]
        private Transform _collectionGiftsContainer;
        [SerializeField]
        private PrizeIconWithCounter _collectionGiftsPrefab;
        [SerializeField]
        private Text _getRewardButtonText;
        [SerializeField]
        private Button _okButton;

        private List<ProductRewardSlot> _productsSlots = new List<ProductRewardSlot>();
        private List<PrizeIcon> _prizeIcons = new List<PrizeIcon>();
        private Coroutine _prizesAnimationCoroutine;

        private ContestReward _reward;



        /// <summary>
        /// The tracking lists are cleared first so that only this reward's slots are animated. The
        /// product, goods and gift steps append to them, and the image and place steps do not.
        /// </summary>
        public void InitializeContestReward(ContestReward reward)
        {
            _reward = reward;

            _productsSlots.Clear();
            _prizeIcons.Clear();

            InitializeContestImage(reward);
            InitializePlace(reward);
            InitializeProducts(reward.rewards.products);
            InitializeGoods(reward.rewards);
            InitializeNewGifts(reward.rewards.newGifts);
            InitializeCollectionGifts(reward.rewards.collectionGifts);

        }

        public void OnGetRewardPressed()
        {
			// The visible coins panel is flagged before GetReward grants the coins, and only when
			// some product is coins.
			if (CoinsPanel.currentVisible != null && _reward != null && _reward.rewards != null && _reward.rewards.products != null)
			{
				if (_reward.rewards.products.Any(x => x.productId == ProductType.Coins))
				{
					CoinsPanel.currentVisible.WillManuallyChangeValue();
				}
			}

            _model.GetReward();

            // With nothing to animate, such as a no-prize result where every list is empty, the
            // dialog closes at once and the ad check is skipped.
            if (_productsSlots.Count == 0 && _prizeIcons.Count == 0)
            {
                Hide();
                return;
            }

			// The interstitial shows only when its ad point is active and the probability check
			// for the same point passes.
			if (SingletonMonoBehaviour<global::Kiss.Advertisement.Advertising>.instance.IsAdPointActive("interstitial_reward") &&
				SingletonMonoBehaviour<global::Kiss.Advertisement.Advertising>.instance.CheckAdProbability("interstitial_reward"))
			{
				SingletonMonoBehaviour<global::Kiss.Advertisement.Advertising>.instance.ShowStaticAds("interstitial_reward");
			}

			// Blocks further presses while prizes fly; OnShow re-enables the button.
			_okButton.interactable = false;

            foreach (var _productsSlot in _productsSlots)
            {
                SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Animate(
                    _productsSlot.productType,
                    _productsSlot.icon.rectTransform,
                    _productsSlot.count);
            }

            // Each prize icon flies under the "all" key with count 1, while product slots above
            // fly with their own type and count.
            foreach (var _prizeIcon in _prizeIcons)
            {
                SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Animate(
                    _prizeIcon.image.url,
                    "all",
                    _prizeIcon.image.rectTransform,
                    1);
            }

            // The coroutine handle is kept so that OnHide can stop it; OnAnimationCompleted clears
            // it.
            _prizesAnimationCoroutine = SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Flush(OnAnimationCompleted);


        }

        /// <summary>
        /// The image loads only when contests config exists, but the place number is always
        /// written, e.g. place 3 shows "3".
        /// </summary>
        private void InitializeContestImage(ContestReward reward)
        {
            if (GameConfig.instance.contests != null)
            {
                _contestImage.Load(GameConfig.instance.contests.GetContestImageUrl(reward.contestId));
            }
            _contestPlaceText.text = reward.rewards.place.ToString();
        }

        /// <summary>
        /// A place above zero picks the prize text with {place} and {name} replaced, e.g. place 2
        /// puts "2" in the text, plus the take-reward button label. Zero or below picks the
        /// no-prize text and an OK label. The name stays empty when the contest can't be found.
        /// </summary>
        private void InitializePlace(ContestReward reward)
        {
            string text = string.Empty;
            string button = string.Empty;

            if (reward.rewards.place > 0)
            {
                string name = string.Empty;
                global::Kiss.Config.Contest contest = GameConfig.instance.contests != null ? GameConfig.instance.contests.GetContestById(reward.contestId) : null;
                if (contest != null)
                {
                    name = contest.name;
                }

                text = LocalizationData.instance.GetString("contest_reward_prize", "You get a reward for the {place} place in the event \"{name}\"")
                    .Replace("{place}", reward.rewards.place.ToString())
                    .Replace("{name}", name);

                button = LocalizationData.instance.GetString("contest_take_reward", "Take reward");
            }
            else
            {
                text = LocalizationData.instance.GetString("contest_reward_no_prize", "The event is complete! Next time, score more points to take one of the prizes.");

                button = LocalizationData.instance.GetString("contest_take_no_reward", "ОК");
            }

            _placeRewardText.text = text;
            _getRewardButtonText.text = button;
        }

        /// <summary>
        /// A null list hides the panel, but an empty list keeps it visible with every slot
        /// deactivated. Existing children that carry a ProductRewardSlot are deactivated and
        /// pooled, and children without one are left untouched.
        /// </summary>
        private void InitializeProducts(List<RewardProduct> productRewards)
        {
            if (productRewards == null)
            {
                _productsPanel.SetActive(false);
                return;
            }

            _productsPanel.SetActive(true);

            var slots = new List<ProductRewardSlot>();
            foreach (Transform child in _productsContainer)
            {
                var slot = child.GetComponent<ProductRewardSlot>();
                if (slot != null)
                {
                    slots.Add(slot);
                    slot.gameObject.SetActive(false);
                }
            }

            foreach (var rewardProduct in productRewards)
            {
                ProductRewardSlot slot = null;
                if (slots.Count > 0)
                {
                    // Pooled slots are taken from the end and moved to last sibling, so the
                    // display order follows reward order; new slots are instantiated once the pool
                    // runs out.
                    slot = slots[slots.Count - 1];
                    slots.RemoveAt(slots.Count - 1);
                    slot.gameObject.SetActive(true);
                    slot.transform.SetAsLastSibling();
                }
                else
                {
                    slot = Instantiate(_productSlotPrefab.gameObject, _productsContainer).GetComponent<ProductRewardSlot>();
                }

                slot.Initialize(rewardProduct.productId, (int)rewardProduct.count, ProductSize.small);
                _productsSlots.Add(slot);
            }
        }

        private void InitializeGoods(ContestPrizes prizes)
        {
            // A null or empty goods list hides the panel. Slot pooling then works as in
            // InitializeProducts.
            var expiredGoods = prizes.GetAllGoods();

            if (expiredGoods == null || expiredGoods.Count == 0)
            {
                _goodsPanel.SetActive(false);
                return;
            }

            _goodsPanel.SetActive(true);

            var prizeIcons = new List<PrizeIcon>();
            foreach (Transform child in _goodsContainer)
            {
                var slot = child.GetComponent<PrizeIcon>();
                if (slot != null)
                {
                    prizeIcons.Add(slot);
                    slot.gameObject.SetActive(false);
                }
            }

            foreach (var expiredGood in expiredGoods)
            {
                PrizeIcon slot = null;
                if (prizeIcons.Count > 0)
                {
                    slot = prizeIcons[prizeIcons.Count - 1];
                    prizeIcons.RemoveAt(prizeIcons.Count - 1);
                    slot.gameObject.SetActive(true);
                    slot.transform.SetAsLastSibling();
                }
                else
                {
                    slot = Instantiate(_goodsPrefab.gameObject, _goodsContainer).GetComponent<PrizeIcon>();
                }

                string icon = string.Empty;

                var inventory = GameConfig.instance.inventory;
                var gender = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile != null ? ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.gender : Gender.Male;

                // The icon URL is chosen by matching the good's type to the inventory group types.
                // With no inventory or no match, the icon stays empty.
                if (inventory != null && expiredGood.type == inventory.iconsGroup.type)
                {
                    icon = inventory.GetIconUrl(expiredGood.id, IconSize.Large);
                }
                else if (inventory != null && expiredGood.type == inventory.hatsGroup.type)
                {
                    icon = inventory.GetHatStaticUrl(expiredGood.id, gender);
                }
                else if (inventory != null && expiredGood.type == inventory.framesGroup.type)
                {
                    icon = inventory.GetFrameStaticUrl(expiredGood.id, gender);
                }

                string type = string.Empty;

                // Frames and Hats get their own labels; every other type is labelled Icon.
                if (expiredGood.type == Artifact.Type.Frames)
                {
                    type = LocalizationData.instance.GetString("frame", "Frame");
                }
                else if (expiredGood.type == Artifact.Type.Hats)
                {
                    type = LocalizationData.instance.GetString("hat", "Hat");
                }
                else
                {
                    type = LocalizationData.instance.GetString("icon", "Icon");
                }

                slot.Initialize(type, icon, expiredGood.finishTime, (int)expiredGood.level, FrameRarityData.instance.GetRarityOfGood(expiredGood));
                _prizeIcons.Add(slot);
            }
        }

        /// <summary>
        /// Gift ids become strings for the image lookup; a missing gifts config leaves the URL
        /// empty, and the other three text fields stay empty.
        /// </summary>
        private void InitializeNewGifts(List<int> newGiftsRewards)
        {
            if (newGiftsRewards == null || newGiftsRewards.Count == 0)
            {
                _newGiftsPanel.SetActive(false);
                return;
            }

            _newGiftsPanel.SetActive(true);

            var slots = new List<PrizeIcon>();
            foreach (Transform child in _newGiftsContainer)
            {
                var slot = child.GetComponent<PrizeIcon>();
                if (slot != null)
                {
                    slots.Add(slot);
                    slot.gameObject.SetActive(false);
                }
            }

            foreach (var newGift in newGiftsRewards)
            {
                PrizeIcon slot = null;
                if (slots.Count > 0)
                {
                    slot = slots[slots.Count - 1];
                    slots.RemoveAt(slots.Count - 1);
                    slot.gameObject.SetActive(true);
                    slot.transform.SetAsLastSibling();
                }
                else
                {
                    slot = Instantiate(_newGiftsPrefab.gameObject, _newGiftsContainer).GetComponent<PrizeIcon>();
                }

                slot.Initialize(LocalizationData.instance.GetString("gift", "Gift"), GameConfig.instance.gifts != null ? GameConfig.instance.gifts.GetGiftImageUrl(newGift.ToString()) : string.Empty, string.Empty, string.Empty, string.Empty, 0);
                _prizeIcons.Add(slot);
            }
        }

        /// <summary>
        /// Packs use the counter slot with an empty label and the pack's count. They go into
        /// _prizeIcons, so each pack flies once with count 1 whatever its count.
        /// </summary>
        private void InitializeCollectionGifts(List<GiftPack> collectionGifts)
        {
            if (collectionGifts == null || collectionGifts.Count == 0)
            {
                _collectionGiftsPanel.SetActive(false);
                return;
            }

            _collectionGiftsPanel.SetActive(true);

            var slots = new List<PrizeIconWithCounter>();
            foreach (Transform child in _collectionGiftsContainer)
            {
                var slot = child.GetComponent<PrizeIconWithCounter>();
                if (slot != null)
                {
                    slots.Add(slot);
                    slot.gameObject.SetActive(false);
                }
            }

            foreach (var collectionGift in collectionGifts)
            {
                PrizeIconWithCounter slot = null;
                if (slots.Count > 0)
                {
                    slot = slots[slots.Count - 1];
                    slots.RemoveAt(slots.Count - 1);
                    slot.gameObject.SetActive(true);
                    slot.transform.SetAsLastSibling();
                }
                else
                {
                    slot = Instantiate(_collectionGiftsPrefab.gameObject, _collectionGiftsContainer).GetComponent<PrizeIconWithCounter>();
                }

                slot.Initialize(string.Empty, GameConfig.instance.gifts.GetGiftImageUrl(collectionGift.giftId.ToString()), (int)collectionGift.count);
                _prizeIcons.Add(slot);
            }
        }

		/// <summary>
		/// Re-enables the OK button that OnGetRewardPressed disabled, before base show runs.
		/// </summary>
		public override void OnShow()
		{
			_okButton.interactable = true;
			base.OnShow();
		}

		/// <summary>
		/// Stopping the flush here means that a dialog closed early never reaches
		/// OnAnimationCompleted or its delayed Hide.
		/// </summary>
		public override void OnHide()
        {
            base.OnHide();
            if (_prizesAnimationCoroutine != null)
            {
                CoroutinesHost.StopCoroutine(_prizesAnimationCoroutine);
                _prizesAnimationCoroutine = null;
            }
        }

        /// <summary>
        /// The handle is cleared so that OnHide won't stop a finished coroutine; the hide follows
        /// after one second.
        /// </summary>
        private void OnAnimationCompleted()
        {
            _prizesAnimationCoroutine = null;
            CoroutinesHost.DelayedInvoke(1f, Hide);
        }
    }
}
