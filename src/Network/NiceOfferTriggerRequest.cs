/*
 * Request with no fields sent to api/offers/not_enough_money_trigger.
 */
using Kiss.Config;

namespace Kiss.Network
{
    public class NiceOfferTriggerRequest : ServerRequestBase
    {
        public override string requestName
        {
            get { return "api/offers/not_enough_money_trigger"; }
        }
    }
}
