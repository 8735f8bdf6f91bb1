/*
 * Pairs a request reporting that the shop closed, with a purchases flag, and the response whose
 * result is read as an ExperimentConfig.
 */
using Kiss.Config;
using Newtonsoft.Json;

namespace Kiss.Network
{
    public class BankClosedTriggerRequest : ServerRequestBase
    {
        public bool purchases;
        
        public override string requestName
        {
            get { return "api/offers/shop_closed"; }
        }
    }

    public class BankClosedTriggerResponse
    {
        [JsonProperty]
        public ExperimentConfig result;
    }
}
