/*
 * Parameterless GET request that takes the player out of the room queue.
 */
using Kiss.Utils;

namespace Kiss.Network
{
	public class RemoveFromQueueRequest : ServerRequestBase
	{
		public override string requestName
		{
			get
			{
				return "api/room/remove_from_queue";
			}
		}
	}
}
