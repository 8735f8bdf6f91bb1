/*
 * Deserialized purchase commission percentages: one per store, under "google_play" and
 * "app_store", plus per-region entries pairing a country id, read from "id", with a percent.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using System.Collections.Generic;

namespace Kiss.Config
{
    [Serializable, DataContract]
    public class RegionPurchaseComission
    {
        [DataMember(Name="id")]
        public string countryId;
        [DataMember]
        public int percent;
    }

    [Serializable, DataContract]
    public class PurchaseComissions
	{
        [DataMember(Name="google_play")]
        public int googlePlay;
        [DataMember(Name="app_store")]
        public int appStore;
        [DataMember]
        public List<RegionPurchaseComission> regions;
	}
}
