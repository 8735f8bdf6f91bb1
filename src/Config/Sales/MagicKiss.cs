/*
 * Holds the magic kiss sale settings: a disable time as a long, a title, body text, an image
 * string, and a list of packs. Each pack has a sku, count, packId and freeCoins. Values come
 * either from deserialization, keyed by the Name arguments, or from Update.
 * SalesConfig.UpdateMagicKissConfig creates an instance when none exists and then calls Update.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;
using Mellemex.Utils;
using Kiss.IAP;
using Kiss.Network.Events;

namespace Kiss.Config.Sales
{
    [DataContract]
    [System.Serializable]
    public class MagicKiss
    {
        [DataMember(Name = "time_disable")]
        public long timeDisable { get; private set; }
        [DataMember]
        public string title { get; private set; }
        [DataMember(Name = "body_text")]
        public string description { get; private set; }
        [DataMember(Name = "image")]
        public string imageTemplate { get; private set; }
        [DataMember]
        public List<MagicKissPackData> packs { get; private set; }

        [DataContract]
        [System.Serializable]
        public class MagicKissPackData
        {
            [DataMember]
            public string sku { get; private set; }
            [DataMember]
            public int count { get; private set; }
            [DataMember]
            public int packId { get; private set; }
            [DataMember]
            public int freeCoins { get; private set; }
        }

        /// <summary>
        /// Replaces every field rather than merging. packs takes the event's list reference, so a
        /// null list in the event leaves packs null.
        /// </summary>
        public void Update(MagicKissSaleStart data)
        {
            timeDisable = data.timeDisable;
            title = data.title;
            description = data.description;
            imageTemplate = data.imageTemplate;
            packs = data.packs;
        }
    }
}
