/*
 * Two contest requests: one posts a prize id string to accept that prize, the other reads the
 * contest state with no body fields and the base HTTP method.
 */
using Kiss.Utils;

namespace Kiss.Network {
    public class ContestAcceptPrizeRequest : ServerRequestBase {
        public string id;

        public override string requestName {
            get {
                return "api/contest/accept_prize";
            }
        }

        public override HTTPMethod httpMethod {
            get {
                return HTTPMethod.Post;
            }
        }
    }
    public class ContestGetRequest : ServerRequestBase {

        public override string requestName {
            get {
                return "api/contest/get_state";
            }
        }
    }
}
