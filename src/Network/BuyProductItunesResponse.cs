/*
 * Result of the iTunes purchase call, whose result arrives as a string rather than a flag.
 */
namespace Kiss.Network
{
	public class BuyProductItunesResponse
	{
        public string result;
	}
}
