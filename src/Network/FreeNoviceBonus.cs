/*
 * Requests the free novice products. The reply type declares no members, so none of the reply body
 * is bound to a field.
 */
using System.Runtime.Serialization;

namespace Kiss.Network {
    public class GetFreeNoviceBonusRequest : ServerRequestBase {
        public override string requestName {
            get {
                return "api/offers/free_products_novice";
            }
        }
    }
    [DataContract]
    public class GetFreeNoviceBonusResponse {
    }
}
