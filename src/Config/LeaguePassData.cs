/*
 * Deserialized league pass data: a league id, a description, a purchase sku and a list of
 * SaleBonusProduct entries.
 */
using System;
using System.Runtime.Serialization;
using Kiss.Artifacts;
using UnityEngine;
using System.Collections.Generic;

namespace Kiss.Config
{
    [Serializable, DataContract]
    public class LeaguePassData
    {
        [DataMember]
        public int leagueId;
        [DataMember]
        public string description;
        [DataMember]
        public List<SaleBonusProduct> products;
        [DataMember]
        public string sku;
    }
    
}
