/*
 * Builds a POST to deactivate the icon; it declares no fields, so unlike activation it names no
 * particular icon.
 */
using Kiss.Network;
using Kiss.Utils;
using Newtonsoft.Json;

namespace Kiss.Network
{
	public class DeactivateIconReqeust : ServerRequestBase
	{    
		public override string requestName
        {
            get { return "api/inventory_icons/deactivate"; }
        }
        
		[JsonIgnore]
        public override HTTPMethod httpMethod
        {
            get { return HTTPMethod.Post; }
        }
	}
}
