/*
 * Shows one header button per effect category in the effects inventory. SetData stores the
 * CategoryInfo and sets a localized title, passing a readable type name as the second argument to
 * GetString. It then loads the icon of the category's active effect. Pressing the header raises
 * onCategoryPressed with that same CategoryInfo. EffectsWidget switches the header between both
 * backgrounds hidden and the active or inactive background.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Kiss.Config;
using Kiss.Effects;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Inventory
{
	public class CategoryView : MonoBehaviour
	{
		[SerializeField] Text _categoryName;
		[SerializeField] protected RemoteRawImage _categoryIconImage;

		CategoryInfo _info;
		public Action<CategoryInfo> onCategoryPressed;

		[SerializeField] ImageEx _back;
		[SerializeField] ImageEx _backInactive;

		public EffectType effectType { get { return _info.type; } }

		public EffectType type { get { return _info.type; } }

		public void UpdateInventoryInfo(ReadOnlyCollection<EffectInventoryItem> inv)
		{
			// Replaces the bag on the CategoryInfo object itself, so any other holder of that
			// instance sees the new collection.
			_info.inInventoryBag = inv;
		}

		public void SetData(CategoryInfo info)
		{
			_info = info;
			// For example, RoomExit gives the key "unity_inventory_effects_category_roomexit".
			string namekey = "unity_inventory_effects_category_" + _info.type.ToString().ToLower();
			_categoryName.text = LocalizationData.instance.GetString(namekey, GetTypeString());
			ShowIcon();
		}

		public void OnPressed()
		{
			if (onCategoryPressed != null)
			{
				onCategoryPressed.Invoke(_info);
			}
		}
		public void HideBackground()
		{
			_back.gameObject.SetActive(false);
			_backInactive.gameObject.SetActive(false);
		}

		public void ShowBackground(bool isActive)
		{
			_back.gameObject.SetActive(isActive);
			_backInactive.gameObject.SetActive(!isActive);
		}

		public void ShowIcon()
		{
			var url = GetStaticUrl(_info.type, _info.activeEffect);
			_categoryIconImage.Load(url);
		}

		private string GetStaticUrl(EffectType type, ActiveEffect activeEffect)
		{
			var effectItem = new EffectItem();
			effectItem.type = type;
			// When no effect is active, the icon for effect id 1 is shown.
			effectItem.effectId = activeEffect == null ? 1 : activeEffect.effectId;
			return GameConfig.instance.effects.GetEffectImgUrl(effectItem);
		}

		string GetTypeString()
		{
			switch (_info.type)
			{
				case EffectType.RoomEnter:
					return "Room Enter";
				case EffectType.RoomExit:
					return "Room Exit";
				default:
					// Any type other than RoomEnter and RoomExit maps to this text.
					return "Move to Center";
			}
		}

		/// <summary>
		/// Data shared between a header and EffectsWidget. The index selects the background when
		/// the category expands.
		/// </summary>
		public class CategoryInfo
		{
			public EffectType type;
			public ReadOnlyCollection<EffectItemReadOnly> allItemsBag;
			public ReadOnlyCollection<EffectInventoryItem> inInventoryBag;
			public ActiveEffect activeEffect;
			public List<string> newGoodIdList;
			public Action<CategoryInfo> onCategoryItemPressed;
			public int index;
		}
	}
}
