/*
 * Pack type identifiers; holds the super VIP pack key.
 */
namespace Kiss.IAP
{
	public static class PacksTypes
	{
		public const string superVip = "super_vip";
	}
}
