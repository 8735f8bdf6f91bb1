/*
 * Request with no fields for the inventory bags list.
 */
using Kiss;
using Kiss.Utils;
using Newtonsoft.Json;

namespace Kiss.Network
{
	public class InventoryBagsRequest : ServerRequestBase
	{
		public override string requestName
        {
            get { return "api/inventory/bags";}
        }
	}
}
