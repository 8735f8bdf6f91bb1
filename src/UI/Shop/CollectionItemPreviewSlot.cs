/*
 * One slot of the collection preview: a player icon with optional frame and hat, a small name with
 * optional icon, and a rarity background.
 */
using Kiss.Basic;
using Kiss.UI.Common;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;
using Kiss.Artifacts;

namespace Kiss.UI.Shop
{
	public class CollectionItemPreviewSlot : ValidateMonoBehaviour
	{
		[SerializeField] private PlayerIcon _icon;
		[SerializeField] private NameFader _nameField;
		[SerializeField] private ImageEx _rarityBg;

		public void Initialize(UserPhoto photo, Gender gender, string name, ExpiredGood frame, ExpiredGood hat, ExpiredGood icon = null, uint rarity = 0)
		{
			_icon.Initialize(photo, gender, frame, hat);
			_nameField.SetNameWithFader(name, icon, IconSize.Small);
			InitializeRarity(rarity);
		}
		
		private void InitializeRarity(uint rarity)
		{
			// _rarityBg is optional; without it rarity is ignored.
			if (_rarityBg == null)
				return;
		
			_rarityBg.gameObject.SetActive(rarity > 0);
			if (rarity <= 0)
				return;
		
			// Uses the frame sprite of the rarity entry matching rarity; with no match the sprite
			// is unchanged.
			var rarityInfo = FrameRarityData.instance.rarityData.Find(x => 1u * x.id == rarity);

			if (rarityInfo != null)
				_rarityBg.sprite = rarityInfo.frame;
		}	
	}
}
