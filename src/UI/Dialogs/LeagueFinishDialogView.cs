/*
 * Renders the two-page league-finish dialog. Initialize fills page A with the league title and
 * cup, the participant list scrolled toward the local player, and a lootbox styled by reward tier,
 * then binds the main button to requesting the reward or to closing. After the model's request
 * succeeds, InitializeRewards fills page B with frames, goods, products and gifts. ShowSecondPage
 * then switches pages, opens the lootbox, starts a resize loop and rebinds the button so the
 * products fly into the scene before hiding. OnHide stops both coroutines held here.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Mellemex.Utils;
using Kiss.Config;
using Kiss.Artifacts;
using Kiss.Leagues;
using Kiss.Network;
using Kiss.Player;
using Kiss.Stats;
using Kiss.UI.Effects;
using Kiss.UI.CoinsStore;
using Kiss.UI.Leagues;
using Kiss.UI.Shop;
using Kiss.Utils;
using Lootbox = Kiss.Leagues.Lootbox;

namespace Kiss.UI.Dialogs
{
	public class LeagueFinishDialogView : AnimatedAppearDialogView<LeagueFinishDialog>
	{
		[Header("Components")]
		[SerializeField] Text _leagueName;
		[SerializeField] RemoteRawImage _leagueIcon;
		[SerializeField] Text _playersListTitle;
		[SerializeField] ScrollRect _playersScroll;
		[SerializeField] Text _congratsText;
		[Space]
        [SerializeField] TextWithImages _rewardCostText;
        [SerializeField] RectTransform _rewardCostBlock;
		[Space]
        [SerializeField] Animator _pageAnimator;
		[SerializeField] LeagueFinishLootbox _lootbox;
        [SerializeField] Button _getRewardsBtn;
		[SerializeField] Text _getRewardBtnTxt;
		[SerializeField] Button _hideBtn;

		[Header("Blocks")]
		[SerializeField] RectTransform _dialogRect;
		[Space]
		[SerializeField] RectTransform _pageA;
		[SerializeField] Transform _leagueTitleBlock;
		[SerializeField] Transform _partyListBlock;
		[SerializeField] Transform _congratsBlock;
		[Space]
		[SerializeField] RectTransform _pageB;
		[SerializeField] Transform _lootboxValueBlock;
		[SerializeField] Transform _rareRewardsBlock;
		[SerializeField] Transform _frameBlock;
		[SerializeField] Transform _goodsBlock;
		[SerializeField] Transform _commonRewardBlock;
		[Space]
		[SerializeField] RectTransform _footer;
		[SerializeField] Transform _lootboxBlock;

		[Header("Assets")]
		[SerializeField] RatingPlayerSlot _playerSlot;
		[Space]
		[SerializeField] CollectionItemPreviewSlot _frameSlot;
		[SerializeField] PrizeIcon _goodsSlot;
		[SerializeField] ProductSlotWithHint _productSlot;
		[SerializeField] PrizeIcon _prizeSlot;

		[Header("Parammeteres")]
		[SerializeField] float _animationSpeed = 3f;

		/// <summary>
		/// Participant slots created by InitializePlayers, one per RewardUser.
		/// </summary>
		List<RatingPlayerSlot> _playerWidgets = new List<RatingPlayerSlot>();
		/// <summary>
		/// Product slots built by InitializeProducts; AnimateProducts flies each one, and
		/// GetProductImageFromSceneByType searches them for icons.
		/// </summary>
		List<ProductSlotWithHint> _productWidgets	= new List<ProductSlotWithHint>();
		/// <summary>
		/// Tier set by InitializeLootbox; None sends Initialize down the close-only button path.
		/// </summary>
		LeagueFinishLootbox.LootboxType lootboxType;
		/// <summary>
		/// Handle from FlyingPrizesAnimator.Flush, set by AnimateProducts.
		/// </summary>
		Coroutine _prizeAnimationCoroutine;
		/// <summary>
		/// Endless ResizeDialog loop started by ShowSecondPage; only OnHide ends it.
		/// </summary>
		Coroutine _dialogResizeCoroutine;
		/// <summary>
		/// Previous league id from the Reward, sent back to the model when the reward is requested.
		/// </summary>
		int leagueId;
		/// <summary>
		/// Animator trigger that moves the dialog from page A to page B.
		/// </summary>
		const string _showSecondKey	= "ShowSecond";

		/// <summary>
		/// Must run before any reward request, because leagueId and lootboxType set here drive the
		/// button handlers. Example: a Bronze tier binds OnGetRewardButtonPressed with "Get
		/// reward"; an unrecognised tier binds HideAndGetReward with "Close".
		/// </summary>
		public void Initialize(Reward leagueReward)
		{
			leagueId = leagueReward.prevLeagueId;

			InitializeLeagueTitle(leagueReward.prevLeagueId);
			InitializePlayers(leagueReward.users);
			// lootboxType is assigned inside this call, so it has to come before the branch below
			// reads it.
			InitializeLootbox(leagueReward.prizes.lootboxType);
			_playersListTitle.text = LocalizationData.instance.GetString("participant_list", "List of participants");

			// Clearing first means a repeated Initialize leaves exactly one handler on the button.
			_getRewardsBtn.onClick.RemoveAllListeners();
			if (lootboxType != LeagueFinishLootbox.LootboxType.None)
			{
				_getRewardsBtn.onClick.AddListener(OnGetRewardButtonPressed);
				_getRewardBtnTxt.text = LocalizationData.instance.GetString("get_reward", "Get reward");
			}
			else
			{
				_getRewardsBtn.onClick.AddListener(HideAndGetReward);
				_getRewardBtnTxt.text = LocalizationData.instance.GetString("close", "Close");
			}
		}

		public override void OnShow()
		{
			base.OnShow();
		}

		/// <summary>
		/// Ends the pending manual coins change begun in OnGetRewardButtonPressed, then stops both
		/// coroutines and nulls their handles so a later hide does not stop stale ones.
		/// </summary>
		public override void OnHide()
		{
			if(CoinsPanel.currentVisible != null)
			{
				CoinsPanel.currentVisible.CancelManualChanging();
			}

			if(_prizeAnimationCoroutine != null)//Deny Flush if dialog is destroyed before flush complete
			{
				StopCoroutine(_prizeAnimationCoroutine);
			}
			_prizeAnimationCoroutine = null;

			// ResizeDialog never ends on its own, so it is stopped here.
			if(_dialogResizeCoroutine != null)
			{
				StopCoroutine(_dialogResizeCoroutine);
			}
			_dialogResizeCoroutine = null;

			base.OnHide();
		}

		#region Rewards 
		/// <summary>
		/// The model calls this only with a non-null, non-empty result; the null check here guards
		/// only the goods branch, and later lines read lootboxPrizes directly. The rare-rewards
		/// block is hidden when there are no goods.
		/// </summary>
		public void InitializeRewards(Lootbox.Prizes lootboxPrizes)
		{
			if(lootboxPrizes != null && lootboxPrizes.defaultGroup != null && lootboxPrizes.defaultGroup.goods != null)
			{
				InitializeCollectionItem(lootboxPrizes.defaultGroup.goods);
			}
			else
			{
				_rareRewardsBlock.gameObject.SetActive(false);
			}

			if(lootboxPrizes.defaultGroup != null)
			{
				InitializeProducts(lootboxPrizes.defaultGroup.products);
				InitializeGifts(lootboxPrizes.defaultGroup.freeGifts);
				InitializeUniqueGifts(lootboxPrizes.defaultGroup.uniqueGifts);
			}

			// Example: rewardTotalCoins 0 hides the cost block; 150 shows it with the text
			// ":coins: 150".
			_rewardCostBlock.gameObject.SetActive(lootboxPrizes.rewardTotalCoins != 0);
			_rewardCostText.textWithImages = ":coins: " + lootboxPrizes.rewardTotalCoins;
		}

		/// <summary>
		/// Called by the model after InitializeRewards. The button, disabled by
		/// OnGetRewardButtonPressed, is re-enabled here with AnimateProducts as its only handler.
		/// </summary>
		public void ShowSecondPage()
		{
			_pageAnimator.SetTrigger(_showSecondKey);
			_lootbox.OpenLootbox();
            _dialogResizeCoroutine = StartCoroutine(ResizeDialog());
			_getRewardsBtn.onClick.RemoveAllListeners();
			_getRewardsBtn.onClick.AddListener(AnimateProducts);
			_getRewardsBtn.interactable = true;
			_getRewardBtnTxt.text = LocalizationData.instance.GetString("close", "Close");
		}
		#endregion

		#region Header
		/// <summary>
		/// If no league config matches the id, an error is logged and the name and icon stay as
		/// they were.
		/// </summary>
		void InitializeLeagueTitle(int leagueId)
		{
			int index = GameConfig.instance.leaguesConfig.FindIndex(x => x.leagueId == (int)leagueId);
			if(index < 0)
			{
				Debug.LogError("LeagueCupsHeader: can't initialize cups header - can't find league with id " + leagueId);
				return;
			}

			LeagueConfig league = GameConfig.instance.leaguesConfig[index];
			_leagueName.text = league.name;
			_leagueIcon.Load(GameConfig.instance.GetLeagueCupImageUrl(league.leagueId));
		}
		#endregion

		#region Player stuff
		/// <summary>
		/// Creates one slot per user in list order, ranked i + 1; clicking any slot hides the
		/// dialog. ownPlayerPosition stays 0 when there is no local profile or it is not in the
		/// list.
		/// </summary>
		void InitializePlayers(List<RewardUser> rewardUsers)
		{
			int ownPlayerPosition = 0;
			for(int i = 0; i < rewardUsers.Count; i++)
			{
				RatingPlayerSlot playerSlot = Instantiate(_playerSlot, _playersScroll.content).GetComponent<RatingPlayerSlot>();
				playerSlot.Initialize(rewardUsers[i].profile, i + 1, rewardUsers[i].score, 
										hiddenPlace: false, medal: false);
                playerSlot.GetComponent<Button>().onClick.AddListener(Hide);
				playerSlot.gameObject.SetActive(true);
				StartCoroutine(playerSlot.InitializeNameCaptionWithDelay(rewardUsers[i].profile));
				_playerWidgets.Add(playerSlot);

				if(PlayerStatsReadOnly.readOnly.profile != null && rewardUsers[i].profile.userId == PlayerStatsReadOnly.readOnly.profile.userId)
				{
					ownPlayerPosition = i + 1;
				}
			}

			// Rows are taken as 46 units tall, and the scroll puts the local player two rows below
			// the top. Example: position 5 gives 46 * 3 = 138; position 1 gives -46, clamped to 0;
			// with 10 users the upper cap is 460.
			float maximumScrollPosition = 46f * rewardUsers.Count;
			float newPosition = 46f * (ownPlayerPosition - 2);
			if (newPosition > maximumScrollPosition)
			{
				newPosition = maximumScrollPosition;
			}
			if(newPosition < 0f)
			{
				newPosition = 0f;
			}
			_playersScroll.content.anchoredPosition = new Vector2((_playersScroll).content.anchoredPosition.x, newPosition);
		}
		#endregion

		#region Lootbox
		/// <summary>
		/// Maps the numeric league tier onto a lootbox tier by LeagueType name. Any value other
		/// than Gold, Silver or Bronze becomes None, which selects the failure text and the
		/// placeholder lootbox.
		/// </summary>
		void InitializeLootbox(int type)
		{
			if((LeagueType)type == LeagueType.Gold)
			{
				lootboxType = LeagueFinishLootbox.LootboxType.Gold;
			}
			else if((LeagueType)type == LeagueType.Silver)
			{
				lootboxType = LeagueFinishLootbox.LootboxType.Silver;
			}
			else if((LeagueType)type == LeagueType.Bronze)
			{
				lootboxType = LeagueFinishLootbox.LootboxType.Bronze;
			}
			else
			{
				lootboxType = LeagueFinishLootbox.LootboxType.None;
			}

			if (lootboxType != LeagueFinishLootbox.LootboxType.None) 
			{
				_congratsText.text = LocalizationData.instance.GetString("finish_league_congrats", "Congratulations, you won the league. \nYou can take your reward!");
			} 
			else 
			{
				_congratsText.text = LocalizationData.instance.GetString("finish_league_fail", "Unfortunately, you did not win anything. \nTry it next time!");
			}

			_lootbox.Initialize(lootboxType);
		}


		/// <summary>
		/// Warns the coins panel of a manual change that OnHide can cancel, then asks the model for
		/// the reward and disables the button so a second press cannot send another request.
		/// </summary>
		void OnGetRewardButtonPressed()
		{
			if(CoinsPanel.currentVisible != null)
			{
				CoinsPanel.currentVisible.WillManuallyChangeValue();
			}
			_model.GetReward(leagueId);
			_getRewardsBtn.interactable = false;
		}
		#endregion

		#region Rewards item methods
        /// <summary>
        /// Frames become previews of the profile photo wearing the prize frame; other goods become
        /// icons in the goods block. A good is counted only when a slot is built for it, and the
        /// counts decide which blocks stay visible.
        /// </summary>
        void InitializeCollectionItem(List<ExpiredGood> collectionGoods)
		{
			if(collectionGoods == null)
			{
				return;
			}

			int framesCount		= 0;
			int collectionCount	= 0;
			InventoryConfig config = GameConfig.instance.inventory;
			ProfileReadOnly profile = PlayerStatsReadOnly.readOnly.profile;

			foreach(ExpiredGood good in collectionGoods)
			{
				if(good == null)
				{
					continue;
				}

				// Only the frame branch uses these, so the preview pairs the prize frame with the
				// hat currently worn.
				ExpiredGood frame = (good.type == Artifact.Type.Frames) ? good : profile.GetActiveFrame();
				ExpiredGood hat = (good.type == Artifact.Type.Hats) ? good : profile.GetActiveHat();
				string artifactTypeName = string.Empty;
				if (good.type == Artifact.Type.Frames)
				{
					artifactTypeName = LocalizationData.instance.GetString("frame", "Frame");
				}
				else if (good.type == Artifact.Type.Hats)
				{
					artifactTypeName = LocalizationData.instance.GetString("hat", "Hat");
				}
				else
				{
					artifactTypeName = LocalizationData.instance.GetString("icon", "Icon");
				}

				if(profile != null)
				{
					if(good.type == Artifact.Type.Frames)
					{
						CollectionItemPreviewSlot slot = Instantiate(_frameSlot, _frameBlock).GetComponent<CollectionItemPreviewSlot>();
						slot.Initialize(profile.photo, profile.gender, "<b>x1</b> " + artifactTypeName, frame, hat, null, 0);
						framesCount++;
					}
					else if(config != null)
					{
						// A type that matches none of the three inventory groups keeps an empty
						// URL, but its slot is still created and counted.
						string imageUrl = string.Empty;
						if(good.type == config.iconsGroup.type)
						{
							imageUrl = config.GetIconUrl(good.id, IconSize.Large);
						}
						else if(good.type == config.hatsGroup.type)
						{
							imageUrl = config.GetHatStaticUrl(good.id, profile.gender);
						}
						else if(good.type == config.framesGroup.type)
						{
							imageUrl = config.GetFrameStaticUrl(good.id, profile.gender);
						}

						PrizeIcon slot = Instantiate(_goodsSlot.gameObject, _goodsBlock).GetComponent<PrizeIcon>();
						slot.Initialize("<b>x1</b> " + artifactTypeName, imageUrl, string.Empty, string.Empty, string.Empty, 0);
						collectionCount++;
					}
				}
			}

			// Each block is hidden when it received nothing; the whole rare block is hidden only
			// when both are empty.
			if(framesCount == 0)
			{
				_frameBlock.gameObject.SetActive(false);
			}

			if(collectionCount == 0)
			{
				_goodsBlock.gameObject.SetActive(false);
			}

			if(collectionCount == 0 && framesCount == 0)
			{
				_rareRewardsBlock.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// One prize slot per free-gift entry showing its count; the image URL is the config
		/// template with {giftId} replaced by the gift id.
		/// </summary>
		void InitializeGifts(List<Lootbox.FreeGifts> gifts)
		{
			if(gifts == null)
			{
				return;
			}

			foreach(Lootbox.FreeGifts g in gifts)
			{
				PrizeIcon w = Instantiate(_prizeSlot.gameObject, _commonRewardBlock).GetComponent<PrizeIcon>();
				w.Initialize("<b>x" + g.count + "</b> " + LocalizationData.instance.GetString("gifts", "Gifts"),
								GameConfig.instance.giftUrlTemplate.Replace("{giftId}", g.id.ToString()), string.Empty, string.Empty, string.Empty);
			}
		}
		/// <summary>
		/// Like InitializeGifts, except that each unique gift always shows a count of 1.
		/// </summary>
		void InitializeUniqueGifts(List<Lootbox.UniqueGifts> gifts)
		{
			if(gifts == null)
			{
				return;
			}

			foreach(Lootbox.UniqueGifts g in gifts)
			{
				PrizeIcon w = Instantiate(_prizeSlot.gameObject, _commonRewardBlock).GetComponent<PrizeIcon>();
				w.Initialize("<b>x" + 1 + "</b> " + LocalizationData.instance.GetString("gifts", "Gifts"),
								GameConfig.instance.giftUrlTemplate.Replace("{giftId}", g.id.ToString()), string.Empty, string.Empty, string.Empty);
			}
		}

		/// <summary>
		/// Only product types in the list below get a slot. Other types are skipped, so they
		/// neither appear nor fly in AnimateProducts.
		/// </summary>
		void InitializeProducts(List<Lootbox.Products> products)
		{
			if(products == null)
			{
				return;
			}

			List<ProductType> productTypes = new List<ProductType>()
			{
				ProductType.Chance, 
				ProductType.CoinsBonusSale, 
				ProductType.CollectionGifts, 
				ProductType.Kick, 
				ProductType.LeaguePoints, 
				ProductType.Premium, 
				ProductType.WheelOfFortune,
				ProductType.Coins
			};

			foreach (Lootbox.Products product in products) 
			{
				if(!productTypes.Contains(product.productId))
				{
					continue;
				}

				ProductSlotWithHint productSlot = Instantiate(_productSlot, _commonRewardBlock).GetComponent<ProductSlotWithHint>();
				productSlot.Initialize(product.productId, product.count, ProductSize.middle);
				productSlot.ChangeCountText("<b>x" + product.count + "</b> " + GameConfig.instance.GetProductName(product.productId));
				_productWidgets.Add(productSlot);
			}
		}
		#endregion

		#region Layout stuff
		/// <summary>
		/// Path used when the lootbox tier is None: the dialog hides first, then the reward request
		/// for leagueId is still sent.
		/// </summary>
		void HideAndGetReward()
		{
			Hide();
			_model.GetReward(leagueId);
		}

		/// <summary>
		/// At each end of frame, eases the dialog height toward page B plus footer height by a Lerp
		/// fraction of deltaTime * _animationSpeed, and stops adjusting once within 5 units.
		/// Example: at 60 fps and speed 3, each frame closes about 5% of the gap. The loop never
		/// exits by itself.
		/// </summary>
		IEnumerator ResizeDialog()
		{
			yield return new WaitForEndOfFrame();

			while(true)
			{
				yield return new WaitForEndOfFrame();
				float newDialogHeight = _pageB.rect.height + _footer.rect.height;
				float _animationExactness = 5f;

				if(Mathf.Abs(newDialogHeight - _dialogRect.rect.height) > _animationExactness)
				{
					_dialogRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Lerp(_dialogRect.rect.height, newDialogHeight, Time.deltaTime * _animationSpeed));
				}
			}
		}

		/// <summary>
		/// Queues one flying-prize animation per product slot, starting from that product's icon,
		/// then flushes the queue; the dialog hides when the flush callback runs.
		/// </summary>
		void AnimateProducts()
		{
			foreach(ProductSlotWithHint productSlot in _productWidgets)
			{
				RemoteRawImage image = GetProductImageFromSceneByType(productSlot.productType);
				SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Animate(
					productSlot.productType,
					image != null ? image.rectTransform : null,
					productSlot.count);
			}

			_prizeAnimationCoroutine = SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Flush(null, () => 
			{
				Hide();
			});
		}

		/// <summary>
		/// Returns the icon of the first slot with that product type, or null. Two slots of the
		/// same type therefore both fly from the first slot's icon.
		/// </summary>
		RemoteRawImage GetProductImageFromSceneByType(ProductType type)
		{
			foreach(ProductSlotWithHint productSlot in _productWidgets)
			{
				if(productSlot.productType == type)
				{
					return productSlot.icon;
				}
			}

			return null;
		}
		#endregion
	}

	/// <summary>
	/// Pairs a gift id with a count, both unsigned 64-bit.
	/// </summary>
	public class LeagueGifts
	{
		public ulong id;
		public ulong count;
	}
}
