/*
 * Integer tags from 0 to 3, where Default equals Payment, that is 3.
 */
namespace Kiss.Network
{
	public static class DefaultSmartTag
	{
		public const int AvatarMaker = 0;
		public const int Tutorial = 1;
		public const int ShopHat = 2;
		public const int Payment = 3;
		public const int Default = Payment;
	}
}
