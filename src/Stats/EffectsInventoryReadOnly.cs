/*
 * Exposes an effects inventory through a read-only wrapper and tracks which effect items are new,
 * saving that tracking to PlayerPrefs as JSON. The wrapper's properties read straight from the
 * wrapped EffectsInventory, while NewEffectItemsConfig collects item ids per effect type.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Kiss.Effects;
using Kiss.Utils;
using Newtonsoft.Json;
using UnityEngine;

namespace Kiss.Stats
{
	public class EffectsInventoryReadOnly : ReadOnlyBase<EffectsInventory>
	{
		public int newItemCount { get { return _object.newItemConfig.newItemsCount; } }
		public NewEffectItemsConfig newEffectItemConfig { get { return _object.newItemConfig; } }
		
		/// <summary>
		/// AsReadOnly wraps the live list without copying, so later changes to the bag show
		/// through; a missing bag gives null rather than an empty collection.
		/// </summary>
		public ReadOnlyCollection<EffectInventoryItem> roomEnterBag { get { return _object.roomEnterBag != null ? _object.roomEnterBag.AsReadOnly() : null; } }
		public ReadOnlyCollection<EffectInventoryItem> roomExitBag { get { return _object.roomExitBag != null ? _object.roomExitBag.AsReadOnly() : null; } }
		public ReadOnlyCollection<EffectInventoryItem> moveToCenterBag { get { return _object.moveToCenterBag != null ? _object.moveToCenterBag.AsReadOnly() : null; } }
	}

	public class NewEffectItemsConfig
	{
		public int newItemsCount = 0;
		public List<string> newRoomEnterEffectList = new List<string>();
		public List<string> newRoomExitEffectList = new List<string>();
		public List<string> newMoveToCenterEffectList = new List<string>();

		/// <summary>
		/// The count rises on every call, including repeat ids, and the whole object is saved as
		/// JSON after each addition.
		/// </summary>
		public void AddNewItem(EffectItem item, string id)
		{
			newItemsCount++;
			List<string> itemListSource = null;
			
			switch (item.type)
			{
				case EffectType.RoomEnter:
					itemListSource = newRoomEnterEffectList;
					break;

				case EffectType.RoomExit:
					itemListSource = newRoomExitEffectList;
					break;
				
				case EffectType.MoveToCenter:
					itemListSource = newMoveToCenterEffectList;
					break;

				default:
					break;
			}
			
			itemListSource.Add(id);
			PlayerPrefs.SetString(PlayerPrefsKeys.newEffectItemsConfigJson, JsonConvert.SerializeObject(this));
		}
	}
}
