/*
 * Builds a POST to api/SmartOptions/get whose only field is the msgpack string, sent under that
 * name.
 */
using Kiss.Utils;
using Newtonsoft.Json;

namespace Kiss.Network
{
    public class OptionsGetRequest : ServerRequestBase
    {
        public override string requestName
        {
            get { return "api/SmartOptions/get"; }
        }

        public string msgpack = string.Empty;

        public override HTTPMethod httpMethod
        {
            get { return HTTPMethod.Post; }
        }
    }
}
