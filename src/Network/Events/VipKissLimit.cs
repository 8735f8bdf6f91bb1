/*
 * The user.premiumKissLimit event, which declares no data fields.
 */
using Newtonsoft.Json;
using Kiss.Network.Events;

namespace Kiss.Network.Events
{
	[EventMethodName("user.premiumKissLimit")]
	public class VipKissLimit : IEvent
	{

	}
}
