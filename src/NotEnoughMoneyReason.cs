/*
 * Actions for which a shortage of money can be reported, numbered from 0 in declared order.
 */
namespace Kiss
{
	public enum NotEnoughMoneyReason
	{
		BuyGift,
		BuyStickerBooster,
		BuyWheelSpins,
		CreateClan,
		TryIncreaseChances,
		TryKick,
		TrySaveFromKick
	}
}
