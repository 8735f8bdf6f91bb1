/*
 * Result of a Google Play purchase call: a success flag and a duplicate flag.
 */
namespace Kiss.Network
{
	public class BuyProductGooglePlayResponse
	{
        public bool result;
        public bool duplicate;

    }
}
