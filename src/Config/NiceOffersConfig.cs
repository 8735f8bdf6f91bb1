/*
 * Deserialized offer data. It holds a list of offers, each with a type, a description and
 * purchasable items, and a list of active entries that pair an offer type with a finish time. The
 * two lists share only the NiceOfferType field.
 */
using System;
using System.Runtime.Serialization;
using Kiss.Artifacts;
using UnityEngine;
using System.Collections.Generic;

namespace Kiss.Config
{
    [Serializable, DataContract]
    public class NiceOffersConfig
    {
        [DataMember(Name = "nice_offers_active")]
        public List<NiceOffersActive> niceOffersActive;
        [DataMember(Name = "nice_offers")]
        public List<NiceOffer> niceOffers;

        [Serializable, DataContract]
        public class NiceOffer
        {
            [DataMember]
            public NiceOfferType type;
            [DataMember(Name = "items")]
            public List<NiceOfferItem> niceOfferItems;
            [DataMember]
            public string description;
        }

        [Serializable, DataContract]
        public class NiceOfferItem
        {
            [DataMember]
            public string sku;
            /// <summary>
            /// Read from "price_coef". Both this value and price come straight from the data, and
            /// nothing here relates one to the other.
            /// </summary>
            [DataMember(Name = "price_coef")]
            public float priceCoef;
            [DataMember]
            public float price;
            [DataMember]
            public List<NiceProduct> products;
        }

        [Serializable, DataContract]
        public class NiceProduct
        {
            /// <summary>
            /// A product entry holds an icon path, a previous and a current count, and a product
            /// id, read from the "icon", "prev_count", "count" and "product_id" keys.
            /// </summary>
            [DataMember(Name = "icon")]
            public string iconPath;
            [DataMember(Name = "prev_count")]
            public int prevCount;
            [DataMember]
            public int count;
            [DataMember(Name = "product_id")]
            public ProductType productId;
        }
    }

    [Serializable, DataContract]
	public class NiceOffersActive
    {
		[DataMember]
		public NiceOfferType type;
		[DataMember(Name = "finish_time")]
		public long finishTime;
	}
}
