/*
 * Maps a nested bonus payload in three layers. The top-level config carries a show flag, a push
 * time and the offer. The offer holds text keys, the current day and a list of per-day prizes.
 * Each day lists its reward items, with a product type, quantity, images and duration. Property
 * names differ from the payload keys, so a property can be renamed freely, but each Name string
 * must keep matching its key.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Kiss.Config
{
	[Serializable]
	[DataContract]
	public class FreeNoviceBonusConfig
	{
		[DataMember (Name = "need_to_show")]
		public bool needToShow
		{
			get;
			private set;
		}

		[DataMember (Name = "push_time")]
		public long pushTime
		{
			get;
			private set;
		}

		[DataMember (Name = "offer_data")]
		public FreeNoviceBonusOffersData freeNoviceBonusOffersData
		{
			get;
			private set;
		}


	}

	[Serializable]
	[DataContract]
	public class FreeNoviceBonusOffersData
	{
		[DataMember (Name = "title_key")]
		public string titleKey
		{
			get;
			private set;
		}

		[DataMember (Name = "description_key")]
		public string descriptionKey
		{
			get;
			private set;
		}

		[DataMember (Name = "current_day")]
		public int currentDay
		{
			get;
			private set;
		}

		/// <summary>
		/// The payload key here is prizes, not the property name, and each entry is one day's
		/// bundle of rewards.
		/// </summary>
		[DataMember (Name = "prizes")]
		public List<FreeNoviceBonusData> freeNoviceBonuses
		{
			get;
			private set;
		}
	}

	[Serializable]
	[DataContract]
	public class FreeNoviceBonusData
	{
		[DataMember (Name = "view_type")]
		public string viewType
		{
			get;
			private set;
		}

		[DataMember (Name = "day")]
		public int day
		{
			get;
			private set;
		}

		[DataMember (Name = "rewards")]
		public List<FreeNoviceBonusItemData> itemsData
		{
			get;
			private set;
		}
	}

	[Serializable]
	[DataContract]
	public class FreeNoviceBonusItemData
	{
		[DataMember (Name = "product_type")]
		public ProductType productType
		{
			get;
			private set;
		}

		[DataMember (Name = "quantity")]
		public int quantity
		{
			get;
			private set;
		}

		[DataMember (Name = "image_url")]
		public string imageUrl
		{
			get;
			private set;
		}

		[DataMember (Name = "additional_image_url")]
		public string additionalImageUrl
		{
			get;
			private set;
		}

		[DataMember (Name = "duration")]
		public int duration
		{
			get;
			private set;
		}
	}
}
