/*
 * Builds a POST to api/payment/buyProductForCoins asking to buy count units of a product type for
 * coins; both values are plain ints.
 */
using Kiss.Utils;
using Newtonsoft.Json;

namespace Kiss.Network
{
    public class BuyProductRequest : ServerRequestBase
    {
        public int type;
        public int count;

        public override string requestName
        {
            get { return "api/payment/buyProductForCoins"; }
        }

        public override HTTPMethod httpMethod
        {
            get { return HTTPMethod.Post;}
        }
    }
}
