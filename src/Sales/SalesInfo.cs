/*
 * Sales section of a server response. Each DataMember name maps a JSON key to a property. The x2
 * values are remaining seconds, which SalesController turns into finish times; zero means that
 * sale is absent.
 */
using System.Collections.Generic;
using Kiss.Config;
using Kiss.Config.Sales;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using System;

namespace Kiss.Sales
{
	[Serializable]
	[DataContract]
	public class SalesInfo
	{
		[DataMember(Name = "magicbox")]
		public List<MagicBox> magicBoxPacks { get; private set; }

		/// <summary>
		/// Stored to prefs when positive and later compared with ServerTime.time.
		/// </summary>
		[DataMember(Name = "magicbox_enable_time")]
		public ulong enableMagicBox { get; private set; }

		[DataMember(Name = "stickers_sale")]
		public StickersSale stickersSale { get; private set; }

		[DataMember(Name = "x2_league")]
		public int x2LeagueRemainTime { get; private set; }

		[DataMember(Name = "x2_clan")]
		public int x2ClanLeagueRemainTime { get; private set; }

		[DataMember(Name = "x2_contest")]
		public int x2ContestRemainTime { get; private set; }
	}
}
