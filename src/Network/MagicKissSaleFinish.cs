/*
 * The magic_kiss_sale.finish event, which declares no data fields.
 */
using Kiss.Network.Events;

namespace Kiss.Network
{
    [EventMethodName("magic_kiss_sale.finish")]
    public class MagicKissSaleFinish : IEvent
	{
	}
}
