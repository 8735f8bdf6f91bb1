/*
 * Base for inventory item cells. SetData stores the item and runs Setup, which loads the icon from
 * the subclass's static URL when the inventory config and the item are present. It then toggles
 * the selected checkmark and the new badge, and applies the rarity frame sprite. Pressing the cell
 * raises two events, one carrying the item and one carrying the view, both with the RectTransform
 * cached in Awake.
 */
using System;
using Kiss.Utils;
using Kiss.Utils.UI;
using Kiss.UI.Common;
using UnityEngine;
using Kiss.Config;
using UnityEngine.UI;

namespace Kiss.UI.Inventory
{
	public abstract class BaseGoodView<T> : MonoBehaviour where T : IReadOnly
	{
		[SerializeField] protected RemoteRawImage _goodIconImage;
		[SerializeField] protected GameObject _selectedCheckmark;
		[SerializeField] protected GameObject _newItemContainerObject;
		[SerializeField] protected ImageEx _rarityBg;

		public T item { get; protected set; }
		RectTransform _rectTransfrom;

		public event Action<T, RectTransform> onItemPressed;
		public event Action<BaseGoodView<T>, RectTransform> onViewPressed;
		protected abstract string GetStaticUrl(T item);

		public virtual uint GetRarityId()
		{
			// Default rarity is 0, and ShowRarity then uses whichever rarity entry has id 0, if
			// any. ActionItemView overrides this with a config lookup.
			return 0;
		}

		public void SetData(T item, bool active, bool isNew)
		{
			this.item = item;
			// The item must be assigned before Setup and GetRarityId, because both read it.
			Setup();
			ShowSelectedContainer(active);
			ShowNewItemContainer(isNew);
			ShowRarity(GetRarityId());
		}

		protected virtual void Setup()
		{
			if (GameConfig.instance.inventory != null && item != null)
			{
				ShowIcon();
			}
		}

		public void ShowIcon()
		{
			string url = GetStaticUrl(item);
			_goodIconImage.Load(url);
		}

		public void ShowSelectedContainer(bool show)
		{
			_selectedCheckmark.SetActive(show);
		}

		public void ShowNewItemContainer(bool show)
		{
			_newItemContainerObject.SetActive(show);
		}

		public void OnPressed()
		{
			if (onItemPressed != null)
			{
				onItemPressed(item, _rectTransfrom);
			}

			if (onViewPressed != null)
			{
				onViewPressed(this, _rectTransfrom);
			}
		}
		protected void ShowRarity(uint rarity)
		{
			if (_rarityBg != null)
			{
				// If no entry matches the rarity, or no background is assigned, the current sprite
				// is kept.
				var info = FrameRarityData.instance.rarityData.Find(x => x.id == rarity);
				if (info != null)
				{
					_rarityBg.sprite = info.frame;
				}
			}
		}

		void Awake()
		{
			_rectTransfrom = GetComponent<RectTransform>();
		}
	}
}
