/*
 * Deserialized description of a box offer. It holds an id, name and description, a list of bonus
 * products, a set of ExpiredGood items, a sku, a price level and a discount, timing values, and an
 * optional LeaguePass with a level and a description. The type field is a plain string, separate
 * from the MagicBoxTypes enum declared here.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using Kiss.Artifacts;
using Newtonsoft.Json;

namespace Kiss.Config
{
    [Serializable, DataContract]
    public class MagicBox {
        public enum MagicBoxTypes {
            p_nvc_m,
            p_nvc_m_e,
            p_rnw,
            p_rs,
            p_lp
        };

        [DataMember]
        public int id { get; private set; }

        [DataMember]
        public string name { get; private set; }

        [DataMember]
        public string description { get; private set; }

        [DataMember]
        public List<SaleBonusProduct> products { get; private set; }

        [DataMember]
        public List<ExpiredGood> set { get; private set; }

        /// <summary>
        /// Read from "end_date" and stored unsigned, unlike the signed timeout.
        /// </summary>
        [DataMember(Name = "end_date")]
        public ulong endDate { get; private set; }

        [DataMember(Name = "price_level")]
        public ulong priceLevel { get; private set; }

        [DataMember]
        public string sku { get; private set; }

        /// <summary>
        /// Read from the "value" key.
        /// </summary>
        [DataMember(Name = "value")]
        public int discountPercent { get; private set; }

        [DataMember]
        public string type { get; private set; }

        /// <summary>
        /// Read from the "image" key.
        /// </summary>
        [DataMember(Name = "image")]
        public string widgetImageTemplate { get; private set; }

        [DataMember]
        public long timeout { get; private set; }

        [DataMember(Name = "league_pass")]
        public LeaguePass leaguePass;
    }

    [Serializable, DataContract]
    public class LeaguePass {
        [DataMember]
        public uint level;
        [DataMember]
        public string description;
    }
}
