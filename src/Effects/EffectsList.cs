/*
 * Effect templates grouped by type, read from three JSON lists plus an image URL template. Item
 * types are not serialized, so CheckTypes stamps each item with the type of the list that holds
 * it. allEffects calls CheckTypes before merging, and GetEffectRarity relies on that.
 * GetEffectName and GetEffectImgUrl look up or build display data for an effect from its type and
 * id.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Kiss.Utils;

namespace Kiss.Effects
{
	[Serializable]
	[DataContract]
    public class EffectsList : ReadOnlyProvider<EffectsListReadOnly>
	{
		[DataMember]
        public string template;

		[DataMember(Name = "room_enter_effect")]
		public List<EffectItem> roomEnterEffects = new List<EffectItem>();

		[DataMember(Name = "room_exit_effect")]
		public List<EffectItem> roomExitEffects = new List<EffectItem>();

		[DataMember(Name = "move_to_center_effect")]
		public List<EffectItem> moveToCenterEffects = new List<EffectItem>();

		/// <summary>
		/// Builds a new list on each read, in the order enter, move-to-center, exit; the items
		/// themselves are shared, not copied.
		/// </summary>
		public List<EffectItem> allEffects
		{
			get
			{
				CheckTypes();

				List<EffectItem> efects = new List<EffectItem>();
				efects.AddRange(roomEnterEffects);
				efects.AddRange(moveToCenterEffects);
				efects.AddRange(roomExitEffects);

				return efects;
			}
		}

		public string GetEffectName(EffectItem effect)
		{
			EffectItem templeteEffect = null;
			// Searches only the list for the effect's own type. An unmatched id or type falls back
			// to the localized unity_inventory_effects_header string, with Effect as its default.
			if (effect.type == EffectType.MoveToCenter)
			{
				templeteEffect =  moveToCenterEffects.Find(x => x.effectId == effect.effectId);
			}
			else if (effect.type == EffectType.RoomEnter)
			{
				templeteEffect = roomEnterEffects.Find(x => x.effectId == effect.effectId);
			}
			else if (effect.type == EffectType.RoomExit)
			{
				templeteEffect = roomExitEffects.Find(x => x.effectId == effect.effectId);
			}

			return templeteEffect != null ? templeteEffect.effectName : LocalizationData.instance.GetString("unity_inventory_effects_header", "Effect");
		}

		public string GetEffectImgUrl(EffectItem effect)
		{
			string type = String.Empty;

			if (effect.type == EffectType.RoomEnter)
				type = "room_enter_effect";
			else if (effect.type == EffectType.MoveToCenter)
				type = "move_to_center_effect";
			else if (effect.type == EffectType.RoomExit)
				type = "room_exit_effect";

			// Example: a template of a/{size}/{type}/{id}.png with RoomExit and id 7 gives a/
			// followed by the current resolution name, then /room_exit_effect/7.png. An unknown
			// type replaces {type} with nothing.
			return template
				.Replace("{size}", Resolution.currentName)
				.Replace("{type}", type)
				.Replace("{id}", effect.effectId.ToString());
		}

		/// <summary>
		/// Must run after deserialization and before anything compares or reads item types.
		/// </summary>
		public void CheckTypes()
		{
			foreach (EffectItem effect in roomEnterEffects)
				effect.type = EffectType.RoomEnter;
			foreach (EffectItem effect in roomExitEffects)
				effect.type = EffectType.RoomExit;
			foreach (EffectItem effect in moveToCenterEffects)
				effect.type = EffectType.MoveToCenter;
		}

        /// <summary>
        /// Matches on both id and type, so the same id in two lists stays distinct. Returns 0 when
        /// nothing matches.
        /// </summary>
        public uint GetEffectRarity(EffectItem sEffect)
        {
            foreach (var effect in allEffects)
            {
                if (effect.effectId == sEffect.effectId && effect.type == sEffect.type)
                {
                    return effect.rarity;
                }
            }

            return 0;
        }
	}
}
