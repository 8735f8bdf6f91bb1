/*
 * Describes super VIP settings from config. It holds an experiment type string, default rewards,
 * reward variants tied to league ranges, flags for rewards and trial display, a help URL string,
 * and a success percent. RewardsVariant keeps minLeague and maxLeague as public fields, so any
 * code can set them. Nothing here picks a variant for a given league.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Kiss.Basic;

namespace Kiss.Config
{
    [DataContract]
    [System.Serializable]
    public class SuperVipConfig
    {
        [DataMember(Name = "experiment_type")]
        public string experimentType { get; private set; }

        [DataMember]
        public PrizesBasic rewards { get; private set; }

        [DataMember(Name = "rewards_variants")]
        public List<RewardsVariant> rewardsVariants { get; private set; }

        [DataMember]
        public bool reward { get; private set; }
        [DataMember(Name = "help_url")]
        public string helpUrl { get; private set; }
        [DataMember(Name = "show_trial")]
        public bool showTrial { get; private set; }
        [DataMember(Name = "success_percent")]
        public int successPercent { get; private set; }
    }

    [DataContract]
    [System.Serializable]
    public class RewardsVariant
    {
        [DataMember(Name = "min_league")]
        public int minLeague;
        [DataMember(Name = "max_league")]
        public int maxLeague;

        [DataMember]
        public PrizesBasic rewards { get; private set; }
    }
}
