/*
 * Holds the free-coins show flag, the current day's coin amount and a push time, each mapped from
 * the snake_case key in its attribute.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Kiss.Config
{
	[Serializable]
	[DataContract]
	public class FreeNoviceCoinsConfig
	{
		[DataMember (Name = "need_to_show")]
		public bool needToShow
		{
			get;
			private set;
		}

		[DataMember (Name = "current_day_coins")]
		public int coins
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
	}
}
