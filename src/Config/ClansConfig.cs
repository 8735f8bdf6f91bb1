/*
 * Carries clan creation cost and capacity, name and description length limits, the default and
 * selectable emblem ids, and an emblem URL template. All of it is read from keyed data into
 * properties with private setters.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using Resolution = Kiss.Utils.Resolution;

namespace Kiss.Config
{
    [Serializable]
    [DataContract]
    public class ClansConfig {
        
        [DataMember(Name = "cost")] public int createCost { get; private set; }
        [DataMember(Name = "max_capacity")] public int maxCapacity { get; private set; }
        [DataMember(Name = "min_name_length")] public int minNameLength { get; private set; }
        [DataMember(Name = "max_name_length")] public int maxNameLength { get; private set; }
        [DataMember(Name = "max_description_length")] public int maxDescriptionLength { get; private set; }
        [DataMember(Name = "default_clan_icon_id")] public int defaultClanIcon { get; private set; }
        [DataMember(Name = "icons")] public List<int> availableIcons { get; private set; }
        [DataMember(Name = "icon_template")] public string iconsTemplate { get; private set; }
        
        /// <summary>
        /// Fills {id} first and then {resolution}. With template "{resolution}/{id}" and id 12, the
        /// result is the current resolution name followed by "/12". Unlike the album icon helpers,
        /// it does not check for an empty template.
        /// </summary>
        public string GetClanEmblemUrl(int id) => iconsTemplate.Replace("{id}", id.ToString()).Replace("{resolution}", Resolution.currentName);
    }
}
