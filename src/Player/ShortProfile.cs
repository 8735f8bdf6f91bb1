/*
 * Holds a player's short profile as filled by DataContract deserialization, including the active
 * goods (frames, hats, icons) and active effects. It also builds rich-text name strings that embed
 * personal icon and clan emblem image tags, using templates and lookups from the GameConfig
 * singleton. Switching a good or effect replaces any entry of the same type and then invokes the
 * matching change callback, so the lists hold at most one entry per type when they change only
 * through these methods.
 */
using System;
using Mellemex.Utils;
using Kiss.Artifacts;
using System.Collections.Generic;
using Kiss.Utils;
using UnityEngine;
using Resolution = Kiss.Utils.Resolution;
using Kiss.Config;
using Kiss.Basic;
using System.Runtime.Serialization;
using System.Linq;
using Kiss.Effects;
using Kiss.ActionItems;
using Kiss.ActionLeague;

namespace Kiss.Player
{

    [Serializable][DataContract]
    public class ShortProfile : Kiss.Utils.ReadOnlyProvider<ShortProfileReadOnly>, IOnDeserialized
    {
        [DataMember]
        public ulong userId;

        [DataMember]
        public string firstName;

        [DataMember]
        public UserPhoto photo;

        [DataMember]
        public int age;

        [DataMember(Name = "sex")]
        public Gender gender;

        [DataMember(Name = "online")]
        public bool isOnline;

        [DataMember(Name = "active_goods")]
        public List<ExpiredGood> activeGoods = new List<ExpiredGood>();

        [DataMember(Name="clan_id")]
        public int clanId;

        [DataMember(Name="clan_icon_id")]
        public int clanIconId;

        [DataMember(Name = "active_effects")]
        public List<ActiveEffect> activeEffects = new List<ActiveEffect>();

        [DataMember(Name = "actions_state")]
        public ActionLeagueData actionState;

        [DataMember(Name="need_confirm")]
        public bool needConfirm;

        [DataMember(Name="vip")]
        public bool isVip;

        [DataMember(Name="super_vip")]
        public bool isSuperVip;

        /// <summary>
        /// These callbacks are excluded from serialization and only run through
        /// FireActiveGoodChangedEvent and FireActiveEffectChangedEvent; subscribers must reattach
        /// them on a newly built or deserialized profile.
        /// </summary>
        [IgnoreDataMember]
        public Action onActiveFrameChanged;
        [IgnoreDataMember]
        public Action onActiveHatChanged;
        [IgnoreDataMember]
        public Action onActiveIconChanged;
        [IgnoreDataMember]
        public Action onActiveEffectChanged;
        [IgnoreDataMember]
        public Action onActiveActionItemChanged;

        public ShortProfile() { }

        /// <summary>
        /// Copies only identity, photo, gender and goods; the activeGoods list reference is
        /// assigned, so both profiles hold the same list object. Age, clan, effects and flags keep
        /// their defaults.
        /// </summary>
        public ShortProfile(ShortProfile anotherProfile)
        {
            userId = anotherProfile.userId;
            firstName = anotherProfile.firstName;
            photo = anotherProfile.photo;
            gender = anotherProfile.gender;
            activeGoods = anotherProfile.activeGoods;
        }

        /// <summary>
        /// Builds a new list with a new ExpiredGood per entry, so later switches on this profile do
        /// not touch the read-only source.
        /// </summary>
        public ShortProfile(ShortProfileReadOnly anotherProfile)
        {
            userId = anotherProfile.userId;
            firstName = anotherProfile.firstName;
            photo = anotherProfile.photo;
            gender = anotherProfile.gender;
            activeGoods = new List<ExpiredGood>();
            activeGoods.AddRange(anotherProfile.activeGoods.Select(x => new ExpiredGood(x)));
        }

        public bool isInClan
        {
            // A clanId of 0 means the player has no clan.
            get{return clanId != 0;}
        }

        public bool isAnimatedActiveHat
        {
            // True only when an active hat exists, a hat inventory item whose id Contains that
            // hat's id is found, and that item is animated; every other case returns false.
            get{
                var hat = GetActiveHat();
                InventoryItem item = null;
                if (hat != null)
                    item = SingletonMonoBehaviour<GameConfig>.instance.inventory.hatsGroup.items.Find(x => x.id.Contains(hat.id));
                 
                if (hat == null || item == null || !item.isAnimated)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Returns the name shortened with maxCharInName when there is no active icon or the icon
        /// template is empty. When the inventory or icon group is missing, both tags stay empty and
        /// the result is a space followed by the name.
        /// </summary>
        public string GetNameWithIcons(IconSize size = IconSize.Small, int maxCharInName = 0)
        {
            var name = string.Empty;
            if (!string.IsNullOrEmpty(this.firstName))
            {
                name = this.firstName.GetShortString(maxCharInName);
            }
            
            var icon = GetActiveIcon();
            if (icon == null)
                return name;

            string lIconUrl = string.Empty;
            string rIconUrl = string.Empty;
            if(SingletonMonoBehaviour<GameConfig>.instance.inventory != null && SingletonMonoBehaviour<GameConfig>.instance.inventory.iconsGroup != null)
            {
                var template = SingletonMonoBehaviour<GameConfig>.instance.inventory.iconsGroup.template;
                if(string.IsNullOrEmpty(template))
                    return name;

                // Fills the template placeholders. For example, with the Header size the "{size}"
                // placeholder becomes "header", and the tag gets y=-10.
                var url =  template.Replace("{size}", size.ToString().ToLower())
                    .Replace("{resolution}",Resolution.currentName)
                    .Replace("{id}",icon.id);

                // The vertical offsets are 5 for Small, 10 for Header and 15 for Large; any other
                // size keeps 5. The two clan methods below repeat this mapping.
                const int smallIconY = 5;
                int iconY = smallIconY;
                switch (size)
                {
                    case IconSize.Header:
                    iconY = 10;
                    break;
                    case IconSize.Large:
                    iconY = 15;
                    break;
                    case IconSize.Small:
                    iconY = smallIconY;
                    break;
                }

                lIconUrl = "<url=\""+url+"\" y=-"+ iconY.ToString()+">";
                // The icon is drawn on both sides of the name. The right-hand tag is added only
                // when the config item is found, and it gets xInv=true when the item is marked
                // inverse.
                var iconItem = SingletonMonoBehaviour<GameConfig>.instance.inventory.iconsGroup.FindItem(icon.id);
                if(iconItem != null)
                {
                    var isInverse = iconItem.isInverse?" xInv=true":string.Empty; 
                    rIconUrl = "<url=\""+url+"\" y=-"+ iconY.ToString()+isInverse+">";
                }

            }
            return lIconUrl + " " + name + rIconUrl;
        }

        /// <summary>
        /// When clanId is nonzero and clan config exists, prepends the emblem tag for clanIconId,
        /// plus a space, to the GetNameWithIcons result. Otherwise it returns that result
        /// unchanged.
        /// </summary>
        public string GetNameWithIconsAndClanEmblem(IconSize size = IconSize.Small, int maxCharInName = 0)
        {
            if(isInClan && SingletonMonoBehaviour<GameConfig>.instance.clans != null)
            {
                const int smallIconY = 5;
                int iconY = smallIconY;
                switch (size)
                {
                    case IconSize.Header:
                    iconY = 10;
                    break;
                    
                    case IconSize.Large:
                    iconY = 15;
                    break;
                    
                    case IconSize.Small:
                    iconY = smallIconY;
                    break;
                }
                string url =  SingletonMonoBehaviour<GameConfig>.instance.clans.GetClanEmblemUrl(clanIconId);
                return "<url=\""+url+"\" y=-"+ iconY.ToString()+"> "+GetNameWithIcons(size, maxCharInName);
            }
            return GetNameWithIcons(size, maxCharInName);
        }

        /// <summary>
        /// Same emblem logic as above, but it wraps GetNameWithAge, so personal icons are not
        /// included.
        /// </summary>
        public string GetNameWithClanEmblem(IconSize size = IconSize.Small, int maxCharInName = 0)
        {
            var name = GetNameWithAge(maxCharInName);
            if(isInClan && SingletonMonoBehaviour<GameConfig>.instance.clans != null)
            {
                const int smallIconY = 5;
                int iconY = smallIconY;
                switch (size)
                {
                    case IconSize.Header:
                    iconY = 10;
                    break;

                    case IconSize.Large:
                    iconY = 15;
                    break;

                    case IconSize.Small:
                    iconY = smallIconY;
                    break;
                }
                string url =  SingletonMonoBehaviour<GameConfig>.instance.clans.GetClanEmblemUrl(clanIconId);
                return "<url=\""+url+"\" y=-"+ iconY.ToString()+"> " + name;
            }
            return name;
        }

        public string GetNameWithAge(int maxCharInName = 0)
        {
            // An age of 0 or below adds no ", age" suffix.
            return this.firstName + (this.age > 0 ? ", " + this.age.ToString():string.Empty).GetShortString(maxCharInName);;
        }

        public ExpiredGood GetActiveFrame()
        {
            // Find returns the first good of that type, or null when none is active.
            return activeGoods.Find(good => good.type == Artifact.Type.Frames);
        }

        public ExpiredGood GetActiveHat()
        {
            return activeGoods.Find(good => good.type == Artifact.Type.Hats);
        }

        public ExpiredGood GetActiveIcon()
        {
            return activeGoods.Find(good => good.type == Artifact.Type.Icons);
        }

        public List<ActiveEffect> GetActiveEffects()
        {
            return activeEffects;
        }

        /// <summary>
        /// Returns null when the effect list is null or holds no effect of that type.
        /// </summary>
        public ActiveEffect GetActiveEffect(EffectType type)
        {
            if(activeEffects != null)
            {
                var activeEffect = activeEffects.Find(effect => effect.effectType == type);
                if(activeEffect != null)
                    return activeEffect;
            }
            return null;
        }
            
        public ActionInventoryItem GetActiveActionFrame()
        {
            var frameGood = activeGoods.Find(good => good.type == Artifact.Type.Frames);
            // Wraps the active frame in an ActionInventoryItem, or returns null when no frame is
            // active.
            return frameGood == null ? null : new ActionInventoryItem(frameGood);
        }


        public void DeactivateGood(Artifact.Type type)
        {
            // The public single-argument form always notifies listeners.
            DeactivateGood(type, true);
        }

        /// <summary>
        /// Removes the old good of this type without notifying, then adds a copy of the new one and
        /// fires a single event. Listeners therefore see the new state once, not an intermediate
        /// empty state.
        /// </summary>
        public void SwitchActiveGood(ExpiredGoodReadOnly newGood)
        {
            DeactivateGood(newGood.type, false);
            this.activeGoods.Add(new ExpiredGood(newGood));
            FireActiveGoodChangedEvent(newGood.type);
        }

        /// <summary>
        /// Unlike goods, the removal step here raises no event; the effect callback fires once,
        /// after the new effect has been added.
        /// </summary>
        public void SwitchActiveEffect(EffectItemReadOnly effect)
        {
            DeactivateEffect(effect.type);
            this.activeEffects.Add(new ActiveEffect(effect));
            FireActiveEffectChangedEvent(effect.type);
        }

        public void DeactivateEffect(EffectType type)
        {
            // Removes every effect of the type and notifies nobody.
            this.activeEffects.RemoveAll(effect => effect.effectType == type);
        }

        public void DeactivateGood(Artifact.Type type, bool fireEvent)
        {
            this.activeGoods.RemoveAll(good => good.type == type);

            if(fireEvent)
            {
                FireActiveGoodChangedEvent(type);
            }
        }

        /// <summary>
        /// Invokes the single effect callback whatever the type is.
        /// </summary>
        public void FireActiveEffectChangedEvent(EffectType type)
        {
            if(onActiveEffectChanged != null)
            {
                onActiveEffectChanged();
            }
        }

        /// <summary>
        /// Only frames, hats and icons have callbacks; other types fall through the switch without
        /// invoking anything.
        /// </summary>
        public void FireActiveGoodChangedEvent(Artifact.Type type)
        {
            switch(type)
            {
                case Artifact.Type.Frames:
                if(onActiveFrameChanged != null)
                {
                    onActiveFrameChanged();
                }
                break;

                case Artifact.Type.Hats:
                if(onActiveHatChanged != null)
                {
                    onActiveHatChanged();
                }
                break;

                case Artifact.Type.Icons:
                if(onActiveIconChanged != null)
                {
                    onActiveIconChanged();
                }
                break;
            }
        }

        #region IOnDeserialized implementation

        /// <summary>
        /// Does nothing here; because it is virtual, a subclass can override it to run work after
        /// deserialization.
        /// </summary>
        public virtual void OnDeserialized()
        {

        }

        #endregion
    }
}
