/*
 * Deserialized in-app purchase catalogue. ProductsConfig wraps a ProductsIaps, which holds a coin
 * Product, lists of VIP and super VIP packs, and one super VIP trial pack. The coin Product holds
 * its packs. Each pack has a price, counts, stickers, a store sku and an optional sale bonus
 * listing extra products and a percent.
 */
using System;
using System.Runtime.Serialization;
using Kiss.Artifacts;
using UnityEngine;
using System.Collections.Generic;

namespace Kiss.Config
{
	[Serializable]
	public class ProductsConfig
	{
		public ProductsIaps productsIaps;

		public ProductsConfig(ProductsIaps productsIaps)
		{
			this.productsIaps = productsIaps;
		}
	}

	[Serializable, DataContract]
	public class ProductsIaps
	{
		[DataMember(Name = "coins")]
		public Product coinsPacks;

		[DataMember(Name = "vips")]
		public List<VipPacksInfo> vipPacks;

		[DataMember(Name = "super_vips")]
		public List<VipPacksInfo> superVipPacks;

		/// <summary>
		/// A single pack, not a list like the two VIP entries above.
		/// </summary>
		[DataMember(Name = "super_vip_trial")]
		public VipPacksInfo superVipTrialPack;
	}

	[Serializable, DataContract]
	public class Product
	{
		[DataMember]
		public uint type { get; private set; }

		[DataMember]
		public string code { get; private set; }

		[DataMember]
		public string name { get; private set; }

		[DataMember]
		public string description { get; private set; }

		[DataMember(Name = "is_free")]
		public bool isFree { get; private set; }

		/// <summary>
		/// Read from "is_sale" as an int, unlike the boolean isFree.
		/// </summary>
		[DataMember(Name = "is_sale")]
		public int isSale { get; private set; }

		[DataMember]
		public uint count { get; private set; }

		[DataMember]
		public List<ProductsPack> packs { get; private set; }

		/// <summary>
		/// Empties the current list before swapping in the new one. Any other code still holding
		/// the old list reference therefore sees it empty.
		/// </summary>
		public void SetPacks(List<ProductsPack> newPacks)
		{
			packs.Clear();
			packs = newPacks;
		}
	}

	[Serializable, DataContract]
	public class ProductsPack
	{
		[DataMember]
		public double price { get; private set; }

		[DataMember]
		public int count { get; private set; }

		[DataMember]
		public int points { get; private set; }

		[DataMember]
		public int value { get; private set; }

		/// <summary>
		/// Both a list (stickers) and a single int (sticker) are read from the data; nothing here
		/// ties the two together.
		/// </summary>
		[DataMember]
		public List<int> stickers { get; private set; }

		[DataMember]
		public int sticker { get; private set; }

		[DataMember]
		public string sku { get; private set; }

		[DataMember(Name = "sale_bonus")]
		public SaleBonus saleBonus { get; private set; }
	} //ProductsPack

	[Serializable, DataContract]
	public class SaleBonus
	{
		[DataMember]
		public List<SaleBonusProduct> products { get; private set; }

		[DataMember]
		public int percent { get; private set; }
	}

	[Serializable, DataContract]
	public class SaleBonusProduct
	{
		[DataMember]
		public int count { get; private set; }
		[DataMember]
		public ProductType productId { get; private set; }
	}

    [Serializable, DataContract]
    public class VipPacksInfo
    {
		[DataMember] public string sku { get; private set; }
		[DataMember] public double price{ get; private set; }
		[DataMember] public int type{ get; private set; }
		/// <summary>
		/// Read from the "count" key and held as a double.
		/// </summary>
		[DataMember(Name="count")] public double vipTime { get; private set; }

		[DataMember] public double discount{ get; private set; }
	}
}
