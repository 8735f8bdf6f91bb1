/*
 * Kinds of gift transitions, numbered 0 to 4 in declared order.
 */
namespace Kiss.UI.Effects
{
	public enum TransitionType
	{
		RegularGift,
		AnimatedKissGift,
		GiftFromShop,
		GiftFromShopHat,
		CollectionFromShop
	}
}
