/*
 * Product kinds with explicit values. Unknown, Empty and None share 0, concrete goods run from 1
 * to 19, and Consumable and Subscription sit apart at 100 and 101.
 */
namespace Kiss
{
	public enum ProductType
	{
		Unknown = 0,
		Empty = Unknown,
		None = Unknown,
		Coins = 1,
		Chance = 2,
		Kick = 3,
		WheelOfFortune = 4,
		LeaguePoints = 5,
		ContestPoints = 6,
		ClanPoints = 7,
		Premium = 8,
		Robber = 9,
		CollectionGifts = 10,
		SilverKey = 11,
		GoldKey = 12,
		AlbumsSticker = 13,
		CockyPoints = 14,
		JollierPoints = 15,
		RoughPoints = 16,
		SmoothiePoints = 17,
		CoinsBonusSale = 18,
		Music = 19,
		Consumable = 100,
		Subscription = 101
	}
}
