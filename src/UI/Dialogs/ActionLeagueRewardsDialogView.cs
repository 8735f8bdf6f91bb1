/*
 * Builds the reward screen for one contest result. InitializeActionLeagueReward fills a banner
 * image, the place text and four prize panels (products, goods, new gifts, collection gifts), and
 * records each shown slot in _productsSlots or _prizeIcons. Each panel first reuses the children
 * already under its container as a pool and instantiates prefabs only when that pool runs out.
 * OnGetRewardPressed makes the model grant the reward, flies every recorded slot through
 * FlyingPrizesAnimator and hides the dialog one second after the flush completes; when nothing was
 * recorded it hides at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Mellemex.Utils;
using Kiss.Advertisement;
using Kiss.Artifacts;
using Kiss.Basic;
using Kiss.Config;
using Kiss.Stats;
using Kiss.UI.Common;
using Kiss.UI.Contest;
using Kiss.UI.Effects;
using Kiss.UI.Leagues;
using Kiss.Utils;

namespace Kiss.UI.Dialogs
{
	public class ActionLeagueRewardsDialogView : AnimatedAppearDialogView<ActionLeagueRewardsDialog>
	{
		[SerializeField] private RemoteRawImage _actionRoleRewardImage;
		[SerializeField] private Text _actionRoleRewardPlaceCount;
		[SerializeField] private GameObject _ribbon;
		[SerializeField] private GameObject _title;
		[SerializeField] private GameObject _rays;
		[SerializeField] private Text _placeRewardText;

		[SerializeField] private GameObject _productsPanel;
		[SerializeField] private Transform _productsContainer;
		[SerializeField] private ProductRewardSlot _productSlotPrefab;

		[SerializeField] private GameObject _goodsPanel;
		[SerializeField] private Transform _goodsContainer;
		[SerializeField] private PrizeIcon _goodsPrefab;

		[SerializeField] private GameObject _newGiftsPanel;
		[SerializeField] private Transform _newGiftsContainer;
		[SerializeField] private PrizeIcon _newGiftsPrefab;

		[SerializeField] private GameObject _collectionGiftsPanel;
		[SerializeField] private Transform _collectionGiftsContainer;
		[SerializeField] private PrizeIconWithCounter _collectionGiftsPrefab;

		[SerializeField] private Text _getRewardButtonText;
		[SerializeField] private Button _okButton;

		/// <summary>
		/// Handle of the flush coroutine. OnHide stops it if the dialog closes early, and
		/// OnAnimationCompleted clears it.
		/// </summary>
		private Coroutine _prizesAnimationCoroutine;
		/// <summary>
		/// These lists hold the slots shown for the current reward; when both are empty,
		/// OnGetRewardPressed has nothing to animate.
		/// </summary>
		private List<ProductRewardSlot> _productsSlots = new List<ProductRewardSlot>();
		private List<PrizeIcon> _prizeIcons = new List<PrizeIcon>();
		private ContestReward _reward;

		public void InitializeActionLeagueReward(ContestReward reward)
		{
			_reward = reward;

			// The view is reused across rewards, so the lists are cleared here; otherwise the
			// slots from a previous reward would be animated again.
			_productsSlots.Clear();
			_prizeIcons.Clear();

			InitializeActionImage(reward);
			InitializePlace(reward);
			InitializeProducts(reward.rewards.products);
			InitializeGoods(reward.rewards);
			InitializeNewGifts(reward.rewards.newGifts);
			InitializeCollectionGifts(reward.rewards.collectionGifts);
		}

		public void OnGetRewardPressed()
		{
			// A visible coins panel is warned before GetReward adds coins to the stats, and only
			// when the reward's products include coins.
			if(CoinsPanel.currentVisible != null && _reward != null && _reward.rewards != null && _reward.rewards.products != null)
			{
				if(_reward.rewards.products.Any(x => x.productId == ProductType.Coins))
				{
					CoinsPanel.currentVisible.WillManuallyChangeValue();
				}
			}

			// The reward is granted before any animation starts, so the prizes are kept even if
			// the dialog is hidden mid-flight.
			_model.GetReward();

			// With no slots there is nothing to fly, so the dialog closes at once and skips the
			// ad.
			if(_productsSlots.Count == 0 && _prizeIcons.Count == 0)
			{
				Hide();
				return;
			}

			// The interstitial appears only when the "interstitial_reward" ad point is active and
			// its probability check passes.
			if(SingletonMonoBehaviour<Advertising>.instance.IsAdPointActive("interstitial_reward") && SingletonMonoBehaviour<Advertising>.instance.CheckAdProbability("interstitial_reward"))
			{
				SingletonMonoBehaviour<Advertising>.instance.ShowStaticAds("interstitial_reward");
			}

			// OK stays disabled while the prizes fly, which blocks a second press; OnShow enables
			// it again.
			_okButton.interactable = false;

			foreach(var productSlot in _productsSlots)
			{
				// Each product slot flies its own count from the position of its icon.
				SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Animate(productSlot.productType, productSlot.icon.rectTransform, productSlot.count, null);
			}

			foreach(var prize in _prizeIcons)
			{
				// Every prize icon flies with a count of 1, including collection gifts that show a
				// counter, because PrizeIconWithCounter icons are stored in the same list.
				SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Animate(prize.image.url, "all", prize.image.rectTransform, 1, null);
			}

			// OnAnimationCompleted runs when the flushed animations finish.
			_prizesAnimationCoroutine = SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Flush(OnAnimationCompleted);
		}

		private void InitializeActionImage(ContestReward reward)
		{
			string stringTemplate = GameConfig.instance.contestAction.rewardImageTemplate;

			// Places 1 to 3 count as placed. For example, place 2 puts "2" into the image URL,
			// while place 0 or place 5 puts "0".
			bool isPlacedReward = reward.rewards.place > 0 && reward.rewards.place <= 3;
			// The template's {resolution}, {league} and {place} tokens are filled with the current
			// resolution name, the contest id and the place.
			string imageUrl = stringTemplate.Replace("{resolution}", Kiss.Utils.Resolution.currentName).Replace("{league}", reward.contestId).Replace("{place}", isPlacedReward ? reward.rewards.place.ToString() : "0");

			_actionRoleRewardImage.Load(imageUrl, 0.3f, null, null);

			// Rays appear only for first and second place, not for third.
			_rays.SetActive(reward.rewards.place == 1 || reward.rewards.place == 2);
			_actionRoleRewardPlaceCount.text = reward.rewards.place.ToString();
			// The numeric place badge is shown only outside the top three. Place 7, for example,
			// shows "7" on top of the generic "0" image.
			_actionRoleRewardPlaceCount.transform.parent.gameObject.SetActive(!isPlacedReward);
		}

		private void InitializePlace(ContestReward reward)
		{
			string rewardText = string.Empty, rewardButtonText = string.Empty;
			bool isPlacedReward = reward.rewards.place > 0 && reward.rewards.place <= 3;

			_ribbon.SetActive(isPlacedReward);
			_title.SetActive(!isPlacedReward);

			// A missing contestAction config or an unknown league id leaves the title empty, so
			// {leaguetitle} is replaced with an empty string.
			var actionLeague = GameConfig.instance.contestAction != null ? GameConfig.instance.contestAction.GetLeagueById(reward.contestId) : null;
			var actionLeagueTitle = actionLeague != null ? actionLeague.namePrepositional : string.Empty;

			// A placed reward gets congratulation text that includes the place number. Any other
			// place gets the no-place text and its own button caption.
			if(isPlacedReward)
			{
				rewardText = LocalizationData.instance.GetString("unity_action_reward_description", "<b>Congratulations!</b>\nYou took the {place} place in {leaguetitle}!").Replace("{place}", reward.rewards.place.ToString()).Replace("{leaguetitle}", actionLeagueTitle);
				rewardButtonText = LocalizationData.instance.GetString("contest_take_reward", "Take reward");
			}
			else
			{
				rewardText = LocalizationData.instance.GetString("unity_action_reward_no_place", "Unfortunately, you did not score the correct score in \"{leaguetitle}\". Try it next time!").Replace("{leaguetitle}", actionLeagueTitle);
				rewardButtonText = LocalizationData.instance.GetString("contest_take_no_reward", "ОК");
			}

			_placeRewardText.text = rewardText;
			_getRewardButtonText.text = rewardButtonText;
		}

		private void InitializeProducts(List<RewardProduct> productRewards)
		{
			// Only a null list hides the panel. An empty list leaves the panel visible with every
			// pooled slot deactivated.
			if(productRewards == null)
			{
				_productsPanel.SetActive(false);
				return;
			}

			_productsPanel.SetActive(true);

			// Every existing slot child is collected and deactivated. Slots that get reused are
			// reactivated, and any left over stay hidden.
			var pool = new List<ProductRewardSlot>();

			foreach(Transform child in _productsContainer)
			{
				var prize = child.GetComponent<ProductRewardSlot>();
				if(prize != null)
				{
					pool.Add(prize);
					prize.gameObject.SetActive(false);
				}
			}

			foreach(var prize in productRewards)
			{
				ProductRewardSlot slot = null;
				if(pool.Count > 0)
				{
					// Slots are taken from the end of the pool, and SetAsLastSibling moves each
					// reused one to the end so the visible order follows the reward order.
					slot = pool[pool.Count - 1];
					pool.RemoveAt(pool.Count - 1);
					slot.gameObject.SetActive(true);
					slot.transform.SetAsLastSibling();
				}
				else
				{
					// Slots created here stay under the container and become part of the pool the
					// next time the panel is filled.
					slot = GameObject.Instantiate(_productSlotPrefab.gameObject, _productsContainer).GetComponent<ProductRewardSlot>();
				}

				slot.Initialize(prize.productId, (int)prize.count, ProductSize.small);
				_productsSlots.Add(slot);
			}
		}

		private void InitializeGoods(ContestPrizes prizes)
		{
			// A null or empty goods list hides the panel.
			var goodsPrizes = prizes.GetAllGoods();

			if(goodsPrizes == null || goodsPrizes.Count == 0)
			{
				_goodsPanel.SetActive(false);
				return;
			}

			_goodsPanel.SetActive(true);

			var pool = new List<PrizeIcon>();

			foreach(Transform child in _goodsContainer)
			{
				var prize = child.GetComponent<PrizeIcon>();
				if(prize != null)
				{
					pool.Add(prize);
					prize.gameObject.SetActive(false);
				}
			}

			foreach(var prize in goodsPrizes)
			{
				PrizeIcon icon = null;

				if(pool.Count > 0)
				{
					icon = pool[pool.Count - 1];
					pool.RemoveAt(pool.Count - 1);
					icon.gameObject.SetActive(true);
					icon.transform.SetAsLastSibling();
				}
				else
				{
					icon = GameObject.Instantiate(_goodsPrefab.gameObject, _goodsContainer).GetComponent<PrizeIcon>();
				}

				string iconUrl = string.Empty;
				InventoryConfig inventory = GameConfig.instance.inventory;
				// Gender falls back to Male when the player has no profile, and it is used only
				// for hat and frame URLs.
				Gender gender = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile != null ? ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.gender : Gender.Male;
				// The icon URL comes from matching the prize type against the inventory group
				// types. A missing inventory config or any other type leaves the URL empty.
				if(inventory != null && prize.type == inventory.iconsGroup.type)
				{
					iconUrl = inventory.GetIconUrl(prize.id, IconSize.Large);
				}
				else if(inventory != null && prize.type == inventory.hatsGroup.type)
				{
					iconUrl = inventory.GetHatStaticUrl(prize.id, gender);
				}
				else if(inventory != null && prize.type == inventory.framesGroup.type)
				{
					iconUrl = inventory.GetFrameStaticUrl(prize.id, gender);
				}

				string title;
				// The title depends on the Artifact type alone: any type other than Frames or Hats
				// is labelled as an icon.
				if(prize.type == Artifact.Type.Frames)
				{
					title = LocalizationData.instance.GetString("frame", "Frame");
				}
				else if(prize.type == Artifact.Type.Hats)
				{
					title = LocalizationData.instance.GetString("hat", "Hat");
				}
				else
				{
					title = LocalizationData.instance.GetString("icon", "Icon");
				}

				string prizeTimeLeft = string.Empty;
				// This is the number of seconds left until finishTime. For example, a finishTime
				// 3600 seconds ahead gives 3600, formatted by FormatTimeLeft(2). A zero or
				// negative result shows no time.
				long leftTime = prize.finishTime - (long)DateUtils.ConvertToUnixTimestamp(DateTime.Now);
				if(leftTime > 0)
				{
					prizeTimeLeft = LocalizationData.instance.GetString("unity_reward_time", ":time: time: {time}").Replace("{time}", TimeSpan.FromSeconds(leftTime).FormatTimeLeft(2));
				}

				string prizeLevel = string.Empty;
				// The level line appears only for levels above zero.
				if(prize.level > 0)
				{
					prizeLevel = LocalizationData.instance.GetString("unity_reward_level", "level {value}").Replace("{value}", prize.level.ToString());
				}

				icon.Initialize(title, iconUrl, string.Empty, prizeTimeLeft, prizeLevel, FrameRarityData.instance.GetRarityOfGood(prize));
				_prizeIcons.Add(icon);
			}
		}

		private void InitializeNewGifts(List<int> newGiftsRewards)
		{
			if(newGiftsRewards == null || newGiftsRewards.Count == 0)
			{
				_newGiftsPanel.SetActive(false);
				return;
			}

			_newGiftsPanel.SetActive(true);

			var pool = new List<PrizeIcon>();

			foreach(Transform child in _newGiftsContainer)
			{
				var prize = child.GetComponent<PrizeIcon>();
				if(prize != null)
				{
					pool.Add(prize);
					prize.gameObject.SetActive(false);
				}
			}

			foreach(var giftId in newGiftsRewards)
			{
				PrizeIcon icon = null;

				if(pool.Count > 0)
				{
					icon = pool[pool.Count - 1];
					pool.RemoveAt(pool.Count - 1);
					icon.gameObject.SetActive(true);
					icon.transform.SetAsLastSibling();
				}
				else
				{
					icon = GameObject.Instantiate(_newGiftsPrefab.gameObject, _newGiftsContainer).GetComponent<PrizeIcon>();
				}

				// The gift id is turned into a string to look up its image. A missing gifts config
				// gives an empty URL, and new gifts are passed a rarity of 0.
				icon.Initialize(LocalizationData.instance.GetString("gift", "Gift"), GameConfig.instance.gifts != null ? GameConfig.instance.gifts.GetGiftImageUrl(giftId.ToString()) : string.Empty, string.Empty, string.Empty, string.Empty, 0);
				_prizeIcons.Add(icon);
			}
		}

		private void InitializeCollectionGifts(List<GiftPack> collectionGifts)
		{
			if(collectionGifts == null || collectionGifts.Count == 0)
			{
				_collectionGiftsPanel.SetActive(false);
				return;
			}

			_collectionGiftsPanel.SetActive(true);

			var pool = new List<PrizeIconWithCounter>();

			foreach(Transform child in _collectionGiftsContainer)
			{
				var prize = child.GetComponent<PrizeIconWithCounter>();
				if(prize != null)
				{
					pool.Add(prize);
					prize.gameObject.SetActive(false);
				}
			}

			foreach(var gift in collectionGifts)
			{
				PrizeIconWithCounter icon = null;

				if(pool.Count > 0)
				{
					icon = pool[pool.Count - 1];
					pool.RemoveAt(pool.Count - 1);
					icon.gameObject.SetActive(true);
					icon.transform.SetAsLastSibling();
				}
				else
				{
					icon = GameObject.Instantiate(_collectionGiftsPrefab.gameObject, _collectionGiftsContainer).GetComponent<PrizeIconWithCounter>();
				}

				// The gift count is cast to int for the counter shown on the icon.
				icon.Initialize(string.Empty, GameConfig.instance.gifts.GetGiftImageUrl(gift.giftId.ToString()), (int)gift.count);
				_prizeIcons.Add(icon);
			}
		}

		public override void OnShow()
		{
			// This re-enables OK, which was disabled during the previous reward press.
			_okButton.interactable = true;

			base.OnShow();
		}

		public override void OnHide()
		{
			base.OnHide();

			// Stopping the flush coroutine leaves no animation running for a dialog that was
			// hidden early.
			if(_prizesAnimationCoroutine != null)
			{
				CoroutinesHost.StopCoroutine(_prizesAnimationCoroutine);
				_prizesAnimationCoroutine = null;
			}
		}

		private void OnAnimationCompleted()
		{
			_prizesAnimationCoroutine = null;

			// The dialog waits one second after the prizes land and then hides itself.
			CoroutinesHost.DelayedInvoke(1f, Hide);
		}
	}
}
