/*
 * Fetches translations with no body fields, using the base class's HTTP method.
 */
namespace Kiss.Network {
    public class GetTranslationsRequest : ServerRequestBase {
        public override string requestName {
            get {
                return "api/options/get_translates";
            }
        }
    }
}
