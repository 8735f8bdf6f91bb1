/*
 * Exposes SaleX2Activate.Type.League as the constant SalesType.X2.league.
 */
using Kiss.Network.Events;

namespace Kiss.Sales
{
	public static class SalesType
	{
		public static class X2
		{
			public const SaleX2Activate.Type league = SaleX2Activate.Type.League;
		}
	}
}
