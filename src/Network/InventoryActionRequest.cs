/*
 * Request with no fields for inventory items from api/inventory/unique_animation_items.
 */
using Kiss;
using Kiss.Utils;
using Newtonsoft.Json;

namespace Kiss.Network
{
	public class InventoryActionRequest : ServerRequestBase
	{
		public override string requestName
        {
            get { return "api/inventory/unique_animation_items"; }
        }
	}
}
