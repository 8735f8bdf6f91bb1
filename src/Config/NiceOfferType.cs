/*
 * Nice offer kinds, with none as the zero default.
 */
namespace Kiss.Config
{
	public enum NiceOfferType
	{
		none,
		goldRush,
		superStyle,
		roomMaster
	}
}
