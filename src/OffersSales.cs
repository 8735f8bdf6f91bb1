/*
 * Names of offers and sales, numbered 0 to 5 in declared order.
 */
namespace Kiss
{
	public enum OffersSales
	{
		kiss2,
		sale30,
		magicBox,
		niceGoldenRush,
		niceSuperStyle,
		niceLordOfTheRoom
	}
}
