/*
 * The room.collection event, which declares no data fields.
 */
using Newtonsoft.Json;
using Kiss.Network.Events;

namespace Kiss.Network.Events
{
	[EventMethodName("room.collection")]
	public class RoomCollection : IEvent
	{
	}
}
