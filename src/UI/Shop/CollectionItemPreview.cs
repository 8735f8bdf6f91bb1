/*
 * Popup listing a collection's goods as player-icon slots, each showing the profile's photo,
 * gender and name with one good applied, plus an optional rarity sticker and background. Show
 * fills the slots, applies rarity, then opens the popup through the base Show(Rect). Slots are
 * pooled: existing children are hidden and reused in order, and new ones are instantiated only
 * when goods outnumber them.
 */
using System.Collections.Generic;
using Kiss.UI.Common;
using UnityEngine;
using UnityEngine.UI;
using Kiss.UI.Rarity;
using Kiss.Artifacts;
using Kiss.Player;

namespace Kiss.UI.Shop
{
	[RequireComponent(typeof(Animator))]
	public class CollectionItemPreview : PopupWithArrow
	{
		[SerializeField] private CollectionItemPreviewSlot _itemPrefab;
		[SerializeField] private RectTransform _container;
		[SerializeField] private ImageEx _dialogBackground;
		[SerializeField] private RaritySticker _raritySticker;

		private RectTransform _dialogRect;

	    public void Show(Rect point, ProfileReadOnly profile, List<ExpiredGood> goods, uint rarity = 0, CollectionItemView collectionItemView = null)
		{
		    InitializeItems(profile, goods);
            InitializeRarity(rarity);
			Show(point);
		}

		private void Awake()
		{
			_dialogRect = GetComponent<RectTransform>();
		}

		private void InitializeItems(ProfileReadOnly profile, List<ExpiredGood> goods)
        {
	        var cachedPreviewItems = new List<CollectionItemPreviewSlot>();

	        // Every existing slot is hidden first, so with 5 children and 3 goods the last 2 stay
	        // hidden.
	        foreach (Transform slot in _container)
	        {
		        var collectionItemSlot = slot.GetComponent<CollectionItemPreviewSlot>();

		        if (collectionItemSlot != null) 
		        {
			        collectionItemSlot.gameObject.SetActive(false);
			        cachedPreviewItems.Add(collectionItemSlot);
		        }
	        }
	        
	        foreach (var good in goods)
	        {
		        CollectionItemPreviewSlot collectionItemPreviewSlot = null;

		        if (cachedPreviewItems.Count > 0)
		        {
			        collectionItemPreviewSlot = cachedPreviewItems[0];

			        cachedPreviewItems.RemoveAt(0);

			        collectionItemPreviewSlot.gameObject.SetActive(true);
		        }
		        else 
		        {
			        collectionItemPreviewSlot = Instantiate(_itemPrefab.gameObject, _container).GetComponent<CollectionItemPreviewSlot>();
		        }

	            // Each good goes only into the frame, hat or icon argument matching its type, the
	            // others get null; rarity is left at 0, hiding the slot's rarity background.
	            collectionItemPreviewSlot.Initialize(profile.photo, profile.gender, profile.firstName, good.type == Artifact.Type.Frames ? good : null, good.type == Artifact.Type.Hats ? good : null, good.type == Artifact.Type.Icons ? good : null);

                var shopLevelWidget = collectionItemPreviewSlot.GetComponent<ShopLevelWidget>();

                if (shopLevelWidget == null) continue;
				
                // Level is shown only for frames and hidden for other types.
                if (good.type == Artifact.Type.Frames)
                    shopLevelWidget.Show(good.level);
                else
                    shopLevelWidget.Hide();
            }
            		
		}
		private void InitializeRarity(uint rarity)
		{
			// Rarity 0 hides the sticker and keeps the current background sprite.
			_raritySticker.gameObject.SetActive(rarity > 0);
			if (rarity <= 0)
				return;
			
			_raritySticker.Initialize(rarity);
			// If no rarity entry matches, the background sprite stays as it was.
			var rarityInfo = FrameRarityData.instance.rarityData.Find(x => 1u * x.id == rarity);

			if (rarityInfo != null)
				_dialogBackground.sprite = rarityInfo.dialogBg;
		}
	}
}
