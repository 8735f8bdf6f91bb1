/*
 * Builds a POST that activates one inventory icon; the string id is the only payload field and
 * keeps its field name as key.
 */
using Kiss.Network;
using Kiss.Utils;
using Newtonsoft.Json;

namespace Kiss.Network
{
	public class ActivateIconReqeust : ServerRequestBase
	{
		public string id;
        
		public override string requestName
        {
            get { return "api/inventory_icons/activate"; }
        }

        [JsonIgnore]
        public override HTTPMethod httpMethod
        {
            get { return HTTPMethod.Post; }
        }
	}
}
