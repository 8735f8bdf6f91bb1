/*
 * Sorts owned effect items into three bags by effect kind, fills them from a backend JSON response
 * and routes newly added items by their type.
 */
using System;
using System.Collections.Generic;
using Kiss.Effects;
using Kiss.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Kiss.Stats
{
	[Serializable]
	public class EffectsInventory : ReadOnlyProvider<EffectsInventoryReadOnly>
	{
		public List<EffectInventoryItem> roomEnterBag = new List<EffectInventoryItem>();
		public List<EffectInventoryItem> roomExitBag = new List<EffectInventoryItem>();
		public List<EffectInventoryItem> moveToCenterBag = new List<EffectInventoryItem>();

		public NewEffectItemsConfig newItemConfig = new NewEffectItemsConfig();

		/// <summary>
		/// Reads data["result"]; each effect key is optional, and a missing key leaves its bag
		/// empty. Every item then gets the type of its bag, whatever the JSON said, which keeps
		/// each bag consistent with AddEffect's routing. A null config is replaced by a default
		/// one.
		/// </summary>
		public EffectsInventory(JToken data, NewEffectItemsConfig newItemsCfg)
		{
			var dataResult = data["result"];
			if (dataResult != null)
			{
				var roomEnterEffect = dataResult["room_enter_effect"];
				if (roomEnterEffect != null)
					roomEnterBag = roomEnterEffect != null ? roomEnterEffect.ToObject<List<EffectInventoryItem>>() : new List<EffectInventoryItem>();

				var roomExitEffect = dataResult["room_exit_effect"];
				if (roomExitEffect != null)
					roomExitBag = roomExitEffect != null ? roomExitEffect.ToObject<List<EffectInventoryItem>>() : new List<EffectInventoryItem>();

				var moveToCenterEffect = dataResult["move_to_center_effect"];
				if (moveToCenterEffect != null)
					moveToCenterBag = moveToCenterEffect != null ? moveToCenterEffect.ToObject<List<EffectInventoryItem>>() : new List<EffectInventoryItem>();
			}

			roomEnterBag.ForEach(x => x.type = EffectType.RoomEnter);
			roomExitBag.ForEach(x => x.type = EffectType.RoomExit);
			moveToCenterBag.ForEach(x => x.type = EffectType.MoveToCenter);

			newItemConfig = newItemsCfg ?? new NewEffectItemsConfig();
		}

		/// <summary>
		/// Items whose type matches none of the three cases are not stored.
		/// </summary>
		public void AddEffect(EffectInventoryItem item)
		{
			switch (item.type)
			{
				case EffectType.RoomEnter:
					roomEnterBag.Add(item);
					break;
				case EffectType.RoomExit:
					roomExitBag.Add(item);
					break;
				case EffectType.MoveToCenter:
					moveToCenterBag.Add(item);
					break;
			}
		}

		/// <summary>
		/// Leaves all three bags empty and the config at its default.
		/// </summary>
		public EffectsInventory()
		{
		}
	}
}
