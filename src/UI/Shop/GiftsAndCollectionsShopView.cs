/*
 * Shop panel with a gifts tab, a collections tab, a free-gift mode and a multiple-gifts panel.
 * Purchases go to the GiftsAndCollectionsShop given to Initialize, which also wires the events and
 * starts the panel hidden. The Show overloads set the receiver count and pick the profile whose
 * gifts are shown. Multipliers come from the active x2 sales and from _costMultiplier. UIManager
 * decides when the panel is raised or pulled back. Gift, hat and collection flights go through the
 * SimpleGiftAnimator, with hats waiting on a holder prepared before the purchase.
 */
using System;
using System.Collections.Generic;
using Kiss.ActionItems;
using Kiss.Artifacts;
using Kiss.Basic;
using Kiss.Config;
using Kiss.Player;
using Kiss.Sales;
using Kiss.Stats;
using Kiss.UI.Common;
using Kiss.UI.Dialogs;
using Kiss.UI.Effects;
using Kiss.Utils;
using Mellemex.Utils;
using Mellemex.Utils.UI;
using UnityEngine;
using UnityEngine.UI;
using Collection = Kiss.Config.Collection;
using CollectionGift = Kiss.Config.CollectionGift;
using Gift = Kiss.Config.Gift;

namespace Kiss.UI.Shop
{
	public class GiftsAndCollectionsShopView : MonoBehaviour
	{
		[SerializeField]
		private GiftsGroupsWidget _giftsWidget;

		[SerializeField]
		private CollectionsWidget _collectionsWidget;

		[SerializeField]
		private FreeGiftPanel _freeGiftPanel;

		[SerializeField]
		private MultipleGiftsPanel _multipleGiftsPanel;

		[SerializeField]
		private BuyNGiftsMenu _buyNGiftsMenu;

		[SerializeField]
		private SimpleGiftAnimator _giftAnimator;

		[SerializeField]
		private PopupWithText _hint;

		[SerializeField]
		private CollectionItemPreview _collectionItemPreview;

		[SerializeField]
		private Toggle _giftsTab;

		[SerializeField]
		private Toggle _collectionsTab;

		[SerializeField]
		private GameObject _giftsPage;

		[SerializeField]
		private GameObject _collectionsPage;

		[SerializeField]
		private GameObject _tabsPanel;

		[SerializeField]
		private GameObject _closeBack;

		[SerializeField]
		private List<GameObject> _topPanelElements = new List<GameObject>();

		[SerializeField]
		private Vector2 _defaultPosition;

		[SerializeField]
		private Vector2 _multipleGiftsPosition;

		public event Action onHide;

		private GiftsAndCollectionsShop _shop;
		/// <summary>
		/// 1 normally. SetGiftsCostZero sets it to 0, and Hide restores 1, so free cost lasts for
		/// one opening.
		/// </summary>
		private float _costMultiplier = 1f;
		/// <summary>
		/// Number of selected receivers in multi-receiver mode; values passed on to widgets are
		/// clamped to at least 1.
		/// </summary>
		private int _receiversCount = 1;
		/// <summary>
		/// Holder created by PrepareGiftAnimation for a hat and given to the icon; AnimateGifts
		/// hands it to the hat flight and clears it.
		/// </summary>
		private WaitCallback _hatHolder;

		public MultipleGiftsPanel multipleGiftsPanel
		{
			get { return _multipleGiftsPanel; }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		public bool enableCloseBack
		{
			get { return _closeBack.activeSelf; }
			set { _closeBack.SetActive(value); }
		}

		/// <summary>
		/// True from SetVisible until Hide. It keeps Hide from running twice and BringUIToTop from
		/// being called on every Show.
		/// </summary>
		public bool isVisible { get; private set; }

		public void Initialize(GiftsAndCollectionsShop shop)
		{
			_shop = shop;
			_multipleGiftsPanel.Initialize(shop, this);
			// The N-gifts menu buys the chosen amount with the third argument false; the free-gift
			// panel passes true.
			_buyNGiftsMenu.onNGiftsPressed += (itemView, amount) => _shop.BuySimpleGift(itemView, amount, false);
			_collectionsWidget.onCollectionBuyPressed += itemView => _shop.BuyRemainingCollectionGifts(itemView);
			_collectionsWidget.onCollectionBuyOnePressed += itemView => _shop.BuyCollectionGift(itemView, 1);
			_collectionsWidget.onCollectionPreviewPressed += OnCollectionPreviewPressed;
			_collectionsWidget.onPreviewActionItem += OnPreviewActionItem;
			// Each tab reacts only when turned on, so the tab being turned off in the same switch
			// does nothing.
			_giftsTab.onValueChanged.AddListener(isOn => { if (isOn) SetGiftsTabVisible(); });
			_collectionsTab.onValueChanged.AddListener(isOn => { if (isOn) SetCollectionsTabVisible(); });
			// The panel starts hidden; one of the Show overloads opens it.
			gameObject.SetActive(false);
		}

		public void Show(ProfileReadOnly profile, bool blurBackground)
		{
			// A single receiver, so the multiple-gifts panel is closed.
			_receiversCount = 1;
			_multipleGiftsPanel.gameObject.SetActive(false);
			ShowShop(profile, blurBackground);
		}

		public void Show(List<ProfileReadOnly> profiles, Gender gender, bool blurBackground, string category)
		{
			// The gifts widget follows the first receiver of the requested gender. The
			// multiple-gifts panel is left in its current state, and the category jump comes after
			// the widgets are initialized.
			_receiversCount = profiles.Count;
			ShowShop(GetProfileForGender(profiles, gender), blurBackground);
			if (!string.IsNullOrEmpty(category))
			{
				_giftsWidget.GoToCategory(category);
			}
		}

		/// <summary>
		/// Free-gift mode hides the tabs and both pages and shows only the free-gift panel, which
		/// buys one gift at a time.
		/// </summary>
		public void Show(List<uint> freeGifts, bool blurBackground)
		{
			_receiversCount = 1;
			_multipleGiftsPanel.gameObject.SetActive(false);
			SetVisible(blurBackground);
			_tabsPanel.SetActive(false);
			_giftsPage.SetActive(false);
			_collectionsPage.SetActive(false);
			_freeGiftPanel.gameObject.SetActive(true);
			_freeGiftPanel.Initialize(freeGifts, TourPointsMultiplier(), itemView => _shop.BuySimpleGift(itemView, 1, true));
		}

		public void ShowMultipleGiftsPanel()
		{
			_multipleGiftsPanel.gameObject.SetActive(true);
			_multipleGiftsPanel.Show();
		}

		/// <summary>
		/// Does nothing if already hidden. The N-gifts menu and animator close before onHide
		/// subscribers run; the cost multiplier is then reset before the panel leaves the UI stack.
		/// </summary>
		public void Hide()
		{
			if (!isVisible)
			{
				return;
			}
			isVisible = false;
			_buyNGiftsMenu.Hide();
			_giftAnimator.OnHide();
			if (onHide != null)
			{
				onHide();
			}
			_costMultiplier = 1f;
			SingletonMonoBehaviour<UIManager>.instance.PullUIBack(gameObject);
			gameObject.SetActive(false);
		}

		public void Reset()
		{
			_giftsWidget.Reset();
			_collectionsWidget.Reset();
		}

		/// <summary>
		/// Re-initializes both widgets for a new receiver list, choosing the profile by gender as
		/// Show does.
		/// </summary>
		public void UpdateView(List<ProfileReadOnly> profiles, Gender gender)
		{
			_receiversCount = profiles.Count;
			InitializeWidgets(GetProfileForGender(profiles, gender));
		}

		/// <summary>
		/// Only updates the receiver count in the gifts widget, without rebuilding the widgets.
		/// </summary>
		public void UpdateProfiles(List<ProfileReadOnly> profiles)
		{
			_receiversCount = profiles.Count;
			// An empty receiver list still passes 1, so gift totals are not multiplied by zero.
			_giftsWidget.SetReceiversCount(Mathf.Max(1, _receiversCount));
		}

		public void SetGiftsTabVisible()
		{
			_giftsTab.isOn = true;
			_collectionsTab.isOn = false;
			_giftsPage.SetActive(true);
			_collectionsPage.SetActive(false);
		}

		public void SetCollectionsTabVisible()
		{
			// While collections are disabled, the tab cannot be selected from code either.
			if (!_collectionsTab.interactable)
			{
				return;
			}
			_collectionsTab.isOn = true;
			_giftsTab.isOn = false;
			_collectionsPage.SetActive(true);
			_giftsPage.SetActive(false);
		}

		public void EnableCollections()
		{
			_collectionsTab.interactable = true;
		}

		public void DisableCollections()
		{
			_collectionsTab.interactable = false;
			// Switches back to gifts, so a disabled collections page never stays open.
			SetGiftsTabVisible();
		}

		/// <summary>
		/// If the panel is open, the gifts widget is rebuilt at once, using the player's own
		/// profile with isMyProfile false. If it is closed, the zero takes effect at the next Show.
		/// </summary>
		public void SetGiftsCostZero()
		{
			_costMultiplier = 0f;
			if (isVisible)
			{
				_giftsWidget.Initialize(PlayerStats.readOnly.profile, CreateGiftsParams(false));
			}
		}

		public void DisableTopPanelElements()
		{
			foreach (GameObject element in _topPanelElements)
			{
				element.SetActive(false);
			}
		}

		public void UseDefaultPosition()
		{
			rectTransform.anchoredPosition = _defaultPosition;
		}

		public void UseMultipleGiftsPosition()
		{
			rectTransform.anchoredPosition = _multipleGiftsPosition;
		}

		/// <summary>
		/// Only hats use a holder: the icon receives it now, and the hat flight receives the same
		/// holder in AnimateGifts.
		/// </summary>
		public void PrepareGiftAnimation(PlayerIcon icon, Gift gift, uint amount)
		{
			if (!gift.isHat)
			{
				return;
			}
			_hatHolder = new WaitCallback();
			icon.SetHatLoadingHolder(_hatHolder);
		}

		public void AnimateGifts(PlayerIcon icon, RectTransform begin, RectTransform end, Gift gift, uint amount, Action onMovementCompleted, PlayerIcon endIcon)
		{
			// A hat without an icon falls back to an ordinary gift flight. The holder is cleared
			// after one use, so a later hat without a new Prepare call passes null.
			if (gift.isHat && icon != null)
			{
				_giftAnimator.AnimateHat(begin, icon.hatRoot, gift.giftId, amount, onMovementCompleted, _hatHolder);
				_hatHolder = null;
			}
			else
			{
				_giftAnimator.AnimateGift(begin, end, gift.giftId, amount, onMovementCompleted, endIcon);
			}
		}

		public void AnimateCollectionGifts(RectTransform begin, RectTransform end, List<GiftPack> packs)
		{
			foreach (GiftPack pack in packs)
			{
				_giftAnimator.AnimateCollection(begin, end, pack.giftId, pack.count);
			}
		}

		public void AnimateCollectionsGifts(RectTransform begin, RectTransform end, Collection collection, uint amount)
		{
			foreach (CollectionGift gift in collection.gifts)
			{
				// Each collection gift flies its count times the purchased amount; a gift with
				// count 3 bought twice flies 6.
				_giftAnimator.AnimateCollection(begin, end, gift.giftId, (uint)gift.count * amount);
			}
		}

		public void CancelGiftAnimation(uint giftId, uint amount)
		{
			// Cancels both the gift and the hat animation, because this method does not know which
			// one was started for the gift.
			_giftAnimator.CancelGiftAnimation(giftId, amount);
			_giftAnimator.CancelHatAnimation(giftId, amount);
		}

		public void CancelCollectionAnimation(uint giftId, uint amount)
		{
			_giftAnimator.CancelCollectionAnimation(giftId, amount);
		}

		public void CancelCollectionAnimation(List<GiftPack> packs)
		{
			foreach (GiftPack pack in packs)
			{
				_giftAnimator.CancelCollectionAnimation(pack.giftId, pack.count);
			}
		}

		public void CancelCollectionAnimation(Collection collection, uint amount)
		{
			foreach (CollectionGift gift in collection.gifts)
			{
				// Uses the same count times amount product as AnimateCollectionsGifts, so the
				// cancelled amounts match the ones started.
				_giftAnimator.CancelCollectionAnimation(gift.giftId, (uint)gift.count * amount);
			}
		}

		public void OnCloseButtonPressed()
		{
			Hide();
		}

		public void OnCloseBackPressed()
		{
			if (enableCloseBack)
			{
				Hide();
			}
		}

		private void ShowShop(ProfileReadOnly profile, bool blurBackground)
		{
			// Visibility comes first so the panel is active before its widgets are initialized;
			// the gifts tab is selected on every Show.
			SetVisible(blurBackground);
			_freeGiftPanel.gameObject.SetActive(false);
			_tabsPanel.SetActive(true);
			foreach (GameObject element in _topPanelElements)
			{
				element.SetActive(true);
			}
			InitializeWidgets(profile);
			SetGiftsTabVisible();
		}

		private void SetVisible(bool blurBackground)
		{
			gameObject.SetActive(true);
			// The panel is raised and the animator told it is shown only on the first open, while
			// the N-gifts menu is closed on every call.
			if (!isVisible)
			{
				isVisible = true;
				SingletonMonoBehaviour<UIManager>.instance.BringUIToTop(gameObject, true, blurBackground);
				_giftAnimator.OnShow();
			}
			_buyNGiftsMenu.Hide();
		}

		private void InitializeWidgets(ProfileReadOnly profile)
		{
			// Without a profile, the widgets keep their previous contents.
			if (profile == null)
			{
				return;
			}
			bool isMyProfile = PlayerStats.readOnly.profile != null && profile.userId == PlayerStats.readOnly.profile.userId;
			_giftsWidget.Initialize(profile, CreateGiftsParams(isMyProfile));
			_collectionsWidget.Initialize(profile, new CollectionsWidgetParams
			{
				costMultiplier = _costMultiplier,
				pointsMultiplier = TourPointsMultiplier()
			});
		}

		private GiftsGroupWidgetParams CreateGiftsParams(bool isMyProfile)
		{
			SalesController sales = SingletonMonoBehaviour<SalesController>.instance;
			return new GiftsGroupWidgetParams
			{
				costMultiplier = _costMultiplier,
				tourPointsMultiplier = TourPointsMultiplier(),
				contestPointsMultiplier = sales != null && sales.x2Contest.isActive ? 2f : 1f,
				clanPointsMultiplier = sales != null && sales.x2ClanLeague.isActive ? 2f : 1f,
				receiversCount = Mathf.Max(1, _receiversCount),
				hint = _hint,
				isMyProfile = isMyProfile,
				onGiftPressed = OnGiftPressed,
				onGiftLongPressed = OnGiftLongPressed,
				onVipGiftPressed = OnVipGiftPressed,
				onVipGiftLongPressed = OnVipGiftLongPressed
			};
		}

		private float TourPointsMultiplier()
		{
			SalesController sales = SingletonMonoBehaviour<SalesController>.instance;
			// League (tour) points are 2x while the x2 league sale is active, and 1 without a
			// SalesController.
			return sales != null && sales.x2League.isActive ? 2f : 1f;
		}

		private ProfileReadOnly GetProfileForGender(List<ProfileReadOnly> profiles, Gender gender)
		{
			// Uses the first receiver of the requested gender, then the first receiver of any
			// gender, then the player's own profile when the list is empty.
			ProfileReadOnly profile = profiles.Find(x => x.gender == gender);
			if (profile == null && profiles.Count > 0)
			{
				profile = profiles[0];
			}
			return profile ?? PlayerStats.readOnly.profile;
		}

		private void OnGiftPressed(GiftItemView itemView)
		{
			// Closes an open N-gifts menu, so a tap on another gift does not leave it showing.
			_buyNGiftsMenu.Hide();
			_shop.BuySimpleGift(itemView, 1, false);
		}

		private void OnGiftLongPressed(GiftItemView itemView)
		{
			// Passes the current receiver count, which the menu clamps to at least 1, together
			// with the cost and league multipliers.
			_buyNGiftsMenu.Show(itemView, _receiversCount, _costMultiplier, TourPointsMultiplier());
		}

		private void OnVipGiftPressed(GiftItemView itemView)
		{
			// Non-VIP players get a hint instead of the purchase.
			if (IsVipAllowed(itemView))
			{
				OnGiftPressed(itemView);
			}
		}

		private void OnVipGiftLongPressed(GiftItemView itemView)
		{
			if (IsVipAllowed(itemView))
			{
				OnGiftLongPressed(itemView);
			}
		}

		private void OnCollectionPreviewPressed(CollectionItemView itemView)
		{
			EstimatedGood reward = itemView.collection.reward;
			// The preview shows the collection reward as one item at level 1.
			var good = new ExpiredGood(reward, 1u);
			good.level = 1;
			_collectionItemPreview.Show(itemView.GetComponent<RectTransform>().GetRelativeRect(ScreenRect.instance.rectTransform), itemView.playerProfile, new List<ExpiredGood> { good }, reward.rarity, itemView);
		}

		private void OnPreviewActionItem(CollectionItemView itemView)
		{
			EstimatedGood reward = itemView.collection.reward;
			// With no active action frame, the dialog receives null for the equipped item.
			ActionInventoryItem activeAction = PlayerStats.readOnly.profile.GetActiveActionFrame();
			UIManager.instance.ShowDialog<PreviewActionFrameDialog>(new PreviewActionFrameDialog.ShowParameters
			{
				previewActionItem = GameConfig.instance.actionItemsConfig.GetActionItem(reward).readOnly,
				actionItemExpiredGood = new ExpiredGood(reward),
				equippedActionItem = activeAction == null ? null : activeAction.readOnly
			});
		}

		private bool IsVipAllowed(GiftItemView itemView)
		{
			// VIP players pass at once; otherwise a hint is shown over the tapped gift and false
			// is returned.
			if (PlayerStats.readOnly.profile != null && PlayerStats.readOnly.profile.isVip)
			{
				return true;
			}
			RectTransform rect = itemView.transform as RectTransform;
			_hint.Show(rect.GetRelativeRect(SingletonMonoBehaviour<Mellemex.Utils.UI.ScreenRect>.instance.rectTransform),
				LocalizationData.instance.GetString("vip_gift_hint", "This gift is available for VIP only"));
			return false;
		}
	}
}
