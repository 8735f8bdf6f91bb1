/*
 * Holds the gift catalogue: a list of gifts, a lookup by gift id, and per-gender sets of named
 * gift groups. The Gifts constructor indexes the list by id and then has each non-null GiftGroup
 * resolve its giftIds into Gift objects from that same list, so the list must be stored before the
 * groups are initialized. Group names can later be replaced with localized text. Image URLs come
 * from the shared template in GameConfig.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using System.Collections.Generic;
using Kiss.Utils;
using Mellemex.Utils;

namespace Kiss.Config
{
    [Serializable]
    public class Gifts
    {
        /// <summary>
        /// Null gifts and null groups are skipped. A repeated giftId makes Dictionary.Add throw, so
        /// ids in the list must be unique.
        /// </summary>
        public Gifts(List<Gift> giftsList, List<GenderGiftGroupsConfig> groupsByGender)
        {
            this.list = giftsList;
            listById = new Dictionary<uint, Gift>();
            if (list != null)
            {
                foreach (var i in list)
                {
                    if (i != null)
                        listById.Add(i.giftId, i);
                }
            }

            // Groups resolve their ids against this.list. A gift id that the list lacks is logged
            // by InitializeGifts and left out of its group.
            this.groupsByGender = groupsByGender;
            if (groupsByGender != null)
            {
                foreach (var genderConfig in groupsByGender)
                {
                    if (genderConfig != null)
                    {
                        foreach (var giftGroup in genderConfig.groups)
                        {
                            if (giftGroup != null)
                                giftGroup.InitializeGifts(this.list);
                        }
                    }
                }
            }
        }

        public List<Gift> list { get; private set; }

        public Dictionary<uint, Gift> listById { get; private set; }

        public List<GenderGiftGroupsConfig> groupsByGender { get; private set; }

        /// <summary>
        /// Replaces each group's name with the localized string looked up by its group key. Call it
        /// after construction, because it walks groupsByGender.
        /// </summary>
        public void InjectGroupLocalizationsData()
        {
            foreach (var config in groupsByGender)
            {
                foreach (var grp in config.groups)
                    grp.name = LocalizationData.instance.GetString(grp.group, grp.name);
            }
        }

        /// <summary>
        /// Returns null for an unknown id instead of throwing.
        /// </summary>
        public Gift Find(uint id)
        {
            Gift o = null;
            if (listById.TryGetValue(id, out o))
                return o;

            return null;
        }

        /// <summary>
        /// Puts id in place of the {giftId} placeholder. For example, template "gifts/{giftId}.png"
        /// with id "42" gives "gifts/42.png". Returns an empty string when no template is
        /// configured.
        /// </summary>
        public string GetGiftImageUrl(string id)
        {
            if (GameConfig.instance.giftUrlTemplate != null)
                return GameConfig.instance.giftUrlTemplate.Replace("{giftId}", id);

            return string.Empty;
        }
    }

    [DataContract, Serializable]
    public class Gift
    {
        /// <summary>
        /// Starts at 1, like the counters set in the constructor below.
        /// </summary>
        [DataMember] public uint cost = 1u;

        public Gift()
        {
            groupId = 1u;
            rating = 1u;
            points = 1u;
            selfPoints = 1u;
            clanPoints = 1u;
            group = "common";
        }

        [DataMember] public uint giftId { get; private set; }
        [DataMember] public uint rating { get; private set; }
        [DataMember] public uint points { get; private set; }
        [DataMember] public bool isContestGift { get; private set; }
        [DataMember] public bool isClanGift { get; private set; }
        [DataMember] public bool isActionContestGift { get; private set; }
        [DataMember] public int roleId { get; private set; }
        [DataMember] public string group { get; private set; }

        [DataMember(Name = "self_points")]
        public uint selfPoints { get; private set; }

        [DataMember(Name = "clan_points")]
        public uint clanPoints { get; private set; }

        [DataMember(Name = "self_clan_points")]
        public uint selfClanPoints { get; private set; }

        [DataMember(Name = "action_points")]
        public uint actionPoints { get; private set; }

        [DataMember(Name = "group_id")]
        public uint groupId { get; private set; }

        [DataMember]
        public uint freeCount { get; private set;  }

        /// <summary>
        /// True only when the group key is exactly "hats". The constructor's default group is
        /// "common".
        /// </summary>
        public bool isHat
        {
            get { return group == "hats"; }
        }

        public string GetUrl()
        {
            return GetUrl(giftId);
        }

        /// <summary>
        /// Writes giftId in decimal into the {giftId} slot of the same template that
        /// Gifts.GetGiftImageUrl uses, so id 42 yields the same URL as the string "42". Returns an
        /// empty string when the template is null.
        /// </summary>
        public static string GetUrl(uint giftId)
        {
            if (GameConfig.instance.giftUrlTemplate != null)
                return GameConfig.instance.giftUrlTemplate.Replace("{giftId}", "" + giftId);

            return string.Empty;
        }
    }

    [Serializable, DataContract]
    public class GenderGiftGroupsConfig : IShopGroupConfig<GiftGroup>
    {
        /// <summary>
        /// Read from the "sex" key.
        /// </summary>
        [DataMember(Name = "sex")] public Gender gender { get; private set; }
        [DataMember] public List<GiftGroup> groups { get; private set; }
    }

    [Serializable, DataContract]
    public class GiftGroup : IShopGroup
    {
        [DataMember] public string group;
        [DataMember] public List<uint> giftIds;

        [DataMember]
        public string name { get; set; }

        public List<Gift> gifts { get; private set; }

        /// <summary>
        /// Rebuilds gifts in giftIds order, with a linear search per id. A repeated id adds the
        /// same Gift twice, and an unknown id is logged and skipped.
        /// </summary>
        public void InitializeGifts(List<Gift> gifts)
        {
            this.gifts = new List<Gift>();
            foreach (var id in giftIds)
            {
                var o = gifts.Find(x => x.giftId == id);
                if (o != null)
                    this.gifts.Add(o);
                else
                    Debug.LogError("Failed to find gift #" + id);
            }
        }
    }
}
