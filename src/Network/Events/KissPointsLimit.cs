/*
 * The user.kissPointsLimit event, which declares no data fields.
 */
using Newtonsoft.Json;
using Kiss.Network.Events;

namespace Kiss.Network.Events
{
	[EventMethodName("user.kissPointsLimit")]
	public class KissPointsLimit : IEvent
	{

	}
}
