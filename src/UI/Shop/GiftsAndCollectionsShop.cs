/*
 * Runs a gift and collection shop. It builds the list of recipient profiles, tells the view what
 * to display, and hands each purchase to the game's gifts controller. On success or failure it
 * drives the view's fly or cancel animations and the caller's callbacks. Every Show variant clears
 * the tutorial flag and replaces the stored callbacks and the recipient list, so later purchases
 * act on whatever the last Show set up. When a TrySend call returns false, the cost minus current
 * money is passed to the not-enough-money dialog.
 */
using System.Collections.Generic;
using System.Linq;
using Kiss.Basic;
using Kiss.Config;
using Kiss.Player;
using Kiss.Stats;
using Mellemex.Utils;
using UnityEngine;
using Object = UnityEngine.Object;
using Collection = Kiss.Config.Collection;

namespace Kiss.UI.Shop
{
	public class GiftsAndCollectionsShop
	{
		/// <summary>
		/// Pairs a recipient profile with the RectTransform its gifts fly to. Only the PlayerIcon
		/// constructor sets playerIcon, and OnGiftWillBought prepares an animation only for targets
		/// that have one.
		/// </summary>
		public class ProfileTarget
		{
			public Profile profile;

			public RectTransform giftRectTransform;

			public PlayerIcon playerIcon;

			public ProfileTarget()
			{
			}

			public ProfileTarget(Profile profile, RectTransform animationTarget)
			{
				this.profile = profile;
				giftRectTransform = animationTarget;
			}

			public ProfileTarget(Profile profile, PlayerIcon playerIcon)
			{
				this.profile = profile;
				this.playerIcon = playerIcon;
			    // Gifts land on the icon's static gift image. A null icon throws here, before any
			    // shop state changes.
			    giftRectTransform = playerIcon.staticGiftImage.rectTransform;
			}
		}

		private GiftsAndCollectionsShopView _view;

		private Game _game;

		/// <summary>
		/// Rebuilt by each Show variant, UpdateGender and UpdateProfiles. Buy methods read it, and
		/// the collection purchases use only its first entry.
		/// </summary>
		private List<ProfileTarget> _profilesTargets;

		private bool _isTutorial;

		/// <summary>
		/// Set only by ShowFreeGifts and cleared only by OnGiftMovementComplete. The other Show
		/// variants leave it as it is.
		/// </summary>
		private bool _isFreeGiftShop;

		/// <summary>
		/// Called with the recipient's userId and the packs involved. Null is allowed and checked
		/// before each call.
		/// </summary>
		private System.Action<ulong, List<GiftPack>> _onGiftsSent;

		private System.Action<ulong, List<GiftPack>> _onGiftsSendFailed;

		public RectTransform rectTransform
		{
			get
			{
				return _view.rectTransform;
			}
		}

		public bool enableCloseBack
		{
			get
			{
				return _view.enableCloseBack;
			}
			set
			{
				_view.enableCloseBack = value;
			}
		}

		public GiftsAndCollectionsShopView view
		{
			get
			{
				return _view;
			}
		}

		public Gender storeGender { get; private set; }

		public bool isMultipleGifts { get; private set; }

		public bool isVisible
		{
			get
			{
				return _view.isVisible;
			}
		}

		public bool isTutorial
		{
			get
			{
				return _isTutorial;
			}
		}

		public string placeFrom { get; private set; }

		public event System.Action onFreeGiftFlyFinished;

		public GiftsAndCollectionsShop(Game game, GiftsAndCollectionsShopView view)
		{
			_view = view;
			_game = game;
			// The view receives this controller, and the multiple-gifts panel is registered for
			// room events.
			_view.Initialize(this);
			_game.roomState.AddEventsDelegate(_view.multipleGiftsPanel);
		}

		public void Show(ProfileTarget target, string placeFrom, bool blurBackground = true, System.Action<ulong, List<GiftPack>> onGiftsSent = null, System.Action<ulong, List<GiftPack>> onGiftSendFailed = null)
		{
			_isTutorial = false;
			_onGiftsSent = onGiftsSent;
			_onGiftsSendFailed = onGiftSendFailed;
		    this.placeFrom = placeFrom;
			// Only the single-target Show logs the click. ShowMultiple and ShowFreeGifts send no
			// statistic.
			Statistic.Send(Kiss.Statistics.LogKeys.giftShopClick, string.Empty, placeFrom);
			_profilesTargets = new List<ProfileTarget>
			{
				target
			};
			// storeGender follows the single recipient's gender and is set after the view is
			// shown.
			_view.Show(target.profile.readOnly, blurBackground);
			storeGender = target.profile.gender;
			isMultipleGifts = false;
		}

		public void Show(Profile profile, RectTransform animationTarget, string placeFrom, bool blurBackground = true, System.Action<ulong, List<GiftPack>> onGiftsSent = null, System.Action<ulong, List<GiftPack>> onGiftSendFailed = null)
		{
			Show(new ProfileTarget(profile, animationTarget), placeFrom, blurBackground, onGiftsSent, onGiftSendFailed);
		}

		public void Show(Profile profile, PlayerIcon icon, string placeFrom, bool blurBackground = true, System.Action<ulong, List<GiftPack>> onGiftsSent = null, System.Action<ulong, List<GiftPack>> onGiftSendFailed = null)
		{
			Show(new ProfileTarget(profile, icon), placeFrom, blurBackground, onGiftsSent, onGiftSendFailed);
		}

		public void ShowMultiple(bool blurBackground = true, System.Action<ulong, List<GiftPack>> onGiftsSent = null, System.Action<ulong, List<GiftPack>> onGiftSendFailed = null, string category = null)
		{
			_isTutorial = false;
			_onGiftsSent = onGiftsSent;
			_onGiftsSendFailed = onGiftSendFailed;
			// The gender starts from the panel's current selection, so reopening the shop keeps
			// the last chosen filter.
			storeGender = _view.multipleGiftsPanel.selectedGender;
			_view.ShowMultipleGiftsPanel();
			// The panel is shown first. The recipient list is then built from room players who
			// have an animation target in that panel.
			UpdateProfilesByGender();
			_view.Show(_profilesTargets.Select((ProfileTarget x) => x.profile.readOnly).ToList(), storeGender, blurBackground, category);
			// Rebuilds the recipient list again and pushes the profiles to the view after it is
			// shown.
			UpdateProfiles();
			isMultipleGifts = true;
		}

		public void ShowFreeGifts(Profile profile, PlayerIcon icon, List<uint> freeGifts, string placeFrom, bool blurBackground = true, System.Action<ulong, List<GiftPack>> onGiftsSent = null, System.Action<ulong, List<GiftPack>> onGiftSendFailed = null)
		{
			_isTutorial = false;
			_onGiftsSent = onGiftsSent;
			_onGiftsSendFailed = onGiftSendFailed;
		    this.placeFrom = placeFrom;
			_profilesTargets = new List<ProfileTarget>
			{
				new ProfileTarget(profile, icon)
			};
			// The view receives only the free gift ids. storeGender is not updated here and no
			// statistic is sent.
			_view.Show(freeGifts, blurBackground);
			isMultipleGifts = false;
			_isFreeGiftShop = true;
		}

		public void Reset()
		{
			_view.Reset();
		}

		/// <summary>
		/// Changing the filter rebuilds the recipients, so a multi-gift purchase afterwards goes
		/// only to players of the new gender.
		/// </summary>
		public void UpdateGender(Gender storeGender)
		{
			this.storeGender = storeGender;
			UpdateProfilesByGender();
			_view.UpdateView(_profilesTargets.Select((ProfileTarget x) => x.profile.readOnly).ToList(), storeGender);
		}

		public void UpdateProfiles()
		{
			UpdateProfilesByGender();
			_view.UpdateProfiles(_profilesTargets.Select((ProfileTarget x) => x.profile.readOnly).ToList());
		}

		public void Hide()
		{
			_view.Hide();
		}

		public void SetGiftsTabVisible()
		{
			_view.SetGiftsTabVisible();
		}

		public void SetCollectionsTabVisible()
		{
			_view.SetCollectionsTabVisible();
		}

		public void SetTutorial()
		{
			_isTutorial = true;
		}

		public void EnableCollections()
		{
			_view.EnableCollections();
		}

		public void DisableCollections()
		{
			_view.DisableCollections();
		}

		public void SetGiftsCostZero()
		{
			_view.SetGiftsCostZero();
		}

		public void DisableTopPanelElements()
		{
			_view.DisableTopPanelElements();
		}

		/// <summary>
		/// Sends one gift to every current target. The controller reports per profile, first to
		/// prepare the animation and then to run it. The requested amount is used in place of the
		/// giftsAmount it passes.
		/// </summary>
		public void BuySimpleGift(GiftItemView itemView, uint amount, bool isFreeGift)
		{
			uint cost = 0u;
			List<Profile> profiles = _profilesTargets.Select((ProfileTarget x) => x.profile).ToList();
			if (!_game.giftsController.TrySendGift(profiles, itemView.gift.giftId, amount, isFreeGift, out cost, delegate(Profile profile, uint giftsAmount)
			{
				OnGiftWillBought(itemView, profile, amount);
			}, delegate(Profile profile, uint giftsAmount)
			{
				OnGiftBought(itemView, profile, amount);
			}, OnGiftBuyFailed, _isTutorial))
			{
				// Shortfall shown to the player: with a cost of 150 and 100 money, the dialog gets
				// 50.
				ulong num = cost - ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.money;
				SingletonMonoBehaviour<KissUI>.instance.ShowNotEnoughMoneyDialog(NotEnoughMoneyReason.BuyGift, num);
			}
		}

		public void BuyCollectionGift(CollectionItemView itemView, uint amount)
		{
			uint cost = 0u;
			// Requires at least one target, or the index throws.
			Profile profile = _profilesTargets[0].profile;
			if (!_game.giftsController.TrySendCollectionGift(profile, itemView.collection, amount, out cost, null, delegate(Collection collection, Profile prof, uint giftId, uint giftsAmount)
			{
				// The controller supplies the giftId. The pack count is the amount requested.
				OnCollectionGiftsBought(itemView, profile, new List<GiftPack>
				{
					new GiftPack
					{
						count = amount,
						giftId = giftId
					}
				});
			}, delegate(Profile prof, List<GiftPack> packs)
			{
				// Failure goes through OnCollectionGiftBuyFailed. That method fires the caller's
				// failure callback and cancels each pack's collection animation.
				OnCollectionGiftBuyFailed(profile, packs);
			}, _isTutorial))
			{
				ulong num = cost - ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.money;
				SingletonMonoBehaviour<KissUI>.instance.ShowNotEnoughMoneyDialog(NotEnoughMoneyReason.BuyGift, num);
			}
		}

		public void BuyRemainingCollectionGifts(CollectionItemView item)
		{
			uint cost = 0u;
			// Only the first target receives the remaining gifts of the collection. The controller
			// decides which packs are still missing.
			Profile profile = _profilesTargets[0].profile;
			if (!_game.giftsController.TrySendRemainingCollectionGifts(profile, item.collection, out cost, null, delegate(Collection collection, Profile prof, List<GiftPack> packs)
			{
				OnCollectionGiftsBought(item, profile, packs);
			}, delegate(Profile prof, List<GiftPack> packs)
			{
				OnCollectionGiftsBuyFailed(profile, packs);
			}, _isTutorial))
			{
				ulong num = cost - ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.money;
				SingletonMonoBehaviour<KissUI>.instance.ShowNotEnoughMoneyDialog(NotEnoughMoneyReason.BuyGift, num);
			}
		}

		public void BuyCollections(CollectionItemView item, int amount)
		{
			uint cost = 0u;
			Profile profile = _profilesTargets[0].profile;
			// The amount is an int here and is cast to uint for the animation and cancel paths.
			if (!_game.giftsController.TrySendCollections(profile, item.collection, amount, out cost, null, delegate(Collection collection, Profile prof, int collectionsAmount)
			{
				OnCollectionsBought(item, profile, (uint)amount);
			}, delegate(string error, Collection collection, Profile prof, int collectionsAmount)
			{
				// The error text is ignored, and no failure callback reaches the caller for
				// collection levels.
				OnCollectionsBuyFailed(item, profile, (uint)amount);
			}, _isTutorial))
			{
				ulong num = cost - ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.money;
				SingletonMonoBehaviour<KissUI>.instance.ShowNotEnoughMoneyDialog(NotEnoughMoneyReason.BuyGift, num);
			}
		}

		public void BuyAllCollection(CollectionItemView item)
		{
			uint cost = 0u;
			Profile profile = _profilesTargets[0].profile;
			// Success animates both the gift packs and the required collection levels.
			if (!_game.giftsController.TrySendAllCollections(profile, item.collection, out cost, null, delegate(Collection collection, Profile prof, List<GiftPack> packs, int requiredLevels)
			{
				OnCollectionGiftsBought(item, profile, packs);
				OnCollectionsBought(item, profile, (uint)requiredLevels);
			}, delegate(string error, Collection collection, Profile prof, List<GiftPack> packs, int requiredLevels)
			{
				// Failure cancels both animations without calling _onGiftsSendFailed.
				_view.CancelCollectionAnimation(packs);
				_view.CancelCollectionAnimation(collection, (uint)requiredLevels);
			}, _isTutorial))
			{
				ulong num = cost - ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.money;
				SingletonMonoBehaviour<KissUI>.instance.ShowNotEnoughMoneyDialog(NotEnoughMoneyReason.BuyGift, num);
			}
		}

		/// <summary>
		/// Position switches only forward to the view.
		/// </summary>
		public void UseDefaultPosition()
		{
			_view.UseDefaultPosition();
		}

		public void UseMultipleGiftsPosition()
		{
			_view.UseMultipleGiftsPosition();
		}

		private void UpdateProfilesByGender()
		{
			// Keeps room players that have a profile and are not the local player, matched by
			// userId when the local profile is known. With a gender filter, only that gender is
			// kept, and Both keeps every gender. For example, with Female and a room of the local
			// player, two women and one man, two profiles are kept.
			List<Profile> list = (from x in _game.roomState.players.FindAll((Kiss.Room.Player x) => x != null && x.profile != null && (ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile == null || x.profile.userId != ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.userId) && (storeGender == Gender.Both || x.profile.gender == storeGender))
				select x.profile).ToList();
			_profilesTargets = new List<ProfileTarget>();
			foreach (Profile item in list)
			{
				RectTransform animationTargetForProfile = _view.multipleGiftsPanel.GetAnimationTargetForProfile(item.readOnly);
				// Profiles the panel cannot place are dropped, so they never receive multi-gift
				// purchases.
				if (animationTargetForProfile != null)
				{
					_profilesTargets.Add(new ProfileTarget(item, animationTargetForProfile));
				}
			}
		}

		private void OnGiftWillBought(GiftItemView itemView, Profile profile, uint amount)
		{
			// Matches the profile by reference, so a profile object that is not in the current
			// list is ignored.
			ProfileTarget profileTarget = _profilesTargets.Find((ProfileTarget x) => x.profile == profile);
			if (profileTarget == null)
			{
				return;
			}
			// Rect-only targets from the multiple-gifts panel skip preparation and are only
			// animated in OnGiftBought.
			if (profileTarget.playerIcon != null)
			{
				_view.PrepareGiftAnimation(profileTarget.playerIcon, itemView.gift, amount);
			}
		}

		private void OnGiftBought(GiftItemView itemView, Profile profile, uint amount)
		{
			// The caller is notified before the fly animation starts.
			if (_onGiftsSent != null)
			{
				_onGiftsSent(profile.userId, new List<GiftPack>
				{
					new GiftPack
					{
						count = amount,
						giftId = itemView.gift.giftId
					}
				});
			}
			ProfileTarget profileTarget = _profilesTargets.Find((ProfileTarget x) => x.profile == profile);
			if (profileTarget != null)
			{
				// playerIcon may be null for panel targets. OnGiftMovementComplete runs when the
				// movement ends and is what finishes free-gift mode.
				_view.AnimateGifts(profileTarget.playerIcon, itemView.image.rectTransform, profileTarget.giftRectTransform, itemView.gift, amount, OnGiftMovementComplete, profileTarget.playerIcon);
			}
		}

		private void OnCollectionGiftsBought(CollectionItemView icon, Profile profile, List<GiftPack> packs)
		{
			if (_onGiftsSent != null)
			{
				_onGiftsSent(profile.userId, packs);
			}
			ProfileTarget profileTarget = _profilesTargets.Find((ProfileTarget x) => x.profile == profile);
			if (profileTarget != null)
			{
				// Collection gifts fly from the collection item's image to the recipient's gift
				// target.
				_view.AnimateCollectionGifts(icon.image.rectTransform, profileTarget.giftRectTransform, packs);
			}
		}

		private void OnCollectionsBought(CollectionItemView icon, Profile profile, uint amount)
		{
			ProfileTarget profileTarget = _profilesTargets.Find((ProfileTarget x) => x.profile == profile);
			if (profileTarget != null)
			{
				// Animates collection levels; amount is the number bought or the required levels
				// from BuyAllCollection.
				_view.AnimateCollectionsGifts(icon.image.rectTransform, profileTarget.giftRectTransform, icon.collection, amount);
			}
		}

		/// <summary>
		/// Fires the caller's failure callback, then cancels the pending gift animation for each
		/// pack.
		/// </summary>
		private void OnGiftBuyFailed(Profile profile, List<GiftPack> packs)
		{
			if (_onGiftsSendFailed != null)
			{
				_onGiftsSendFailed(profile.userId, packs);
			}
			foreach (GiftPack pack in packs)
			{
				_view.CancelGiftAnimation(pack.giftId, pack.count);
			}
		}

		/// <summary>
		/// Handles failure for single collection gifts.
		/// </summary>
		private void OnCollectionGiftBuyFailed(Profile profile, List<GiftPack> packs)
		{
			if (_onGiftsSendFailed != null)
			{
				_onGiftsSendFailed(profile.userId, packs);
			}
			foreach (GiftPack pack in packs)
			{
				_view.CancelCollectionAnimation(pack.giftId, pack.count);
			}
		}

		/// <summary>
		/// Handles failure for the remaining collection gifts. The body matches
		/// OnCollectionGiftBuyFailed.
		/// </summary>
		private void OnCollectionGiftsBuyFailed(Profile profile, List<GiftPack> packs)
		{
			if (_onGiftsSendFailed != null)
			{
				_onGiftsSendFailed(profile.userId, packs);
			}
			foreach (GiftPack pack in packs)
			{
				_view.CancelCollectionAnimation(pack.giftId, pack.count);
			}
		}

		/// <summary>
		/// Only undoes the level animation and tells the caller nothing.
		/// </summary>
		private void OnCollectionsBuyFailed(CollectionItemView icon, Profile profile, uint amount)
		{
			_view.CancelCollectionAnimation(icon.collection, amount);
		}

		/// <summary>
		/// Runs after every gift movement. Only the first one after ShowFreeGifts raises
		/// onFreeGiftFlyFinished, because the flag is cleared before the event fires.
		/// </summary>
		private void OnGiftMovementComplete()
		{
			if (_isFreeGiftShop)
			{
				_isFreeGiftShop = false;
				if (this.onFreeGiftFlyFinished != null)
				{
					this.onFreeGiftFlyFinished();
				}
			}
		}
	}
}
