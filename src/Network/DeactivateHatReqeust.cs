/*
 * Builds a POST that deactivates the hat; it carries no id, unlike the activate request, so it
 * names no particular hat.
 */
using Kiss.Network;
using Kiss.Utils;
using Newtonsoft.Json;

namespace Kiss.Network
{
	public class DeactivateHatReqeust : ServerRequestBase
	{
		public override string requestName
        {
            get { return "api/inventory_hats/deactivate"; }
        }
        
		[JsonIgnore]
        public override HTTPMethod httpMethod
        {
            get { return HTTPMethod.Post; }
        }
	}
}
