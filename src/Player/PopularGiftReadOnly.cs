/*
 * Serializable gift records whose fields the JSON layer fills, each paired with a read-only view
 * that exposes the same values through getters. The group view turns its gift list into a
 * read-only collection of per-gift views, so callers can read gifts without changing the
 * underlying objects.
 */
using System;
using Mellemex.Utils;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Kiss.Player
{
    [Serializable]
    public class PopularGift : Kiss.Utils.ReadOnlyProvider<PopularGiftReadOnly>
    {
        /// <summary>
        /// Maps the JSON key "group_id" onto this field; the other fields use their own names as
        /// keys.
        /// </summary>
        [JsonProperty("group_id")]
        public uint groupId;
        public uint giftId;
        public uint cost;
    }

    [Serializable]
    public class PopularGiftGroup : Kiss.Utils.ReadOnlyProvider<PopularGiftGroupReadOnly>
    {
        public Gender gender;
        public List<PopularGift> gifts;
    }

    public class PopularGiftReadOnly : Kiss.Utils.ReadOnlyBase<PopularGift>
	{
        public uint groupId { get { return _object.groupId; }}
        public uint giftId { get { return _object.giftId; }}
        public uint cost { get { return _object.cost; }}
	}

    public class PopularGiftGroupReadOnly : Kiss.Utils.ReadOnlyBase<PopularGiftGroup>
    {
        public Gender gender { get { return _object.gender; }}
        public System.Collections.ObjectModel.ReadOnlyCollection<PopularGiftReadOnly> gifts { get { return GetReadOnlyCollection<PopularGift, PopularGiftReadOnly>(_object.gifts); }}
    }
}
