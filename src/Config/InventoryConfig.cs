/*
 * Builds static image URLs for inventory goods (icons, hats and frames) from per-group templates.
 * The constructor picks out the first group of each type from the supplied list. Each URL builder
 * finds the item by id, chooses a sex and a language segment from the item's data, and fills the
 * template's placeholders with those values and the current resolution name. GetGoodStaticUrl
 * picks the builder by artifact type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Kiss.Utils;
using UnityEngine;
using Resolution = Kiss.Utils.Resolution;
using Kiss.Artifacts;
using Mellemex.Utils;

namespace Kiss.Config
{
    [Serializable]
    public class InventoryConfig
    {
        /// <summary>
        /// A type with no group leaves its property null. If a type appears more than once, only
        /// the first group is kept.
        /// </summary>
        public InventoryConfig(List<InventoryGroup> groups)
        {
            this.groups = groups;
            iconsGroup = groups.Find(x => x.type == global::Kiss.Artifacts.Artifact.Type.Icons);
            hatsGroup = groups.Find(x => x.type == global::Kiss.Artifacts.Artifact.Type.Hats);
            framesGroup = groups.Find(x => x.type == global::Kiss.Artifacts.Artifact.Type.Frames);
        }

        public List<InventoryGroup> groups { get; private set; }

        public InventoryGroup iconsGroup { get; private set; }

        public InventoryGroup hatsGroup { get; private set; }
        
        public InventoryGroup framesGroup { get; private set; }

        /// <summary>
        /// Icons always use the large size. Any type other than icons, frames and hats gives an
        /// empty string.
        /// </summary>
        public string GetGoodStaticUrl(Artifact.Type type, string id, Gender gender)
        {
            switch (type)
            {
                case Artifact.Type.Icons:
                    return GetIconUrl(id, IconSize.Large);
                case Artifact.Type.Frames:
                    return GetFrameStaticUrl(id, gender);
                case Artifact.Type.Hats:
                    return GetHatStaticUrl(id, gender);
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Logs an error and returns an empty string when the hats group or the item is missing.
        /// </summary>
        public string GetHatStaticUrl(string id, Gender gender)
        {
            var group = hatsGroup;
            if (group == null)
            {
                Debug.LogError("Can't load hat: hats inventory group not found");
                return string.Empty;
            }

            var item = group.items.Find(x => x.id == id);
            if (item == null)
            {
                Debug.LogError("Can't load hat: can't find inventory item with id:" + id);
                return string.Empty;
            }

            // Stays "all" unless the item is split by sex. In that case any gender other than Male
            // maps to "female".
            string sex = "all";
            if (item.splitSex)
            {
                sex = gender == Gender.Male ? "male" : "female";
            }

            // The enum name of the system language, such as "English", must appear in the item's
            // languages list; otherwise "en" is used.
            string language = Application.systemLanguage.ToString();
            if (!item.languages.Contains(language)) language = "en";

            var resolution = Resolution.currentName;
            // Only the 2x and 3x resolutions put the id in the {frame} slot; every other
            // resolution gets "static-frame".
            var frame = resolution == "2x" || resolution == "3x" ? id : "static-frame";
            // The template is read from the hats group of GameConfig.instance.inventory.
            var template = GameConfig.instance.inventory.hatsGroup.template;
            // Example: id "crown", an item that is not split by sex, and a system language absent
            // from the item's list at resolution "hdpi" fill {id}=crown, {behaviour}=static,
            // {sex}=all, {language}=en, {resolution}=hdpi and {frame}=static-frame.
            var url = template.Replace("{id}", id)
                .Replace("{behaviour}", "static")
                .Replace("{sex}", sex)
                .Replace("{language}", language)
                .Replace("{resolution}", resolution)
                .Replace("{frame}", frame);

            return url;
        }

        /// <summary>
        /// Uses the same lookups and fallbacks as GetHatStaticUrl, but on the frames group of
        /// GameConfig.instance.inventory. {level-id} is always "1", and the id also fills
        /// {animation-frame-id}.
        /// </summary>
        public string GetFrameStaticUrl(string id, Gender gender)
        {
            var group = GameConfig.instance.inventory.framesGroup;
            if (group == null)
            {
                Debug.LogError("Can't load frame: frames inventory group not found");
                return string.Empty;
            }

            var item = group.items.Find(x => x.id == id);
            if (item == null)
            {
                Debug.LogError("Can't load frame: can't find inventory item with id:" + id);
                return string.Empty;
            }

            string sex = "all";
            if (item.splitSex)
            {
                sex = gender == Gender.Male ? "male" : "female";
            }

            string language = Application.systemLanguage.ToString();
            if (!item.languages.Contains(language)) language = "en";

            string template = group.template;
            string url = template.Replace("{level-id}", "1")
                .Replace("{id}", id)
                .Replace("{sex}", sex)
                .Replace("{language}", language)
                .Replace("{resolution}", Resolution.currentName)
                .Replace("{animation-frame-id}", id);

            return url;
        }

        /// <summary>
        /// The size enum name is lower-cased, so IconSize.Large becomes "large".
        /// </summary>
        public string GetIconUrl(string id, IconSize size)
        {
            string template = GameConfig.instance.inventory.iconsGroup.template;
            string url = template.Replace("{size}", size.ToString().ToLower())
                .Replace("{resolution}", Resolution.currentName)
                .Replace("{id}", id);

            return url;
        }
    }

    [Serializable, DataContract]
    public class InventoryGroup
    {
        [DataMember] public Artifact.Type type { get; private set; }
        [DataMember] public string template { get; private set; }
        [DataMember] public List<InventoryItem> items { get; private set; }

        /// <summary>
        /// Returns the first item whose id matches, or null when none does.
        /// </summary>
        public InventoryItem FindItem(string id)
        {
            return items.Find(item => item.id == id);
        }
    }
}
