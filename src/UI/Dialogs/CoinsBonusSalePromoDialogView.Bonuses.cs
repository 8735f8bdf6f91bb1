/*
 * Fills and styles the coins bonus sale promo dialog from the game config each time it is shown,
 * and routes the shop button to the bank dialog or to the fallback dialog. OnShow reads the promo
 * section, applies its background offset and close and text colours, then adds one remote image
 * per configured frame, hat, icon and new gift under the gifts container. Both AddGiftItem
 * overloads share that path: the typed one resolves an image URL from the inventory config, and
 * the string one instantiates the prefab and starts the load.
 */
using System.Collections.Generic;
using Kiss.Artifacts;
using Kiss.Config;
using Kiss.Statistics;
using Kiss.Stats;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
	public partial class CoinsBonusSalePromoDialogView : AnimatedAppearDialogView<CoinsBonusSalePromoDialog>
	{
		[SerializeField] private ImageEx _templateBack;
		[SerializeField] private RawImage _remoteBack;
		[SerializeField] private ImageEx _closeIcon;

		[SerializeField] private RemoteRawImage _giftPrefab;
		[SerializeField] private Transform _giftsContainer;

		[SerializeField] private Timer _timer;
		
		[SerializeField] private List<Text> _descriptions;

		public void OnOpenShopPressed()
		{
			// The statistic is sent before the check, so every press is logged whichever dialog
			// opens.
			Statistic.Send(LogKeys.coinsBonusSalePromoShopPressed);
            if (BankDialog.CanShow())
            {
                UIManager.instance.ShowDialog<BankDialog>("coins_bonus_sale_promo");
            }
            else
            {
                UIManager.instance.ShowDialog<IapsNotInitializedDialog>(null);
            }

			// The promo hides after either dialog has been requested.
			Hide();
		}

		public void SetBackTexture(global::Kiss.Utils.RemoteTexture.Reference texture)
		{
			_remoteBack.texture = texture.texture;
		}

		public override void OnShow()
		{
			base.OnShow();

			// With no sale, promo or bonuses config the base show still runs but nothing is styled
			// or added.
			if (GameConfig.instance.coinsBonusSale == null || GameConfig.instance.coinsBonusSale.promo == null ||
			    GameConfig.instance.coinsBonusSale.promo.bonuses == null)
			{
				return;
			}

			var promo = GameConfig.instance.coinsBonusSale.promo;

			var color = Color.white;

			_remoteBack.rectTransform.anchoredPosition = new Vector2(promo.backgroundOffset.x, promo.backgroundOffset.y);

			ColorUtility.TryParseHtmlString(promo.closeColor, out color);
			_closeIcon.color = color;

			ColorUtility.TryParseHtmlString(promo.textColor, out color);
			_descriptions.ForEach(x => x.color = color);

			// Male is the fallback gender when no player profile is loaded. Frames and hats use
			// it, while icons take the Unknown default.
			var gender = Gender.Male;
			if (ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile != null)
			{
				gender = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.gender;
			}

			var inventory = GameConfig.instance.inventory;

			if (promo.bonuses.frames != null && inventory != null)
			{
				foreach (var propsSaleDiscountProduct in promo.bonuses.frames)
				{
					AddGiftItem(inventory, Artifact.Type.Frames, propsSaleDiscountProduct.id, gender);
				}
			}

			if (promo.bonuses.hats != null && inventory != null)
			{
				foreach (var propsSaleDiscountProduct in promo.bonuses.hats)
				{
					AddGiftItem(inventory, Artifact.Type.Hats, propsSaleDiscountProduct.id, gender);
				}
			}
			
			if (promo.bonuses.icons != null && inventory != null)
			{
				foreach (var propsSaleDiscountProduct in promo.bonuses.icons)
				{
					AddGiftItem(inventory, Artifact.Type.Icons, propsSaleDiscountProduct.id);
				}
			}

			// New gifts skip the inventory config; each id is turned into a string to look up its
			// image in the gifts config.
			if (promo.bonuses.newGifts != null && GameConfig.instance.gifts != null)
			{
				foreach (var purchase in promo.bonuses.newGifts)
				{
					AddGiftItem(GameConfig.instance.gifts.GetGiftImageUrl(purchase.ToString()));
				}
			}
		}

		/// <summary>
		/// Types other than Frames, Hats and Icons match no case and add nothing.
		/// </summary>
		private void AddGiftItem(InventoryConfig inventory, Artifact.Type inventoryItemType, int itemId,
			Gender gender = Gender.Unknown)
		{
			var id = itemId.ToString();

			switch (inventoryItemType)
			{
				case Artifact.Type.Frames:
					AddGiftItem(inventory.GetFrameStaticUrl(id, gender));
					break;
				case Artifact.Type.Hats:
					AddGiftItem(inventory.GetHatStaticUrl(id, gender));
					break;
				case Artifact.Type.Icons:
					AddGiftItem(inventory.GetIconUrl(id, IconSize.Large));
					break;
			}
		}

		/// <summary>
		/// Each call adds a new child to the container; existing children are neither reused nor
		/// removed here.
		/// </summary>
		private RectTransform AddGiftItem(string url)
		{
			var plug = Instantiate(_giftPrefab.gameObject, _giftsContainer).GetComponent<RemoteRawImage>();
			plug.Load(url);
			return plug.rectTransform;
		}
	}
}
