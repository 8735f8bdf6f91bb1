using Kiss.Player;
using Newtonsoft.Json;
using System.Collections.Generic;

/*
	Generated with linq2json.
	WARNING: all changes in this file will be lost!
*/
namespace Kiss.Network
{
	/// <summary>
	/// Two rankings under "gift" and "kiss", each listing users under "all".
	/// </summary>
	public class TopListResponse
	{
		[JsonProperty("gift")]
		public TopContainer giftsTop;
		[JsonProperty("kiss")]
		public TopContainer kissesTop;

		[System.Serializable]
		public class TopContainer
		{
			[JsonProperty("all")]
			public List<Place> users;
		}
	}
}
